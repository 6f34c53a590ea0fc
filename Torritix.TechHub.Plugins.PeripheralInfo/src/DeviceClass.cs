using System;

namespace Torritix.TechHub.Plugins
{
    /// <summary>
    /// <see href="https://docs.microsoft.com/en-us/windows-hardware/drivers/install/system-defined-device-setup-classes-available-to-vendors"/>
    /// </summary>
    public enum DeviceClass : uint
    {
        /// <summary>
        /// Members take implicit values from 0 in declaration order, so inserting or reordering
        /// entries renumbers every class after that point.
        /// </summary>
        GuidDevClass1394, // System-Detected 1394 Bus Controllers
        GuidDevClass1394Debug, // 1394 Debugger
        GuidDevClass61883, // IEEE 61883 Devices
        GuidDevClassAdapter, // Network Adapters
        GuidDevClassAPMSupport, // APM Support
        GuidDevClassAVC, // AV/C Devices
        GuidDevClassBattery, // Battery devices
        GuidDevClassBiometric, // Biometric Readers
        GuidDevClassBluetooth, // Bluetooth Radios and Controllers
        GuidDevClassCDROM, // CD-ROM Drives
        GuidDevClassComputer, // Computers
        GuidDevClassDecoder, // Video decoders and similar devices
        GuidDevClassDiskDrive, // Disk Drives
        GuidDevClassDisplay, // Display Adapters
        GuidDevClassDOT4, // DOT4 Serial Communications Bus
        GuidDevClassDOT4Print, // DOT4 Parallel Communications Bus
        GuidDevClassEnum1394, // IEEE 1394 Host Bus Controller
        GuidDevClassFDC, // Floppy Disk Controllers
        GuidDevClassFloppyDisk, // Floppy Disk Drives
        GuidDevClassGps, // Global Positioning System (GPS) Receivers
        GuidDevClassHDC, // IDE ATA/ATAPI Controllers
        GuidDevClassHIDClass, // Human Interface Devices (HID)
        GuidDevClassImage, // Imaging Devices
        GuidDevClassInfiniband, // Infiniband® Host Channel Adapters (HCA)
        GuidDevClassInfrared, // Infrared Devices
        GuidDevClassKeyboard, // Keyboards
        GuidDevClassLegacyDriver, // Non-Plug and Play Drivers
        GuidDevClassMedia, // Audio, Video and Game Controllers
        GuidDevClassMediumChanger, // Medium Changer Devices
        GuidDevClassMemory, // Memory Devices
        GuidDevClassModem, // Modems
        GuidDevClassMonitor, // Monitors
        GuidDevClassMouse, // Mice and Other Pointing Devices
        GuidDevClassMTD, // Memory Technology Devices
        GuidDevClassMultifunction, // Multifunction serial bus controllers
        GuidDevClassMultiportserial, // Multi-Port Serial Adapters
        GuidDevClassNet, // Network Adapters
        GuidDevClassNetClient, // Network Clients
        GuidDevClassNetService, // Net Services
        GuidDevClassNetTrans, // Net Transports
        GuidDevClassNoDriver, // Other Devices
        GuidDevClassPCMCIA, // PCMCIA Adapters
        GuidDevClassPNPPrinters, // PnPPrinters
        GuidDevClassPorts, // Ports (COM & LPT Ports)
        GuidDevClassPrinter, // Printers
        GuidDevClassPrinterupGrade, // Printer Upgrade
        GuidDevClassProcessor, // Processors
        GuidDevClassSBP2, // 1394 SBP-2 Devices
        GuidDevClassSCSIAdapter, // SCSI and RAID Controllers
        GuidDevClassSecurityAccelerator, // Security Accelerators
        GuidDevClassSensor, // Sensors
        GuidDevClassSideShow, // SideShow Devices
        GuidDevClassSmartCardreader, // Smart Card Readers
        GuidDevClassSound, // Sound, Video and Game Controllers
        GuidDevClassSystem, // System Devices
        GuidDevClassTapeDrive, // Tape Drives
        GuidDevClassUnknown, // Unknown Device
        GuidDevClassUSB, // Universal Serial Bus (USB) Controllers
        GuidDevClassVolume, // Storage Volumes
        GuidDevClassVolumeSnapshot, // Storage Volume Shadow Copies
        GuidDevClassWCEUSBS, // Windows CE ActiveSync Devices
        GuidDevClassWPD, // Windows Portable Devices
        GuidDevClassEHStorageSILO // Storage Silo Device Class
    }
}
