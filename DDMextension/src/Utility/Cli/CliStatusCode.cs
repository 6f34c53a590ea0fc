using DorreTia.Utility;
using System.Windows;

namespace DDMextension.Utility.Cli
{
    public enum CliStatusCode
    {
        /// <summary>
        /// None uses int.MinValue so it never collides with a real result code.
        /// </summary>
        None = int.MinValue,
        UnknowFailure = -1,
        /// <summary>
        /// Zero means success, and negative or positive values are failures.
        /// </summary>
        Success = 0,
        InvalidCommand = 1,
        InvalidParameter = 2,
        InvalidPreIndex = 3,
        ExecuteFailure = 4,
        OtherFailure = 5,
        Failed = 6,
        // The UI's (071) names: the same results under its spellings, and the results it reports itself.
        success = Success, SucceedPassNoError = Success, fail = Failed,
        CommandInvalid = InvalidCommand, ParameterInvalid = InvalidParameter,
        FailedWrite = 7,
        SWError = 8,
        MonitorOutOfRange = 9,
        NoMonitorFitConditions = 10,
        ExecuteDisplayModelFail = 11,
    }
}
