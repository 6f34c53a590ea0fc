using System.Collections.Generic;

namespace Torritix.TechHub.Plugins.EventLog.Common
{
    /// <summary>
    /// The names of the common NTSTATUS exception codes that crash an application.
    /// </summary>
    public static class NtStatusCodes
    {
        private static readonly Dictionary<uint, string> Names = new()
        {
            [0x80000003] = "STATUS_BREAKPOINT",
            [0xC0000005] = "STATUS_ACCESS_VIOLATION",
            [0xC0000006] = "STATUS_IN_PAGE_ERROR",
            [0xC000001D] = "STATUS_ILLEGAL_INSTRUCTION",
            [0xC0000094] = "STATUS_INTEGER_DIVIDE_BY_ZERO",
            [0xC00000FD] = "STATUS_STACK_OVERFLOW",
            [0xC0000135] = "STATUS_DLL_NOT_FOUND",
            [0xC0000142] = "STATUS_DLL_INIT_FAILED",
            [0xC0000374] = "STATUS_HEAP_CORRUPTION",
            [0xC0000409] = "STATUS_STACK_BUFFER_OVERRUN",
            [0xC0000602] = "STATUS_FAIL_FAST_EXCEPTION",
            [0xE0434352] = "CLR_EXCEPTION",
        };

        public static string GetErrorString(uint code) => Names.TryGetValue(code, out var name) ? name : $"UNKNOWN_0x{code:X8}";
    }

    /// <summary>
    /// The names of the common bug check codes.
    /// </summary>
    public static class BugCheckCodes
    {
        private static readonly Dictionary<uint, string> Names = new()
        {
            [0x0A] = "IRQL_NOT_LESS_OR_EQUAL",
            [0x19] = "BAD_POOL_HEADER",
            [0x1A] = "MEMORY_MANAGEMENT",
            [0x1E] = "KMODE_EXCEPTION_NOT_HANDLED",
            [0x3B] = "SYSTEM_SERVICE_EXCEPTION",
            [0x50] = "PAGE_FAULT_IN_NONPAGED_AREA",
            [0x7E] = "SYSTEM_THREAD_EXCEPTION_NOT_HANDLED",
            [0x7F] = "UNEXPECTED_KERNEL_MODE_TRAP",
            [0x9F] = "DRIVER_POWER_STATE_FAILURE",
            [0xC2] = "BAD_POOL_CALLER",
            [0xD1] = "DRIVER_IRQL_NOT_LESS_OR_EQUAL",
            [0xEF] = "CRITICAL_PROCESS_DIED",
            [0x116] = "VIDEO_TDR_FAILURE",
            [0x124] = "WHEA_UNCORRECTABLE_ERROR",
            [0x133] = "DPC_WATCHDOG_VIOLATION",
            [0x139] = "KERNEL_SECURITY_CHECK_FAILURE",
        };

        public static string GetErrorString(uint code) => Names.TryGetValue(code, out var name) ? name : $"UNKNOWN_0x{code:X8}";
    }
}
