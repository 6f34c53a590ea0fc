using DorreTia.Communication;

namespace DorreTia.Utility
{
    /// <summary>
    /// The low bits of the "Get NetworkKVM" answer: the network KVM is off (the computer's own
    /// input) or on.
    /// </summary>
    [Flags]
    public enum KVMSwitchXML_ControlEnum
    {
        Computer = 1,
        NetworkKVM = 2,
    }

    /// <summary>
    /// The maker's VCP codes by the network KVM settings page's name.
    /// </summary>
    public enum DDMVCPCommand : byte
    {
        DDMVCP_PIP_SELECT = (byte)DorreTia.Monitor.VcpTypes.PIPPBPMode,
    }

}

namespace DorreTia.Communication
{
    /// <summary>
    /// The jobs that a hotkey box sends to the background, by the box's names.
    /// </summary>
    public enum UIWinCommand : byte
    {
        FOCUS_EQINPUTHOTKEY = TargetJob.BCHKUnfocus,
        FOCUS_KVMHOTKEY = TargetJob.KVMHKUnfocus,
        CONFLICTHOTKEY = TargetJob.HotkeyConflict,
    }
}

namespace DDMextension.Utility.Cli
{
    /// <summary>
    /// What the program does once a command line has run: nothing, exit, exit with code 1, or
    /// restart.
    /// </summary>
    public enum ExtraAction
    {
        None,
        DDM_Exit,
        DDM_ExitCode1,
        DDM_ForceRestart,
    }
}
