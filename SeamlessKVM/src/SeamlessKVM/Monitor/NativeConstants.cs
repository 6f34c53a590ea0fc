/*
 * Holds the Win32 MONITOR_DEFAULTTO* fallback flags used by monitor lookup calls.
 */
namespace SeamlessKVM.Monitor;

public class NativeConstants
{
  public const int MONITOR_DEFAULTTOPRIMARY = 0x00000001;
  public const int MONITOR_DEFAULTTONEAREST = 0x00000002;
  public const int MONITOR_DEFAULTTONULL = 0x00000000;
}
