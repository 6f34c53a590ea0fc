/*
 * Holds a set of webcam settings, each an optional Property carrying CapsFlags and DefaultValue,
 * and converts them to and from a flat WebcamPresetPropertiesArgs. Produce reads each slot into
 * the args object: it copies DefaultValue and turns selected CapsFlags bits into booleans through
 * IsBitSet. Consume does the reverse, writing only the args fields that are non-null and reporting
 * whether anything differed. Consume fills a missing slot on demand by cloning it from the static
 * Default preset, or from Property.Default when Default's slot is null. Combine layers one set
 * over another slot by slot, and Clone copies every slot through Property.Clone.
 */
using PelneVio.Common;
using System;

namespace JalraRix.DPeM.Broker.Metadata.Webcam {
    /// <summary>
    /// A null slot means no value. Every method reads slots through ?. or after a null check,
    /// except ToString, where interpolation prints a null slot as empty text. Consume is the only
    /// method here that creates missing slots on an existing instance.
    /// </summary>
    public class Properties : ICloneable {
        /// <summary>
        /// These first eleven slots carry numbers in DefaultValue. Of them, FOCUS and WHITEBALANCE
        /// also hold a boolean in CapsFlags: Produce tests it with mask 1, and Consume writes 1 for
        /// true and 2 for false.
        /// </summary>
        public Property KSPROPERTY_CAMERACONTROL_AUTO_EXPOSURE_PRIORITY { get; set; }
        public Property KSPROPERTY_CAMERACONTROL_FOCUS { get; set; }
        public Property KSPROPERTY_CAMERACONTROL_PAN { get; set; }
        public Property KSPROPERTY_CAMERACONTROL_TILT { get; set; }
        public Property KSPROPERTY_CAMERACONTROL_ZOOM { get; set; }
        public Property KSPROPERTY_VIDEOPROCAMP_BRIGHTNESS { get; set; }
        public Property KSPROPERTY_VIDEOPROCAMP_CONTRAST { get; set; }
        public Property KSPROPERTY_VIDEOPROCAMP_POWERLINE_FREQUENCY { get; set; }
        public Property KSPROPERTY_VIDEOPROCAMP_SATURATION { get; set; }
        public Property KSPROPERTY_VIDEOPROCAMP_SHARPNESS { get; set; }
        public Property KSPROPERTY_VIDEOPROCAMP_WHITEBALANCE { get; set; }
        /// <summary>
        /// These six slots use mask 2 instead. Produce tests bit 2 of CapsFlags for
        /// AUTOFRAME_ENABLE, AUTOFRAME_TRANSITION and HDR, and Consume writes 2 for true and 1 for
        /// false.
        /// </summary>
        public Property WEBCAM_XU_CONTROL_PROPERTY_AUTOFRAME_ENABLE { get; set; }
        public Property WEBCAM_XU_CONTROL_PROPERTY_AUTOFRAME_SENSITIVITY { get; set; }
        public Property WEBCAM_XU_CONTROL_PROPERTY_AUTOFRAME_SIZE { get; set; }
        public Property WEBCAM_XU_CONTROL_PROPERTY_AUTOFRAME_TRANSITION { get; set; }
        public Property WEBCAM_XU_CONTROL_PROPERTY_FOV { get; set; }
        public Property WEBCAM_XU_CONTROL_PROPERTY_HDR { get; set; }

        /// <summary>
        /// Shared preset that Consume uses as the template for any slot that is null. Under
        /// Produce's bit tests it reads as focus on and auto white balance on (0x01 has bit 1),
        /// auto framing off and HDR off (0x01 lacks bit 2), and auto framing transition on (0x02
        /// has bit 2). It is a public static field, so assigning to it, or editing its Property
        /// objects, changes the template for every later Consume.
        /// </summary>
        public static Properties Default = new Properties {
            KSPROPERTY_CAMERACONTROL_AUTO_EXPOSURE_PRIORITY = new Property { CapsFlags = 0x02, DefaultValue = 0 },
            KSPROPERTY_CAMERACONTROL_FOCUS = new Property { CapsFlags = 0x01, DefaultValue = 0 },
            KSPROPERTY_CAMERACONTROL_PAN = new Property { CapsFlags = 0x02, DefaultValue = 0 },
            KSPROPERTY_CAMERACONTROL_TILT = new Property { CapsFlags = 0x02, DefaultValue = 0 },
            KSPROPERTY_CAMERACONTROL_ZOOM = new Property { CapsFlags = 0x02, DefaultValue = 100 },
            KSPROPERTY_VIDEOPROCAMP_BRIGHTNESS = new Property { CapsFlags = 0x02, DefaultValue = 128 },
            KSPROPERTY_VIDEOPROCAMP_CONTRAST = new Property { CapsFlags = 0x02, DefaultValue = 128 },
            KSPROPERTY_VIDEOPROCAMP_POWERLINE_FREQUENCY = new Property { CapsFlags = 0x02, DefaultValue = 2 },
            KSPROPERTY_VIDEOPROCAMP_SATURATION = new Property { CapsFlags = 0x02, DefaultValue = 128 },
            KSPROPERTY_VIDEOPROCAMP_SHARPNESS = new Property { CapsFlags = 0x02, DefaultValue = 128 },
            KSPROPERTY_VIDEOPROCAMP_WHITEBALANCE = new Property { CapsFlags = 0x01, DefaultValue = 5000 },
            WEBCAM_XU_CONTROL_PROPERTY_AUTOFRAME_ENABLE = new Property { CapsFlags = 0x01, DefaultValue = 1 },
            WEBCAM_XU_CONTROL_PROPERTY_AUTOFRAME_SENSITIVITY = new Property { CapsFlags = 0x02, DefaultValue = 1 },
            WEBCAM_XU_CONTROL_PROPERTY_AUTOFRAME_SIZE = new Property { CapsFlags = 0x02, DefaultValue = 1 },
            WEBCAM_XU_CONTROL_PROPERTY_AUTOFRAME_TRANSITION = new Property { CapsFlags = 0x02, DefaultValue = 1 },
            WEBCAM_XU_CONTROL_PROPERTY_FOV = new Property { CapsFlags = 0x02, DefaultValue = 90 },
            WEBCAM_XU_CONTROL_PROPERTY_HDR = new Property { CapsFlags = 0x01, DefaultValue = 0 }
        };

        /// <summary>
        /// Builds a new Properties whose slots each come from that slot's Property.Clone. The ?.
        /// keeps a null slot null instead of throwing, and the cast is needed because Clone returns
        /// object. How deep each copy goes depends on Property.Clone.
        /// </summary>
        public object Clone() {
            return new Properties {
                KSPROPERTY_CAMERACONTROL_AUTO_EXPOSURE_PRIORITY
                    = (Property)KSPROPERTY_CAMERACONTROL_AUTO_EXPOSURE_PRIORITY?.Clone(),
                KSPROPERTY_CAMERACONTROL_FOCUS = (Property)KSPROPERTY_CAMERACONTROL_FOCUS?.Clone(),
                KSPROPERTY_CAMERACONTROL_PAN = (Property)KSPROPERTY_CAMERACONTROL_PAN?.Clone(),
                KSPROPERTY_CAMERACONTROL_TILT = (Property)KSPROPERTY_CAMERACONTROL_TILT?.Clone(),
                KSPROPERTY_CAMERACONTROL_ZOOM = (Property)KSPROPERTY_CAMERACONTROL_ZOOM?.Clone(),
                KSPROPERTY_VIDEOPROCAMP_BRIGHTNESS = (Property)KSPROPERTY_VIDEOPROCAMP_BRIGHTNESS?.Clone(),
                KSPROPERTY_VIDEOPROCAMP_CONTRAST = (Property)KSPROPERTY_VIDEOPROCAMP_CONTRAST?.Clone(),
                KSPROPERTY_VIDEOPROCAMP_POWERLINE_FREQUENCY = (Property)KSPROPERTY_VIDEOPROCAMP_POWERLINE_FREQUENCY?.Clone(),
                KSPROPERTY_VIDEOPROCAMP_SATURATION = (Property)KSPROPERTY_VIDEOPROCAMP_SATURATION?.Clone(),
                KSPROPERTY_VIDEOPROCAMP_SHARPNESS = (Property)KSPROPERTY_VIDEOPROCAMP_SHARPNESS?.Clone(),
                KSPROPERTY_VIDEOPROCAMP_WHITEBALANCE = (Property)KSPROPERTY_VIDEOPROCAMP_WHITEBALANCE?.Clone(),
                WEBCAM_XU_CONTROL_PROPERTY_AUTOFRAME_ENABLE = (Property)WEBCAM_XU_CONTROL_PROPERTY_AUTOFRAME_ENABLE?.Clone(),
                WEBCAM_XU_CONTROL_PROPERTY_AUTOFRAME_SENSITIVITY = (Property)WEBCAM_XU_CONTROL_PROPERTY_AUTOFRAME_SENSITIVITY?.Clone(),
                WEBCAM_XU_CONTROL_PROPERTY_AUTOFRAME_SIZE = (Property)WEBCAM_XU_CONTROL_PROPERTY_AUTOFRAME_SIZE?.Clone(),
                WEBCAM_XU_CONTROL_PROPERTY_AUTOFRAME_TRANSITION = (Property)WEBCAM_XU_CONTROL_PROPERTY_AUTOFRAME_TRANSITION?.Clone(),
                WEBCAM_XU_CONTROL_PROPERTY_FOV = (Property)WEBCAM_XU_CONTROL_PROPERTY_FOV?.Clone(),
                WEBCAM_XU_CONTROL_PROPERTY_HDR = (Property)WEBCAM_XU_CONTROL_PROPERTY_HDR?.Clone()
            };
        }

        /// <summary>
        /// Overlays customProperties on baseProperties one slot at a time. A non-null custom slot
        /// wins; otherwise the base slot is taken. A slot is therefore null in the result only when
        /// it is null, or its owner is null, on both sides, and either argument may itself be null.
        /// The result holds the same Property objects as the inputs, not copies. A later Consume on
        /// the result that edits an existing slot therefore also changes the input that slot came
        /// from. Example: custom with only ZOOM set, over Default, gives Default's slots with
        /// custom's ZOOM.
        /// </summary>
        public static Properties Combine(Properties baseProperties, Properties customProperties) {
            return new Properties {
                KSPROPERTY_CAMERACONTROL_AUTO_EXPOSURE_PRIORITY = customProperties?.KSPROPERTY_CAMERACONTROL_AUTO_EXPOSURE_PRIORITY
                    ?? baseProperties?.KSPROPERTY_CAMERACONTROL_AUTO_EXPOSURE_PRIORITY,
                KSPROPERTY_CAMERACONTROL_FOCUS = customProperties?.KSPROPERTY_CAMERACONTROL_FOCUS ?? baseProperties?.KSPROPERTY_CAMERACONTROL_FOCUS,
                KSPROPERTY_CAMERACONTROL_PAN = customProperties?.KSPROPERTY_CAMERACONTROL_PAN ?? baseProperties?.KSPROPERTY_CAMERACONTROL_PAN,
                KSPROPERTY_CAMERACONTROL_TILT = customProperties?.KSPROPERTY_CAMERACONTROL_TILT ?? baseProperties?.KSPROPERTY_CAMERACONTROL_TILT,
                KSPROPERTY_CAMERACONTROL_ZOOM = customProperties?.KSPROPERTY_CAMERACONTROL_ZOOM ?? baseProperties?.KSPROPERTY_CAMERACONTROL_ZOOM,
                KSPROPERTY_VIDEOPROCAMP_BRIGHTNESS = customProperties?.KSPROPERTY_VIDEOPROCAMP_BRIGHTNESS
                    ?? baseProperties?.KSPROPERTY_VIDEOPROCAMP_BRIGHTNESS,
                KSPROPERTY_VIDEOPROCAMP_CONTRAST = customProperties?.KSPROPERTY_VIDEOPROCAMP_CONTRAST ?? baseProperties?.KSPROPERTY_VIDEOPROCAMP_CONTRAST,
                KSPROPERTY_VIDEOPROCAMP_POWERLINE_FREQUENCY = customProperties?.KSPROPERTY_VIDEOPROCAMP_POWERLINE_FREQUENCY
                    ?? baseProperties?.KSPROPERTY_VIDEOPROCAMP_POWERLINE_FREQUENCY,
                KSPROPERTY_VIDEOPROCAMP_SATURATION = customProperties?.KSPROPERTY_VIDEOPROCAMP_SATURATION
                    ?? baseProperties?.KSPROPERTY_VIDEOPROCAMP_SATURATION,
                KSPROPERTY_VIDEOPROCAMP_SHARPNESS = customProperties?.KSPROPERTY_VIDEOPROCAMP_SHARPNESS ?? baseProperties?.KSPROPERTY_VIDEOPROCAMP_SHARPNESS,
                KSPROPERTY_VIDEOPROCAMP_WHITEBALANCE = customProperties?.KSPROPERTY_VIDEOPROCAMP_WHITEBALANCE
                    ?? baseProperties?.KSPROPERTY_VIDEOPROCAMP_WHITEBALANCE,
                WEBCAM_XU_CONTROL_PROPERTY_AUTOFRAME_ENABLE = customProperties?.WEBCAM_XU_CONTROL_PROPERTY_AUTOFRAME_ENABLE
                    ?? baseProperties?.WEBCAM_XU_CONTROL_PROPERTY_AUTOFRAME_ENABLE,
                WEBCAM_XU_CONTROL_PROPERTY_AUTOFRAME_SENSITIVITY = customProperties?.WEBCAM_XU_CONTROL_PROPERTY_AUTOFRAME_SENSITIVITY
                    ?? baseProperties?.WEBCAM_XU_CONTROL_PROPERTY_AUTOFRAME_SENSITIVITY,
                WEBCAM_XU_CONTROL_PROPERTY_AUTOFRAME_SIZE = customProperties?.WEBCAM_XU_CONTROL_PROPERTY_AUTOFRAME_SIZE
                    ?? baseProperties?.WEBCAM_XU_CONTROL_PROPERTY_AUTOFRAME_SIZE,
                WEBCAM_XU_CONTROL_PROPERTY_AUTOFRAME_TRANSITION = customProperties?.WEBCAM_XU_CONTROL_PROPERTY_AUTOFRAME_TRANSITION
                    ?? baseProperties?.WEBCAM_XU_CONTROL_PROPERTY_AUTOFRAME_TRANSITION,
                WEBCAM_XU_CONTROL_PROPERTY_FOV = customProperties?.WEBCAM_XU_CONTROL_PROPERTY_FOV ?? baseProperties?.WEBCAM_XU_CONTROL_PROPERTY_FOV,
                WEBCAM_XU_CONTROL_PROPERTY_HDR = customProperties?.WEBCAM_XU_CONTROL_PROPERTY_HDR ?? baseProperties?.WEBCAM_XU_CONTROL_PROPERTY_HDR
            };
        }

        /// <summary>
        /// Produces a one-line dump that uses short labels in place of the slot names. Each slot is
        /// formatted by Property's own ToString, and a null slot shows as an empty value after its
        /// label.
        /// </summary>
        public override string ToString() {
            return $"( Priority: {KSPROPERTY_CAMERACONTROL_AUTO_EXPOSURE_PRIORITY}, " +
                $"Focus: {KSPROPERTY_CAMERACONTROL_FOCUS}, " +
                $"Pan: {KSPROPERTY_CAMERACONTROL_PAN}, " +
                $"Tilt: {KSPROPERTY_CAMERACONTROL_TILT}, " +
                $"Zoom: {KSPROPERTY_CAMERACONTROL_ZOOM}, " +
                $"Brightness: {KSPROPERTY_VIDEOPROCAMP_BRIGHTNESS}, " +
                $"Contrast: {KSPROPERTY_VIDEOPROCAMP_CONTRAST}, " +
                $"AntiFlicker: {KSPROPERTY_VIDEOPROCAMP_POWERLINE_FREQUENCY}, " +
                $"Saturation: {KSPROPERTY_VIDEOPROCAMP_SATURATION}, " +
                $"Sharpness: {KSPROPERTY_VIDEOPROCAMP_SHARPNESS}, " +
                $"WhiteBalance: {KSPROPERTY_VIDEOPROCAMP_WHITEBALANCE}, " +
                $"AutoFrame: {WEBCAM_XU_CONTROL_PROPERTY_AUTOFRAME_ENABLE}, " +
                $"AutoFrameSensitivity: {WEBCAM_XU_CONTROL_PROPERTY_AUTOFRAME_SENSITIVITY}, " +
                $"AutoFrameSize: {WEBCAM_XU_CONTROL_PROPERTY_AUTOFRAME_SIZE}, " +
                $"AutoFrameTransition: {WEBCAM_XU_CONTROL_PROPERTY_AUTOFRAME_TRANSITION}, " +
                $"FOV: {WEBCAM_XU_CONTROL_PROPERTY_FOV}, " +
                $"HDR: {WEBCAM_XU_CONTROL_PROPERTY_HDR} )";
        }

        /// <summary>
        /// Maps each slot onto the args object. Numeric fields copy DefaultValue, and the five
        /// Is...On fields come from IsBitSet on CapsFlags. A null slot yields null for every field
        /// it feeds, and Consume treats null as leave unchanged. The masks here must match
        /// Consume's encoding: 1 for focus and white balance, 2 for auto framing, transition and
        /// HDR.
        /// </summary>
        public WebcamPresetPropertiesArgs Produce() {
            return new WebcamPresetPropertiesArgs {
                Priority = KSPROPERTY_CAMERACONTROL_AUTO_EXPOSURE_PRIORITY?.DefaultValue,
                IsFocusOn = IsBitSet(KSPROPERTY_CAMERACONTROL_FOCUS?.CapsFlags, 1),
                Focus = KSPROPERTY_CAMERACONTROL_FOCUS?.DefaultValue,
                Pan = KSPROPERTY_CAMERACONTROL_PAN?.DefaultValue,
                Tilt = KSPROPERTY_CAMERACONTROL_TILT?.DefaultValue,
                Zoom = KSPROPERTY_CAMERACONTROL_ZOOM?.DefaultValue,
                Brightness = KSPROPERTY_VIDEOPROCAMP_BRIGHTNESS?.DefaultValue,
                Contrast = KSPROPERTY_VIDEOPROCAMP_CONTRAST?.DefaultValue,
                AntiFlicker = KSPROPERTY_VIDEOPROCAMP_POWERLINE_FREQUENCY?.DefaultValue,
                Saturation = KSPROPERTY_VIDEOPROCAMP_SATURATION?.DefaultValue,
                Sharpness = KSPROPERTY_VIDEOPROCAMP_SHARPNESS?.DefaultValue,
                IsAutoWhiteBalanceOn = IsBitSet(KSPROPERTY_VIDEOPROCAMP_WHITEBALANCE?.CapsFlags, 1),
                AutoWhiteBalance = KSPROPERTY_VIDEOPROCAMP_WHITEBALANCE?.DefaultValue,
                IsAutoFramingOn = IsBitSet(WEBCAM_XU_CONTROL_PROPERTY_AUTOFRAME_ENABLE?.CapsFlags, 2),
                AutoFramingSensitivity = WEBCAM_XU_CONTROL_PROPERTY_AUTOFRAME_SENSITIVITY?.DefaultValue,
                AutoFramingFrameSize = WEBCAM_XU_CONTROL_PROPERTY_AUTOFRAME_SIZE?.DefaultValue,
                IsAutoFramingTransitionOn = IsBitSet(WEBCAM_XU_CONTROL_PROPERTY_AUTOFRAME_TRANSITION?.CapsFlags, 2),
                FieldOfView = WEBCAM_XU_CONTROL_PROPERTY_FOV?.DefaultValue,
                IsHDROn = IsBitSet(WEBCAM_XU_CONTROL_PROPERTY_HDR?.CapsFlags, 2),
            };
        }

        /// <summary>
        /// Applies the non-null fields of args to this instance in place and returns true if at
        /// least one stored value differed. A null args, or one whose fields are all null, returns
        /// false and changes nothing. Every field follows the same steps: read the value, create
        /// the slot from the preset when it is null, compare, and only on a difference log the new
        /// value, store it and set isChanged.
        /// </summary>
        public bool Consume(WebcamPresetPropertiesArgs args) {
            bool isChanged = false;

            if (args != null) {
                if (args.Priority != null) {
                    // The null check above makes this cast safe, and the same holds for each cast
                    // below.
                    var value = (int)args.Priority;
                    if (KSPROPERTY_CAMERACONTROL_AUTO_EXPOSURE_PRIORITY == null) {
                        // Cloning, rather than assigning Default's own object, means the
                        // assignment below lands on the object Clone returns. Creating the slot
                        // does not by itself set isChanged.
                        var item = (Property)(Default.KSPROPERTY_CAMERACONTROL_AUTO_EXPOSURE_PRIORITY ?? Property.Default).Clone();
                        KSPROPERTY_CAMERACONTROL_AUTO_EXPOSURE_PRIORITY = item;
                    }

                    // Only a differing value is logged and counted, so applying the same args a
                    // second time returns false.
                    if (KSPROPERTY_CAMERACONTROL_AUTO_EXPOSURE_PRIORITY.DefaultValue != value) {
                        Logger.LogInformation($"Updating Priority to new defaultValue : {value}");
                        KSPROPERTY_CAMERACONTROL_AUTO_EXPOSURE_PRIORITY.DefaultValue = value;
                        isChanged = true;
                    }
                }

                // IsFocusOn and Focus share the FOCUS slot. This block may create it, and the
                // Focus block below then finds it present. The two blocks write different members,
                // CapsFlags and DefaultValue, so neither overwrites the other.
                if (args.IsFocusOn != null) {
                    // True is stored as 1 and false as 2, which matches Produce's mask 1. The
                    // whole CapsFlags value is replaced, not one bit. For example, with CapsFlags
                    // 3 Produce reports true, yet Consume with true still writes 1, drops bit 2
                    // and returns true.
                    var value = ((bool)args.IsFocusOn) ? 1 : 2;
                    if (KSPROPERTY_CAMERACONTROL_FOCUS == null) {
                        var item = (Property)(Default.KSPROPERTY_CAMERACONTROL_FOCUS ?? Property.Default).Clone();
                        KSPROPERTY_CAMERACONTROL_FOCUS = item;
                    }

                    if (KSPROPERTY_CAMERACONTROL_FOCUS.CapsFlags != value) {
                        Logger.LogInformation($"Updating IsFocusOn to new capsFlags : {value}");
                        KSPROPERTY_CAMERACONTROL_FOCUS.CapsFlags = value;
                        isChanged = true;
                    }
                }

                if (args.Focus != null) {
                    var value = (int)args.Focus;
                    if (KSPROPERTY_CAMERACONTROL_FOCUS == null) {
                        var item = (Property)(Default.KSPROPERTY_CAMERACONTROL_FOCUS ?? Property.Default).Clone();
                        KSPROPERTY_CAMERACONTROL_FOCUS = item;
                    }

                    if (KSPROPERTY_CAMERACONTROL_FOCUS.DefaultValue != value) {
                        Logger.LogInformation($"Updating 'Focus' to new defaultValue : {value}");
                        KSPROPERTY_CAMERACONTROL_FOCUS.DefaultValue = value;
                        isChanged = true;
                    }
                }

                if (args.Pan != null) {
                    var value = (int)args.Pan;
                    if (KSPROPERTY_CAMERACONTROL_PAN == null) {
                        var item = (Property)(Default.KSPROPERTY_CAMERACONTROL_PAN ?? Property.Default).Clone();
                        KSPROPERTY_CAMERACONTROL_PAN = item;
                    }

                    if (KSPROPERTY_CAMERACONTROL_PAN.DefaultValue != value) {
                        Logger.LogInformation($"Updating Pan to new defaultValue : {value}");
                        KSPROPERTY_CAMERACONTROL_PAN.DefaultValue = value;
                        isChanged = true;
                    }
                }

                if (args.Tilt != null) {
                    var value = (int)args.Tilt;
                    if (KSPROPERTY_CAMERACONTROL_TILT == null) {
                        var item = (Property)(Default.KSPROPERTY_CAMERACONTROL_TILT ?? Property.Default).Clone();
                        KSPROPERTY_CAMERACONTROL_TILT = item;
                    }

                    if (KSPROPERTY_CAMERACONTROL_TILT.DefaultValue != value) {
                        Logger.LogInformation($"Updating Tilt to new defaultValue : {value}");
                        KSPROPERTY_CAMERACONTROL_TILT.DefaultValue = value;
                        isChanged = true;
                    }
                }

                if (args.Zoom != null) {
                    var value = (int)args.Zoom;
                    // Example: with a null ZOOM slot and args.Zoom 100, the slot is cloned from
                    // Default with DefaultValue 100. The comparison then finds no difference, so
                    // this block adds nothing to the result although the slot went from null to
                    // set.
                    if (KSPROPERTY_CAMERACONTROL_ZOOM == null) {
                        var item = (Property)(Default.KSPROPERTY_CAMERACONTROL_ZOOM ?? Property.Default).Clone();
                        KSPROPERTY_CAMERACONTROL_ZOOM = item;
                    }

                    if (KSPROPERTY_CAMERACONTROL_ZOOM.DefaultValue != value) {
                        Logger.LogInformation($"Updating Zoom to new defaultValue : {value}");
                        KSPROPERTY_CAMERACONTROL_ZOOM.DefaultValue = value;
                        isChanged = true;
                    }
                }

                if (args.Brightness != null) {
                    var value = (int)args.Brightness;
                    if (KSPROPERTY_VIDEOPROCAMP_BRIGHTNESS == null) {
                        var item = (Property)(Default.KSPROPERTY_VIDEOPROCAMP_BRIGHTNESS ?? Property.Default).Clone();
                        KSPROPERTY_VIDEOPROCAMP_BRIGHTNESS = item;
                    }

                    if (KSPROPERTY_VIDEOPROCAMP_BRIGHTNESS.DefaultValue != value) {
                        Logger.LogInformation($"Updating Brightness to new defaultValue : {value}");
                        KSPROPERTY_VIDEOPROCAMP_BRIGHTNESS.DefaultValue = value;
                        isChanged = true;
                    }
                }

                if (args.Contrast != null) {
                    var value = (int)args.Contrast;
                    if (KSPROPERTY_VIDEOPROCAMP_CONTRAST == null) {
                        var item = (Property)(Default.KSPROPERTY_VIDEOPROCAMP_CONTRAST ?? Property.Default).Clone();
                        KSPROPERTY_VIDEOPROCAMP_CONTRAST = item;
                    }

                    if (KSPROPERTY_VIDEOPROCAMP_CONTRAST.DefaultValue != value) {
                        Logger.LogInformation($"Updating Contrast to new defaultValue : {value}");
                        KSPROPERTY_VIDEOPROCAMP_CONTRAST.DefaultValue = value;
                        isChanged = true;
                    }
                }

                // Stored as given, with no range check, so any int that args supplies ends up in
                // DefaultValue.
                if (args.AntiFlicker != null) {
                    var value = (int)args.AntiFlicker;
                    if (KSPROPERTY_VIDEOPROCAMP_POWERLINE_FREQUENCY == null) {
                        var item = (Property)(Default.KSPROPERTY_VIDEOPROCAMP_POWERLINE_FREQUENCY ?? Property.Default).Clone();
                        KSPROPERTY_VIDEOPROCAMP_POWERLINE_FREQUENCY = item;
                    }

                    if (KSPROPERTY_VIDEOPROCAMP_POWERLINE_FREQUENCY.DefaultValue != value) {
                        Logger.LogInformation($"Updating AntiFlicker to new defaultValue : {value}");
                        KSPROPERTY_VIDEOPROCAMP_POWERLINE_FREQUENCY.DefaultValue = value;
                        isChanged = true;
                    }
                }

                if (args.Saturation != null) {
                    var value = (int)args.Saturation;
                    if (KSPROPERTY_VIDEOPROCAMP_SATURATION == null) {
                        var item = (Property)(Default.KSPROPERTY_VIDEOPROCAMP_SATURATION ?? Property.Default).Clone();
                        KSPROPERTY_VIDEOPROCAMP_SATURATION = item;
                    }

                    if (KSPROPERTY_VIDEOPROCAMP_SATURATION.DefaultValue != value) {
                        Logger.LogInformation($"Updating Saturation to new defaultValue : {value}");
                        KSPROPERTY_VIDEOPROCAMP_SATURATION.DefaultValue = value;
                        isChanged = true;
                    }
                }

                if (args.Sharpness != null) {
                    var value = (int)args.Sharpness;
                    if (KSPROPERTY_VIDEOPROCAMP_SHARPNESS == null) {
                        var item = (Property)(Default.KSPROPERTY_VIDEOPROCAMP_SHARPNESS ?? Property.Default).Clone();
                        KSPROPERTY_VIDEOPROCAMP_SHARPNESS = item;
                    }

                    if (KSPROPERTY_VIDEOPROCAMP_SHARPNESS.DefaultValue != value) {
                        Logger.LogInformation($"Updating Sharpness to new defaultValue : {value}");
                        KSPROPERTY_VIDEOPROCAMP_SHARPNESS.DefaultValue = value;
                        isChanged = true;
                    }
                }

                // Uses the same encoding as IsFocusOn (true 1, false 2). Like focus, it shares the
                // WHITEBALANCE slot with the AutoWhiteBalance block below, which writes
                // DefaultValue.
                if (args.IsAutoWhiteBalanceOn != null) {
                    var value = ((bool)args.IsAutoWhiteBalanceOn) ? 1 : 2;
                    if (KSPROPERTY_VIDEOPROCAMP_WHITEBALANCE == null) {
                        var item = (Property)(Default.KSPROPERTY_VIDEOPROCAMP_WHITEBALANCE ?? Property.Default).Clone();
                        KSPROPERTY_VIDEOPROCAMP_WHITEBALANCE = item;
                    }

                    if (KSPROPERTY_VIDEOPROCAMP_WHITEBALANCE.CapsFlags != value) {
                        Logger.LogInformation($"Updating IsAutoWhiteBalanceOn to new capsFlags : {value}");
                        KSPROPERTY_VIDEOPROCAMP_WHITEBALANCE.CapsFlags = value;
                        isChanged = true;
                    }
                }

                // AutoWhiteBalance lives in WHITEBALANCE's DefaultValue, which Default sets to
                // 5000. Produce hands it back unchanged as AutoWhiteBalance.
                if (args.AutoWhiteBalance != null) {
                    var value = (int)args.AutoWhiteBalance;
                    if (KSPROPERTY_VIDEOPROCAMP_WHITEBALANCE == null) {
                        var item = (Property)(Default.KSPROPERTY_VIDEOPROCAMP_WHITEBALANCE ?? Property.Default).Clone();
                        KSPROPERTY_VIDEOPROCAMP_WHITEBALANCE = item;
                    }

                    if (KSPROPERTY_VIDEOPROCAMP_WHITEBALANCE.DefaultValue != value) {
                        Logger.LogInformation($"Updating AutoWhiteBalance to new defaultValue : {value}");
                        KSPROPERTY_VIDEOPROCAMP_WHITEBALANCE.DefaultValue = value;
                        isChanged = true;
                    }
                }

                if (args.IsAutoFramingOn != null) {
                    // The auto framing, transition and HDR flags use the opposite encoding, true 2
                    // and false 1, to match Produce's mask 2. Swapping in the focus encoding would
                    // invert what Produce reads back.
                    var value = ((bool)args.IsAutoFramingOn) ? 2 : 1;
                    if (WEBCAM_XU_CONTROL_PROPERTY_AUTOFRAME_ENABLE == null) {
                        var item = (Property)(Default.WEBCAM_XU_CONTROL_PROPERTY_AUTOFRAME_ENABLE ?? Property.Default).Clone();
                        WEBCAM_XU_CONTROL_PROPERTY_AUTOFRAME_ENABLE = item;
                    }

                    if (WEBCAM_XU_CONTROL_PROPERTY_AUTOFRAME_ENABLE.CapsFlags != value) {
                        Logger.LogInformation($"Updating IsAutoFramingOn to new capsFlags : {value}");
                        WEBCAM_XU_CONTROL_PROPERTY_AUTOFRAME_ENABLE.CapsFlags = value;
                        isChanged = true;
                    }
                }

                if (args.AutoFramingSensitivity != null) {
                    var value = (int)args.AutoFramingSensitivity;
                    if (WEBCAM_XU_CONTROL_PROPERTY_AUTOFRAME_SENSITIVITY == null) {
                        var item = (Property)(Default.WEBCAM_XU_CONTROL_PROPERTY_AUTOFRAME_SENSITIVITY ?? Property.Default).Clone();
                        WEBCAM_XU_CONTROL_PROPERTY_AUTOFRAME_SENSITIVITY = item;
                    }

                    if (WEBCAM_XU_CONTROL_PROPERTY_AUTOFRAME_SENSITIVITY.DefaultValue != value) {
                        Logger.LogInformation($"Updating AutoFramingSensitivity to new defaultValue : {value}");
                        WEBCAM_XU_CONTROL_PROPERTY_AUTOFRAME_SENSITIVITY.DefaultValue = value;
                        isChanged = true;
                    }
                }

                if (args.AutoFramingFrameSize != null) {
                    var value = (int)args.AutoFramingFrameSize;
                    if (WEBCAM_XU_CONTROL_PROPERTY_AUTOFRAME_SIZE == null) {
                        var item = (Property)(Default.WEBCAM_XU_CONTROL_PROPERTY_AUTOFRAME_SIZE ?? Property.Default).Clone();
                        WEBCAM_XU_CONTROL_PROPERTY_AUTOFRAME_SIZE = item;
                    }

                    if (WEBCAM_XU_CONTROL_PROPERTY_AUTOFRAME_SIZE.DefaultValue != value) {
                        Logger.LogInformation($"Updating AutoFramingFrameSize to new defaultValue : {value}");
                        WEBCAM_XU_CONTROL_PROPERTY_AUTOFRAME_SIZE.DefaultValue = value;
                        isChanged = true;
                    }
                }

                if (args.IsAutoFramingTransitionOn != null) {
                    // Example: true writes 2, and Produce computes 2 & 2 = 2 and reports true.
                    // False writes 1, and 1 & 2 = 0 reports false.
                    var value = ((bool)args.IsAutoFramingTransitionOn) ? 2 : 1;
                    if (WEBCAM_XU_CONTROL_PROPERTY_AUTOFRAME_TRANSITION == null) {
                        var item = (Property)(Default.WEBCAM_XU_CONTROL_PROPERTY_AUTOFRAME_TRANSITION ?? Property.Default).Clone();
                        WEBCAM_XU_CONTROL_PROPERTY_AUTOFRAME_TRANSITION = item;
                    }

                    if (WEBCAM_XU_CONTROL_PROPERTY_AUTOFRAME_TRANSITION.CapsFlags != value) {
                        Logger.LogInformation($"Updating IsAutoFramingTransitionOn to new capsFlags : {value}");
                        WEBCAM_XU_CONTROL_PROPERTY_AUTOFRAME_TRANSITION.CapsFlags = value;
                        isChanged = true;
                    }
                }

                if (args.FieldOfView != null) {
                    var value = (int)args.FieldOfView;
                    if (WEBCAM_XU_CONTROL_PROPERTY_FOV == null) {
                        var item = (Property)(Default.WEBCAM_XU_CONTROL_PROPERTY_FOV ?? Property.Default).Clone();
                        WEBCAM_XU_CONTROL_PROPERTY_FOV = item;
                    }

                    if (WEBCAM_XU_CONTROL_PROPERTY_FOV.DefaultValue != value) {
                        Logger.LogInformation($"Updating FieldOfView to new defaultValue : {value}");
                        WEBCAM_XU_CONTROL_PROPERTY_FOV.DefaultValue = value;
                        isChanged = true;
                    }
                }

                if (args.IsHDROn != null) {
                    // Same 2/1 encoding as the other auto framing flags. With a null HDR slot and
                    // IsHDROn false, the clone from Default already has CapsFlags 1, so nothing
                    // counts as changed.
                    var value = ((bool)args.IsHDROn) ? 2 : 1;
                    if (WEBCAM_XU_CONTROL_PROPERTY_HDR == null) {
                        var item = (Property)(Default.WEBCAM_XU_CONTROL_PROPERTY_HDR ?? Property.Default).Clone();
                        WEBCAM_XU_CONTROL_PROPERTY_HDR = item;
                    }

                    if (WEBCAM_XU_CONTROL_PROPERTY_HDR.CapsFlags != value) {
                        Logger.LogInformation($"Updating IsHDROn to new capsFlags : {value}");
                        WEBCAM_XU_CONTROL_PROPERTY_HDR.CapsFlags = value;
                        isChanged = true;
                    }
                }
            }
            // True if any single field differed, however many fields args carried.
            return isChanged;
        }

        /// <summary>
        /// Returns null when capsFlags is null, so Produce reports a missing slot as unknown rather
        /// than false. Otherwise every bit of bitmask must be set: 3 with mask 2 gives 3 &amp; 2 =
        /// 2, true, and 1 with mask 2 gives 0, false.
        /// </summary>
        static bool? IsBitSet(int? capsFlags, byte bitmask) {
            if (capsFlags == null)
                return null;
            // capsFlags is non-null here, so the lifted & gives a value, and comparing it with the
            // widened byte mask yields a plain true or false.
            var value = capsFlags & bitmask;
            return value == bitmask;
        }
    }
}
