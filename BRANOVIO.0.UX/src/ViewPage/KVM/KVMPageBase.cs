/*
 * Gives KVM pages a shared base. Requests go out through the OnDelegate event as a MessageObject.
 * Per-monitor settings are found by first converting the system manager's current monitor info,
 * then asking the KVM or input-select singleton for that monitor's entry. Each lookup logs and
 * returns null on failure instead of throwing, so callers must check for null.
 */
using DDMextension.SeamlessKVM;
using DDMextension.Utility;
using DorreTia;
using DorreTia.Communication;
using DorreTia.Monitor;
using DorreTia.UISetting;
using System;
using System.Windows.Controls;

namespace BRANOVIO._0_UX.ViewPage.KVM;
public class KVMPageBase : UserControl
{
    /// <summary>
    /// Handlers receive the packed request and return any result; with several subscribers, only
    /// the last handler's return value comes back to the caller.
    /// </summary>
    public delegate object onDelegateHandler(MessageObject mo);
    public event onDelegateHandler OnDelegate;

    protected object OnBaseDelegate(MessageObject mo)
    {
        return OnDelegate(mo);
    }

    protected object DoDelegate(TargetJob job, int param1, int param2, object obj)
    {
        MessageObject mo = new MessageObject();
        mo.job = job;
        mo.param1 = param1;
        mo.param2 = param2;
        mo.obj = obj;
        return OnDelegate(mo);
    }

    private static MonitorInfo GetCurrentMonitorInfo()
    {
        try
        {
            MonitorInfoFormatUtil mntInfoUtil = new MonitorInfoFormatUtil();
            MonitorInfo? currentInfo = null;
            // Yields null both when the conversion reports failure and when it throws; because of
            // the null-conditional access, a missing system manager passes null into the
            // conversion.
            if (!mntInfoUtil.ToMonitorInfo(DDMSKvmSystemManager.GetInstance()?.CurrentMonitorInfo, out currentInfo))
            {
                Logger.LogLine("[KVMPageBase] GetCurrentMonitorInfo ToMonitorInfo fail");
                return null;
            }
            return currentInfo;
        }
        catch (Exception ex)
        {
            Logger.LogLine($"[KVMPageBase] GetCurrentMonitorInfo ex={ex}");
        }
        return null;
    }

    protected global::DorreTia.UISetting.KVMSetting GetSetting()
    {
        try
        {
            // GetSetting and GetInputSelectSetting depend on the same conversion, so they return
            // null together whenever the current monitor cannot be resolved.
            var mntInfo = GetCurrentMonitorInfo();
            if (mntInfo == null)
            { 
                Logger.LogLine("[KVMPageBase] GetSetting null info");
                return null;
            }
            var setting = ClassKVMSetting.GetInstance().GetKVMSetting(mntInfo);
            return setting;
        }
        catch (Exception ex)
        {
            Logger.LogLine($"[KVMPageBase] GetSetting ex={ex}");
        }
        return null;
    }

    protected static InputSelectSetting GetInputSelectSetting()
    {
        try
        {
            var mntInfo = GetCurrentMonitorInfo();
            if (mntInfo == null)
            {
                Logger.LogLine("[KVMPageBase] GetInputSelectSetting null info");
                return null;
            }
            return ClassInputSelect.GetInstance().GetInputSelectSetting(mntInfo);
        }
        catch (Exception ex)
        {
            Logger.LogLine($"[KVMPageBase] GetInputSelectSetting ex={ex}");
        }
        return null;
    }

    protected int GetPxPMode()
    {
        // Falls back to layout 0 when the system manager instance is null.
        var mode = DDMSKvmSystemManager.GetInstance()?.PbpLayout ?? 0;
        return mode;
    }

    /// <summary>
    /// Does nothing here; subclasses may override it.
    /// </summary>
    virtual internal void Invalidate()
    {
    }
}
