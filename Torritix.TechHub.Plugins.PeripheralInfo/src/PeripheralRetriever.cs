/*
 * Gathers Bluetooth, monitor, audio, camera, keyboard, mouse, printer and USB data from separate
 * retrievers into one PeripheralInfoEx, and labels each item as internal, external, virtual or
 * unknown. The device list is read once, when the object is built, and GetDeviceConnection finds
 * every label by matching an item's identifier against that snapshot. USB entries are then
 * reshaped. SetUsbPortConnectionType copies their nested raw port lists into a tree of labelled
 * wrappers, and only afterwards does ClearUsbPorts empty those raw lists, so that order must hold.
 */
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.Utilities.Extensions;
using Torritix.TechHub.Sdk.Common.Utilities.Helpers;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Torritix.TechHub.Plugins {

    /// <summary>
    /// Devices are listed only in the constructor, so a peripheral attached after construction is
    /// not in the snapshot and is normally labelled UnknownDevice.
    /// </summary>
    public class PeripheralRetriever : DebugExProperty, IPeripheralRetriever {

        private readonly IDtpLog _log;
        /// <summary>
        /// The constructor replaces this empty list with the devices DeviceManagement.GetDevices
        /// returns, and GetDeviceConnection searches only this list.
        /// </summary>
        private List<Device> allDevices = new();
        public PeripheralRetriever(IDtpLog log) : base(log)
        {
            // ToList materializes the result once, so later lookups never enumerate devices again.
            allDevices = DeviceManagement.GetDevices("").ToList();
            _log = log;
        }

        /// <summary>
        /// Returns a list of exactly one element, the record built by CreatePeripheralInformation.
        /// An exception from the USB reshaping there runs outside the per-category try blocks, so
        /// it reaches the caller.
        /// </summary>
        public List<PeripheralInfoEx> GetAllPeripheralData() {
            List<PeripheralInfoEx> peripheralInfoExList = new()
            {
                CreatePeripheralInformation()
            };
            return peripheralInfoExList;
        }

        /// <summary>
        /// Each category is collected inside its own try block. If a retriever throws, or a
        /// connection lookup throws while its items are mapped, that category stays an empty list,
        /// the error is logged, and the later categories still run. A null result from a retriever
        /// also leaves the list empty.
        /// </summary>
        private PeripheralInfoEx CreatePeripheralInformation() {
            List<ConnectedBluetoothPeripheralData> connectedBluetoothPeripheralDataList = new();
            try
            {
                List<ConnectedBluetoothStaticDataEx> connectedBluetoothStaticDataExList = new ConnectedBluetoothRetriever(_log).GetAllConnectedBluetoothData();
                if (connectedBluetoothStaticDataExList != null)
                {
                    // Bluetooth, audio, camera, printer and USB items are looked up by
                    // DeviceInstanceId, monitors by DeviceKey, and keyboards and mice by DeviceID.
                    // Each key must equal an instance id or a name in the snapshot to get a label
                    // other than UnknownDevice.
                    connectedBluetoothPeripheralDataList = connectedBluetoothStaticDataExList.Select(bluetooth => new ConnectedBluetoothPeripheralData
                    {
                        ConnectedBluetoothStaticData = bluetooth.Data,
                        ConnectionType = GetDeviceConnection(bluetooth.Data.ConnectedBluetoothInfo.DeviceInstanceId)
                    }).ToList();
                }
            }
            catch (Exception ex)
            {
                _log.Error("Failure during the collection of peripheral information.").Debug(ex, "ConnectedBluetoothRetriever: Fail to get this product, skip to next.");
            }

            List<MonitorPeripheralData> monitorPeripheralDataList = new();
            try
            {
                var vcpHelper = new VcpHelper(new VcpWrapper(_log), _log);
                // A default CancellationToken can never be cancelled, so monitor enumeration is
                // not stopped early from here.
                List<IMonitorInfoRetriever.MonitorInfoRaisedEventArgs> MonitorInfoExList = new MonitorInfoRetriever(null, _log, vcpHelper, new System.Threading.CancellationToken()).GetAllMonitors();
                if (MonitorInfoExList != null)
                {
                    monitorPeripheralDataList = MonitorInfoExList.Select(monitor => new MonitorPeripheralData
                    {
                        MonitorInfo = monitor.Info,
                        ConnectionType = GetDeviceConnection(monitor.Info.DeviceKey)
                    }).ToList();
                }
            }
            catch (Exception ex)
            {
                _log.Error("Failure during the collection of peripheral information.").Debug(ex, "MonitorInfoRetriever: Fail to get this product, skip to next.");
            }

            List<AudioInputOutputPeripheralData> audioInputOutputPeripheralDataList = new();
            try
            {
                List<AudioInputOutputDataEx> AudioInputOutputPeripheralDataExList = new AudioInputOutputRetriever(_log).GetAllAudioInputOutputData();
                if (AudioInputOutputPeripheralDataExList != null)
                {
                    audioInputOutputPeripheralDataList = AudioInputOutputPeripheralDataExList.Select(audio => new AudioInputOutputPeripheralData
                    {
                        AudioInputOutputInfo = audio.Data,
                        ConnectionType = GetDeviceConnection(audio.Data.DeviceInstanceId)
                    }).ToList();
                }
            }
            catch (Exception ex)
            {
                _log.Error("Failure during the collection of peripheral information.").Debug(ex, "AudioInputOutputRetriever: Fail to get this product, skip to next.");
            }

            List<CameraPeripheralData> cameraPeripheralDataList = new();
            try
            {
                List<CameraDataEx> cameraPeripheralDataExList = new CameraRetriever(_log).GetAllCameraData();
                if (cameraPeripheralDataExList != null)
                {
                    cameraPeripheralDataList = cameraPeripheralDataExList.Select(camera => new CameraPeripheralData
                    {
                        CameraInfo = camera.Data,
                        ConnectionType = GetDeviceConnection(camera.Data.DeviceInstanceId)
                    }).ToList();
                }
            }
            catch (Exception ex)
            {
                _log.Error("Failure during the collection of peripheral information.").Debug(ex, "CameraRetriever: Fail to get this product, skip to next.");
            }

            List<KeyboardPeripheralData> keyboardPeripheralDataList = new();
            try
            {
                List<KeyboardDataEx> keyboardPeripheralDataExList = new KeyboardRetriever(_log).GetAllKeyboardData();
                if (keyboardPeripheralDataExList != null)
                {
                    keyboardPeripheralDataList = keyboardPeripheralDataExList.Select(keyboard => new KeyboardPeripheralData
                    {
                        KeyboardData = keyboard.Data,
                        ConnectionType = GetDeviceConnection(keyboard.Data.DeviceID)
                    }).ToList();
                }
            }
            catch (Exception ex)
            {
                _log.Error("Failure during the collection of peripheral information.").Debug(ex, "KeyboardRetriever: Fail to get this product, skip to next.");
            }

            List<MousePeripheralData> mousePeripheralDataList = new();
            try
            {
                List<MouseDataEx> mousePeripheralDataExList = new MouseRetriever(_log).GetAllMouseData();
                if (mousePeripheralDataExList != null)
                {
                    mousePeripheralDataList = mousePeripheralDataExList.Select(mouse => new MousePeripheralData
                    {
                        MouseData = mouse.Data,
                        ConnectionType = GetDeviceConnection(mouse.Data.DeviceID)
                    }).ToList();
                }
            }
            catch (Exception ex)
            {
                _log.Error("Failure during the collection of peripheral information.").Debug(ex, "MouseRetriever: Fail to get this product, skip to next.");
            }

            List<PrinterPeripheralData> printerPeripheralDataList = new();
            try
            {
                List<PrinterDataEx> printerPeripheralDataExList = new PrinterRetriever(_log).GetAllPrinterData();
                if (printerPeripheralDataExList != null)
                {
                    printerPeripheralDataList = printerPeripheralDataExList.Select(printer => new PrinterPeripheralData
                    {
                        PrinterData = printer.Data,
                        ConnectionType = GetDeviceConnection(printer.Data.DeviceInstanceId)
                    }).ToList();
                }
            }
            catch (Exception ex)
            {
                _log.Error("Failure during the collection of peripheral information.").Debug(ex, "PrinterRetriever: Fail to get this product, skip to next.");
            }

            List<UsbPeripheralData> usbPeripheralDataList = new();
            try
            {
                List<UsbDataEx> usbPeripheralDataExList = new UsbRetriever(_log).GetAllUSBData();
                if (usbPeripheralDataExList != null)
                {
                    usbPeripheralDataList = usbPeripheralDataExList.Select(usbData => new UsbPeripheralData
                    {
                        UsbData = usbData.Data,
                        ConnectionType = GetDeviceConnection(usbData.Data.DeviceInstanceId)
                    }).ToList();
                }
            }
            catch (Exception ex)
            {
                _log.Error("Failure during the collection of peripheral information.").Debug(ex, "UsbRetriever: Fail to get this product, skip to next.");
            }

            // CollectionTime is read after every retriever has run, so it marks the end of
            // collection rather than its start.
            PeripheralInfoEx peripheralInfoEx = new PeripheralInfoEx
            {
                ItemId = new ItemId("PeripheralInfo"),
                CollectionTime = DateTimeOffset.UtcNow
            };
            // Each "{ list }" entry is a collection initializer. It calls Add with the whole list
            // on the collection the new PeripheralInfo already holds, instead of assigning a new
            // collection.
            peripheralInfoEx.Data = new Datatypes.PeripheralInfo
            {
                MonitorPeripheralData = { monitorPeripheralDataList },
                ConnectedBluetoothPeripheralData = { connectedBluetoothPeripheralDataList },
                AudioInputOutputPeripheralData = { audioInputOutputPeripheralDataList },
                CameraPeripheralData = { cameraPeripheralDataList },
                KeyboardPeripheralData = { keyboardPeripheralDataList },
                MousePeripheralData = { mousePeripheralDataList },
                PrinterPeripheralData = { printerPeripheralDataList },
                UsbPeripheralData = { usbPeripheralDataList }
            };

            // Builds the labelled wrapper tree for each USB entry from its raw UsbData.UsbPorts.
            // This must run before the clearing pass below, which would otherwise leave nothing to
            // copy.
            peripheralInfoEx.Data.UsbPeripheralData.ForEach(usb => { 
                SetUsbPortConnectionType(usb);
                return;
            });

            // Empties the raw port lists, whose contents the wrapper tree now holds, so each port
            // appears only under its wrapper's UsbPorts. Entries without raw ports are skipped.
            peripheralInfoEx.Data.UsbPeripheralData.ForEach(usbPort => {
                if (usbPort.UsbData.UsbPorts.Count > 0 && usbPort.UsbData.UsbPorts.Any())
                {
                    ClearUsbPorts(usbPort);
                }

                return;
            });
            return peripheralInfoEx;
        }

        /// <summary>
        /// Labels this wrapper, then wraps each raw child port in a new UsbPeripheralData with its
        /// own label, appends it to the wrapper's UsbPorts, and recurses into those children.
        /// Example: a hub whose raw ports are A and B, with A holding C, ends with wrappers A and B
        /// under the hub and C under A. Children are appended, never replaced, so running this
        /// twice on the same wrapper would list each port twice.
        /// </summary>
        private void SetUsbPortConnectionType(UsbPeripheralData usbPeripheralData)
        {
            usbPeripheralData.ConnectionType = GetDeviceConnection(usbPeripheralData.UsbData.DeviceInstanceId);

            // A port with no raw children ends the recursion here.
            if (!usbPeripheralData.UsbData.UsbPorts.Any())
            {
                return;
            }
            foreach (UsbData usbData in usbPeripheralData.UsbData.UsbPorts)
            {
                var usbPort = new UsbPeripheralData
                {
                    ConnectionType = GetDeviceConnection(usbData.DeviceInstanceId),
                    UsbData = usbData
                };
                usbPeripheralData.UsbPorts.Add(usbPort);
            }

            // The recursive call relabels each child with the same id, so its label does not
            // change. The call's real work is descending into that child's own raw ports.
            usbPeripheralData.UsbPorts.ForEach(u =>
            {
                SetUsbPortConnectionType(u);
            });
        }

        /// <summary>
        /// Clears this node's raw port list, then walks the wrapper tree rather than the raw list,
        /// so it still reaches every level after the raw list is emptied.
        /// </summary>
        private void ClearUsbPorts(UsbPeripheralData usbPeripheralData)
        {
            usbPeripheralData.UsbData.UsbPorts.Clear();
            foreach (var usbPort in usbPeripheralData.UsbPorts)
            {
                ClearUsbPorts(usbPort);
            }
        }

        /// <summary>
        /// Get device connection type by device instance id
        /// </summary>
        /// <param name="deviceInstanceID">device instance id</param>
        /// <returns>connection type</returns>
        private DeviceConnection GetDeviceConnection(string deviceInstanceID)
        {
            // Matching is case-insensitive through ToLower on both sides and accepts either the
            // instance-id property or the name property. The first match in snapshot order wins. A
            // null id throws NullReferenceException as soon as a device carrying either property
            // is tested.
            var device = allDevices
                         .Where(x => (x.AvailableProperties.ContainsKey("DevicePropKeyDeviceInstanceId") && Convert.ToString(x.AvailableProperties["DevicePropKeyDeviceInstanceId"]).ToLower().Equals(deviceInstanceID.ToLower()))
                         || (x.AvailableProperties.ContainsKey("DevicePropKeyName") && Convert.ToString(x.AvailableProperties["DevicePropKeyName"]).ToLower().Equals(deviceInstanceID.ToLower())))
                         .Select(y => y).FirstOrDefault();

            // No match yields UnknownDevice, the label any item missing from the constructor's
            // snapshot receives.
            if (device == null)
            {
                return DeviceConnection.UnknownDevice;
            }

            // A device lacking this key is treated as not local to the machine. A
            // value that is missing or false is read as not local to the machine.
            if (!device.AvailableProperties.ContainsKey("DevicePropKeyDeviceInLocalMachineContainer") || Convert.ToBoolean(device.AvailableProperties["DevicePropKeyDeviceInLocalMachineContainer"]) == false)
            {
                // A device outside the local machine container whose configuration id contains
                // "NO_DRV_LOCAL" (a case-sensitive check) is virtual. Any other value, or no such
                // property, gives ExternalDevice.
                if (Convert.ToBoolean(device.AvailableProperties.ContainsKey("DevicePropKeyDeviceConfigurationId")) && Convert.ToString(device.AvailableProperties["DevicePropKeyDeviceConfigurationId"]).Contains("NO_DRV_LOCAL"))
                {
                    return DeviceConnection.VirtualDevice;
                }
                else
                {
                    return DeviceConnection.ExternalDevice;
                }
            }
            else
            {
                // Only a device whose local-machine-container property converts to true is
                // reported as internal.
                return DeviceConnection.InternalDevice;
            }
        }
    }
}
