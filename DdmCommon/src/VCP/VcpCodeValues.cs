namespace DdmCommon.VCP;

/// <summary>
/// Input Select (0x60): main source in the low byte, command input source in the next.
/// </summary>
public class InputSelect : IVcpCodeValue
{
    public Enums.VcpCode Code => Enums.VcpCode.InputSelect;
    public int Value { get; set; }
    public bool Valid => VcpHelperMethods.ValidInputSource(MainSource);
    public int MainSource => VcpHelperMethods.DivideInputSelect(Value).Item1;
    public int CommandInputSource => VcpHelperMethods.DivideInputSelect(Value).Item2;
    public override string ToString() => $"[SKVM]InputSelect: Code=0x{Code:X} Value=0x{Value:X} Valid:{Valid}\n";
}

/// <summary>
/// PIP/PBP Input (0xE8): three sub sources of five bits each.
/// </summary>
public class PipPbpInput : IVcpCodeValue
{
    public Enums.VcpCode Code => Enums.VcpCode.PIPPBPInput;
    public int Value { get; set; }
    public bool Valid
    {
        get
        {
            var (s1, s2, s3) = VcpHelperMethods.DividePipPbpInput(Value);
            return VcpHelperMethods.ValidInputSourceOrZero(s1) && VcpHelperMethods.ValidInputSourceOrZero(s2) && VcpHelperMethods.ValidInputSourceOrZero(s3);
        }
    }
    public Enums.InputSelectName Source_1 => (Enums.InputSelectName)VcpHelperMethods.DividePipPbpInput(Value).Item1;
    public Enums.InputSelectName Source_2 => (Enums.InputSelectName)VcpHelperMethods.DividePipPbpInput(Value).Item2;
    public Enums.InputSelectName Source_3 => (Enums.InputSelectName)VcpHelperMethods.DividePipPbpInput(Value).Item3;
    public override string ToString() => $"[SKVM]PipPbpInput: Code=0x{Code:X} Value=0x{Value:X} Valid:{Valid}\n";
}

/// <summary>
/// PIP/PBP Mode (0xE9).
/// </summary>
public class PipPbpMode : IVcpCodeValue
{
    public Enums.VcpCode Code => Enums.VcpCode.PIPPBPMode;
    public int Value { get; set; }
    public bool Valid => VcpHelperMethods.ValidPipPbpModeOrZero(Value);
    public Enums.PxPModeNames Mode => (Enums.PxPModeNames)Value;
    public override string ToString() => $"[SKVM]PipPbpMode: Code=0x{Code:X} Value=0x{Value:X} Valid:{Valid}\n";
}

/// <summary>
/// PIP/PBP Video Swap (0xE5): the swap header with two window positions.
/// </summary>
public class PipPbpVideoSwap : IVcpCodeValue
{
    public Enums.VcpCode Code => Enums.VcpCode.PIPPBPVideoSwap;
    public int Value { get; set; }
    public bool Valid
    {
        get
        {
            if (!VcpHelperMethods.IsSwap(Value))
                return false;
            var (x, y) = VcpHelperMethods.GetSwapPositions(Value);
            return VcpHelperMethods.ValidPbpPosition(x) && VcpHelperMethods.ValidPbpPosition(y);
        }
    }
    public int X => VcpHelperMethods.GetSwapPositions(Value).x;
    public int Y => VcpHelperMethods.GetSwapPositions(Value).y;
    public override string ToString() => $"[SKVM]PipPbpVideoSwap: Code=0x{Code:X} Value=0x{Value:X} Valid:{Valid}\n";
}
