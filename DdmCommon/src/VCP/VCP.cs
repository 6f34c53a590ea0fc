using System;

namespace DdmCommon.VCP
{
    /// <summary>
    /// The VCP model of one monitor: the PIP/PBP, input and hybrid-PbP operations over the two
    /// raw calls that a transport implements.
    /// </summary>
    public abstract class VCP : IVCP
    {
        public event EventHandler<Exception> ErrorOccurred;

        public Capability Capability { get; }

        protected VCP(Capability capability)
        {
            Capability = capability ?? new Capability();
        }

        protected abstract (bool, int) GetValueImpl(byte code);
        protected abstract bool SetValueImpl(byte code, int value);

        protected void OnErrorOccurred(Exception ex) => ErrorOccurred?.Invoke(this, ex);

        public (bool, int) GetValue(byte code)
        {
            if (!Capability.IsSupportedCode(code))
                return (false, 0);
            return GetValueImpl(code);
        }

        public bool SetValue(byte code, int value)
        {
            if (!Capability.IsSupportedCode(code))
                return false;
            return SetValueImpl(code, value);
        }

        public Enums.InputSelectName GetCommandInputSource()
        {
            var (ok, value) = GetValue((byte)Enums.VcpCode.InputSelect);
            return ok ? (Enums.InputSelectName)VcpHelperMethods.DivideInputSelect(value).Item2 : 0;
        }

        public Enums.InputSelectName GetMainSource()
        {
            var (ok, value) = GetValue((byte)Enums.VcpCode.InputSelect);
            return ok ? (Enums.InputSelectName)VcpHelperMethods.DivideInputSelect(value).Item1 : 0;
        }

        public bool SetMainSource(Enums.InputSelectName main)
        {
            if (!VcpHelperMethods.ValidInputSource((int)main))
                return false;
            return SetValue((byte)Enums.VcpCode.InputSelect, (int)main);
        }

        public Enums.PxPModeNames GetPipPbpMode()
        {
            var (ok, value) = GetValue((byte)Enums.VcpCode.PIPPBPMode);
            return ok && VcpHelperMethods.ValidPipPbpMode(value) ? (Enums.PxPModeNames)value : 0;
        }

        public bool SetPipPbpMode(Enums.PxPModeNames mode)
        {
            if (!VcpHelperMethods.ValidPipPbpModeOrZero((int)mode))
                return false;
            return SetValue((byte)Enums.VcpCode.PIPPBPMode, (int)mode);
        }

        public (Enums.InputSelectName, Enums.InputSelectName, Enums.InputSelectName, Enums.InputSelectName) GetSources()
        {
            var main = GetMainSource();
            var (ok, value) = GetValue((byte)Enums.VcpCode.PIPPBPInput);
            if (!ok)
                return (main, 0, 0, 0);
            var (s1, s2, s3) = VcpHelperMethods.DividePipPbpInput(value);
            return (main, (Enums.InputSelectName)s1, (Enums.InputSelectName)s2, (Enums.InputSelectName)s3);
        }

        public bool SetSources(Enums.InputSelectName main, Enums.InputSelectName source_1, Enums.InputSelectName source_2, Enums.InputSelectName source_3)
        {
            if (!VcpHelperMethods.ValidInputSource((int)main))
                return false;
            var input = VcpHelperMethods.CombinePipPbpInput(VcpHelperMethods.ConvertSource((int)source_1), VcpHelperMethods.ConvertSource((int)source_2), VcpHelperMethods.ConvertSource((int)source_3));
            return SetMainSource(main) && SetValue((byte)Enums.VcpCode.PIPPBPInput, input);
        }

        public bool SwapPosition(int x, int y)
        {
            if (!VcpHelperMethods.ValidPbpPosition(x) || !VcpHelperMethods.ValidPbpPosition(y))
                return false;
            return SetValue((byte)Enums.VcpCode.PIPPBPVideoSwap, VcpHelperMethods.CombineSwapPositions(x, y));
        }

        public bool GetHybridPbpSupported()
        {
            var (ok, value) = GetValue((byte)Enums.VcpCode.MultiMonitorSync);
            return ok && VcpHelperMethods.IsHybridPbpSupported(value);
        }

        public bool GetHybridPbp()
        {
            var (ok, value) = GetValue((byte)Enums.VcpCode.MultiMonitorSync);
            return ok && new HybridPbp(value).IsHybridPbp;
        }

        public bool SetHybridPbp(bool on)
        {
            var (ok, value) = GetValue((byte)Enums.VcpCode.MultiMonitorSync);
            if (!ok || !VcpHelperMethods.IsHybridPbpSupported(value))
                return false;
            return SetValue((byte)Enums.VcpCode.MultiMonitorSync, VcpHelperMethods.CombineHybridPbp(value, on));
        }
    }
}
