/*
 * Holds fixed settings for the command-line queue: switches for file versioning, encryption,
 * MD5-first checking and the .encrypt extension; the paths of the user and admin queue files and
 * of each user's record of executed commands; and three name lists that sort commands by when they
 * run, for which users, and whether they need administrator rights. The paths are built once, the
 * first time the class is touched, from EVRANOConfig.DataFolderPath and
 * ProgramDataHandler.UserProfilePth.
 */
using System;
using System.Collections.Generic;
using System.IO;


namespace DorreTia.Utility;

public class CliConfig
{
    // Indicate the file version. 
    public const uint FILE_VERSION = 2;

    // True -> Encrypt the file
    public const bool IS_FILE_ENCRYPT = true;

    // True -> Store file MD5 in json.ini.log first, instead of check file modification time first.
    public const bool ICC_JSON_FILE_CHECK_MD5_FIRST = true;

    // True -> Auto add .encrypt file extension to avoid file opened without notice.
    public const bool IS_AUTO_ADD_FILE_EXTENSION = true;

    /// <summary>
    /// Static initializers run top to bottom, so this folder must stay above the paths that combine
    /// it; if it were moved below them it would still be null when they are built, and Path.Combine
    /// would throw.
    /// </summary>
    public static readonly string CLI_FOLDER = Path.Combine(EVRANOConfig.DataFolderPath, "CommandLine");
    public static readonly string CLI_QUEUE_FILE_USER = "CliQueue.encrypt";
    public static readonly string CLI_QUEUE_FILE_ADMIN = "CliQueueAdmin.encrypt";
    /// <summary>
    /// Resolves to DataFolderPath\CommandLine\CliQueue.encrypt; the admin path differs only in the
    /// file name.
    /// </summary>
    public static readonly string CLI_QUEUE_FILE_PATH_USER = Path.Combine(CLI_FOLDER, CLI_QUEUE_FILE_USER);
    public static readonly string CLI_QUEUE_FILE_PATH_ADMIN = Path.Combine(CLI_FOLDER, CLI_QUEUE_FILE_ADMIN);
    /// <summary>
    /// The executed-record file lives under the user profile rather than the shared data folder,
    /// and its name carries the login name, as in &lt;login&gt;_executed.encrypt, so each account
    /// gets its own file.
    /// </summary>
    public static readonly string USER_EXECUTED_FOLDER = Path.Combine(ProgramDataHandler.UserProfilePth, "CommandLine");
    public static readonly string USER_EXECUTED_FILE = Path.Combine(USER_EXECUTED_FOLDER, Environment.UserName + "_executed.encrypt");

    /// <summary>
    /// Those commands will execute immediately(Not delayed)
    /// </summary>
    public static readonly List<string> CMDS_EXECUTE_IMMEDIATELY = new()
    {
        // System related
        "Log",
        "Console",
        "DisplayModel",
        "PostAdminMessage",
        "ImportSettings",
        "LiveUpdate",
        "ForceRestart",
        "Exit",
        "Wait",
        "TestMode",
        "USBPassthrough",
        "WriteLogLevel",
        "NoUpdate",
        "Telemetry",
        "TelemetryOnOff",
        "TelemetryEnableDisable",
        "ScreenNotification",
        "LockRotate",
        "AutoStartup",
        "WriteAppLanguage",
        "LockUpdate",
        "UnlockUpdate",
        "ImportOSD",
        "WriteImportPermission",
        "NetworkKVMFeature",
        "NetworkKVM",
        "NetworkKVMAutoConnect",
        "NetworkKVMContentTransfer",
        "NetworkKVMIncomingPort",
        "NetworkKVMOutgoingPort",
        "NetworkKVMContentTransferPort",
        "NetworkKVMAccessReset",
        "FWUpdate"
    };

    /// <summary>
    /// Those commands will execute for all user that login desktop
    /// </summary>
    public static readonly List<string> CMDS_EXECUTE_FOR_ALL_USER = new()
    {
        "ImportSettings",
        "WriteEALayout",
        "LiveUpdate",
        "Noupdate",
        "Telemetry",
        "TelemetryOnOff",
        "TelemetryEnableDisable",
        "ScreenNotification",
        "AutoStartup",
        "PowerNap",
        "ColorManagement",
        "WriteAppLanguage",
        "LockUpdate",
        "UnlockUpdate",
        "ImportOSD",
        "WriteImportPermission",
        "NetworkKVMFeature",
        "NetworkKVM",
        "NetworkKVMAutoConnect",
        "NetworkKVMContentTransfer",
        "NetworkKVMIncomingPort",
        "NetworkKVMOutgoingPort",
        "NetworkKVMContentTransferPort",
        "NetworkKVMAccessReset",
        "FWUpdate",
        "LockRotate"
    };

    /// <summary>
    /// The lists overlap: FWUpdate, for example, is in all three, so one command can run
    /// immediately, apply for every user and need administrator rights at the same time.
    /// </summary>
    public static readonly List<string> CMDS_EXECUTE_WITH_ADMINISTRATOR_PRIVILEGE = new()
    {
        "Speaker",
        "MicroPhone",
        "NoUpdate",
        "Telemetry",
        "TelemetryOnOff",
        "TelemetryEnableDisable",
        "LockUpdate",
        "UnLockupdate",
        "NetworkKVMFeature",
        "NetworkKVM",
        "NetworkKVMAutoConnect",
        "NetworkKVMContentTransfer",
        "NetworkKVMIncomingPort",
        "NetworkKVMOutgoingPort",
        "NetworkKVMContentTransferPort",
        "NetworkKVMAccessReset",
        "FWUpdate",
        "LiveUpdate"
    };
}
