/*
 * Passes each call unchanged to the matching PInvoke User32 function, so the raw input code
 * depends only on IUser32Wrapper and can be handed another implementation.
 */
using PInvoke;

namespace Torritix.TechHub.Plugins.SystemNotification.Providers;

public class User32Wrapper : IUser32Wrapper
{
    /// <summary>
    /// HandleRawInput treats a result of 0 or uint.MaxValue as failure.
    /// </summary>
    public uint GetRawInputData(IntPtr hRawInput, uint command, IntPtr pData, ref uint pcbSize, uint cbSizeHeader)
    {
        return PInvoke.User32.GetRawInputData(hRawInput, command, pData, ref pcbSize, cbSizeHeader);
    }

    public uint GetRawInputDeviceInfo(IntPtr hDevice, uint command, IntPtr pData, ref uint pcbSize)
    {
        return PInvoke.User32.GetRawInputDeviceInfo(hDevice,command, pData, ref pcbSize);
    }

    public void RegisterRawInputDevices(RawInputStructures.RAWINPUTDEVICE[] pRawInputDevices, uint uiNumDevices, uint cbSize)
    {
        PInvoke.User32.RegisterRawInputDevices(pRawInputDevices, uiNumDevices, cbSize);
    }
}
