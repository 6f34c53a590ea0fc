/*
 * Contract for reading and writing a monitor's control codes: GetValue returns a success flag with
 * the value, SetValue reports success, and typed helpers cover the command and main input sources,
 * the four-source set, PIP/PBP mode, position swapping and hybrid PBP, with errors surfacing
 * through an event.
 */
using System;

namespace DdmCommon
{
    public interface IVCP
    {
        event EventHandler<Exception> ErrorOccurred;

        DdmCommon.VCP.Capability Capability { get; }

        (bool, int) GetValue(byte code);
        bool SetValue(byte code, int value);

        DdmCommon.VCP.Enums.InputSelectName GetCommandInputSource();

        DdmCommon.VCP.Enums.InputSelectName GetMainSource();
        bool SetMainSource(DdmCommon.VCP.Enums.InputSelectName main);

        DdmCommon.VCP.Enums.PxPModeNames GetPipPbpMode();
        bool SetPipPbpMode(DdmCommon.VCP.Enums.PxPModeNames mode);

        (DdmCommon.VCP.Enums.InputSelectName, DdmCommon.VCP.Enums.InputSelectName, DdmCommon.VCP.Enums.InputSelectName, DdmCommon.VCP.Enums.InputSelectName) GetSources();
        bool SetSources(DdmCommon.VCP.Enums.InputSelectName main, DdmCommon.VCP.Enums.InputSelectName source_1, DdmCommon.VCP.Enums.InputSelectName source_2, DdmCommon.VCP.Enums.InputSelectName source_3);

        bool SwapPosition(int x, int y);

        bool GetHybridPbpSupported();
        bool GetHybridPbp();
        bool SetHybridPbp(bool on);
    }
}
