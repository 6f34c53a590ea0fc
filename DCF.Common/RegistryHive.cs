namespace DCF.Common;

/// <summary>
/// The registry hives the UI writes to; the values are those of the Windows registry's base keys.
/// </summary>
public enum RegistryHive
{
    CurrentUser = unchecked((int)0x80000001),
    LocalMachine = unchecked((int)0x80000002),
}
