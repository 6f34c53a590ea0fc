using System.Text;

namespace DdmCommon.VCP;

/// <summary>
/// Hybrid PbP Mode: Picture by Picture (PbP) is a feature on DisplayPort monitor that allows you to enjoy 2-Windows PbP with both HDMI and DisplayPort connection. Up to 2 Windows can be displayed simultaneously.
/// </summary>
public class HybridPbp : IVcpCodeValue
{
    /// <summary>
    /// Always MultiMonitorSync (0xEF), whatever Value holds.
    /// </summary>
    public Enums.VcpCode Code => Enums.VcpCode.MultiMonitorSync;
        
    public int Value { get; set; }

    /// <summary>
    /// Recomputed from Value on every read, so changing Value can change Valid.
    /// </summary>
    public bool Valid => VcpHelperMethods.IsHybridPbpSupported(this.Value);

    public override string ToString()
    {
        var result = new StringBuilder();

        // AppendLine makes the returned text end with a newline.
        result.AppendLine($"[SKVM]HybridPbp: Code=0x{this.Code:X} Value=0x{this.Value:X} Valid:{this.Valid}");

        return result.ToString();
    }

    public HybridPbp()
    {

    }

    public HybridPbp(int value)
    {
        this.Value = value;
    }

    public bool IsHybridPbp
    {
        get
        {
            // An invalid value reports false without consulting IsHybridPbp.
            if (!this.Valid)
                return false;
            return VcpHelperMethods.IsHybridPbp(this.Value);
        }
    }
}
