/*
 * Plain data classes hold per-camera webcam presets, with property names that follow the JSON
 * keys. EVRANOCameraSettings holds a list of Setting presets, each Setting has one ConfigValue,
 * and ConfigValue holds one object per camera control. Range controls share min, max, def and
 * value, while choice controls list their option values next to def and value. Every value is a
 * string, and this code does no parsing, conversion or range checks of its own.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace DorreTia.Utility
{
    /// <summary>
    /// Webcam preset values are all strings as stored in JSON; min, max, def and value hold one
    /// range control.
    /// </summary>
    public class Zoom
    {
        public string min { get; set; }
        public string max { get; set; }
        public string def { get; set; }
        /// <summary>
        /// Nothing here checks that value or def lies between min and max, or that they are numbers
        /// at all.
        /// </summary>
        public string value { get; set; }
    }

    /// <summary>
    /// Focus has the same members as Zoom but is a separate type, so a change to the range shape
    /// has to be repeated in each of the nine range classes.
    /// </summary>
    public class Focus
    {
        public string min { get; set; }
        public string max { get; set; }
        public string def { get; set; }
        public string value { get; set; }
    }

    public class WhiteBalance
    {
        public string min { get; set; }
        public string max { get; set; }
        public string def { get; set; }
        public string value { get; set; }
    }

    public class Brightness
    {
        public string min { get; set; }
        public string max { get; set; }
        public string def { get; set; }
        public string value { get; set; }
    }

    public class Sharpness
    {
        public string min { get; set; }
        public string max { get; set; }
        public string def { get; set; }
        public string value { get; set; }
    }

    public class Contrast
    {
        public string min { get; set; }
        public string max { get; set; }
        public string def { get; set; }
        public string value { get; set; }
    }

    public class Saturation
    {
        public string min { get; set; }
        public string max { get; set; }
        public string def { get; set; }
        public string value { get; set; }
    }

    public class Pan
    {
        public string min { get; set; }
        public string max { get; set; }
        public string def { get; set; }
        public string value { get; set; }
    }

    public class Tilt
    {
        public string min { get; set; }
        public string max { get; set; }
        public string def { get; set; }
        public string value { get; set; }
    }

    /// <summary>
    /// Choice controls store the option values plus the default and the current choice.
    /// </summary>
    public class Priority
    {
        public string exposure { get; set; }
        public string frameRate { get; set; }
        public string def { get; set; }
        public string value { get; set; }
    }

    public class AntiFlicker
    {
        /// <summary>
        /// Nothing here checks that value or def matches m50 or m60; any string is accepted.
        /// </summary>
        public string m50 { get; set; }
        public string m60 { get; set; }
        public string def { get; set; }
        public string value { get; set; }
    }

    public class FOV
    {
        /// <summary>
        /// FOV has three option members where the other choice controls have two.
        /// </summary>
        public string m65 { get; set; }
        public string m78 { get; set; }
        public string m90 { get; set; }
        public string def { get; set; }
        public string value { get; set; }
    }

    public class AutoWhiteBalance
    {
        /// <summary>
        /// AutoWhiteBalance, AutoFocus, AutoFraming and HDR all use this same on, off, def and
        /// value shape.
        /// </summary>
        public string on { get; set; }
        public string off { get; set; }
        public string def { get; set; }
        public string value { get; set; }
    }

    public class AutoFocus
    {
        public string on { get; set; }
        public string off { get; set; }
        public string def { get; set; }
        public string value { get; set; }
    }

    public class AutoFraming
    {
        public string on { get; set; }
        public string off { get; set; }
        public string def { get; set; }
        public string value { get; set; }
    }

    public class HDR
    {
        public string on { get; set; }
        public string off { get; set; }
        public string def { get; set; }
        public string value { get; set; }
    }


    /// <summary>
    /// One member per camera control; property names are the JSON keys, so renaming them changes
    /// the file format.
    /// </summary>
    public class ConfigValue
    {
        public Zoom zoom { get; set; }
        public Focus focus { get; set; }
        public WhiteBalance whiteBalance { get; set; }
        public Brightness brightness { get; set; }
        public Sharpness sharpness { get; set; }
        public Contrast contrast { get; set; }
        public Saturation saturation { get; set; }
        public Pan pan { get; set; }
        public Tilt tilt { get; set; }
        public Priority priority { get; set; }
        public AntiFlicker antiFlicker { get; set; }
        /// <summary>
        /// FOV and HDR are upper-case property names while the others are camel case; since names
        /// follow the keys, their keys keep that casing.
        /// </summary>
        public FOV FOV { get; set; }
        public AutoWhiteBalance autoWhiteBalance { get; set; }
        public AutoFocus autoFocus { get; set; }
        public AutoFraming autoFraming { get; set; }
        public HDR HDR { get; set; }
    }

    /// <summary>
    /// One named preset with its control values.
    /// </summary>
    public class Setting
    {
        public string presetName { get; set; }
        public string nativeMode { get; set; }
        /// <summary>
        /// isModified is a string rather than a bool, so it holds whatever text the stored data
        /// has.
        /// </summary>
        public string isModified { get; set; }
        /// <summary>
        /// configValue and the control objects inside it have no initializers, so any of them
        /// missing from the data stays null.
        /// </summary>
        public ConfigValue configValue { get; set; }
    }

    /// <summary>
    /// Presets for one camera, identified by location, unique ID and serial number.
    /// </summary>
    public class EVRANOCameraSettings
    {
        public string locationID { get; set; }
        public string uniqueID { get; set; }
        public string cameraName { get; set; }
        public string modelName { get; set; }
        public string serialNumber { get; set; }
        public string selectingMode { get; set; }
        /// <summary>
        /// settings has no initializer and stays null until it is assigned; an empty list and a
        /// list of many presets both fit.
        /// </summary>
        public List<Setting> settings { get; set; }
    }
}
