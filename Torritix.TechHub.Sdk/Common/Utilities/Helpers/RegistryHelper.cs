using Microsoft.Win32;

namespace Torritix.TechHub.Sdk.Common.Utilities.Helpers;

/// <summary>
/// Reads registry keys and values named by their full path (<c>HKLM\...</c>, <c>HKEY_CURRENT_USER\...</c>). A path
/// that names no hive lies under HKEY_LOCAL_MACHINE. A missing key or value reads as null (or the given default).
/// </summary>
public static class RegistryHelper
{
    private static readonly (string[] Names, RegistryHive Hive)[] Hives =
    [
        (["HKEY_LOCAL_MACHINE", "HKLM"], RegistryHive.LocalMachine),
        (["HKEY_CURRENT_USER", "HKCU"], RegistryHive.CurrentUser),
        (["HKEY_USERS", "HKU"], RegistryHive.Users),
        (["HKEY_CLASSES_ROOT", "HKCR"], RegistryHive.ClassesRoot),
        (["HKEY_CURRENT_CONFIG", "HKCC"], RegistryHive.CurrentConfig),
    ];

    /// <summary>
    /// Splits a full key name into its hive and the path below it. Opening the hive throws
    /// <see cref="PlatformNotSupportedException"/> where there is no registry.
    /// </summary>
    internal static (RegistryKey Hive, string SubKey) SplitFullName(string fullName)
    {
        ArgumentNullException.ThrowIfNull(fullName);
        var separator = fullName.IndexOf('\\');
        var first = separator < 0 ? fullName : fullName[..separator];
        foreach (var (names, hive) in Hives)
        {
            if (names.Contains(first, StringComparer.OrdinalIgnoreCase))
            {
                return (RegistryKey.OpenBaseKey(hive, RegistryView.Default), separator < 0 ? string.Empty : fullName[(separator + 1)..]);
            }
        }

        return (RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default), fullName);
    }

    /// <summary>
    /// Opens the key of that full name for reading (or writing), or returns null when it does not exist.
    /// </summary>
    public static RegistryKey OpenRegistryKeyFromFullName(string fullName, bool writable = false)
    {
        var (hive, subKey) = SplitFullName(fullName);
        return subKey.Length == 0 ? hive : hive.OpenSubKey(subKey, writable);
    }

    public static string GetRegKeyString(RegistryKey key, string valueName) => key?.GetValue(valueName)?.ToString();

    public static string GetRegKeyString(string keyPath, string valueName)
    {
        using var key = OpenRegistryKeyFromFullName(keyPath);
        return GetRegKeyString(key, valueName);
    }

    public static int GetRegKeyInt(RegistryKey key, string valueName, int defaultValue) =>
        key?.GetValue(valueName) is { } value && int.TryParse(value.ToString(), out var result) ? result : defaultValue;

    public static int GetRegKeyInt(string keyPath, string valueName)
    {
        using var key = OpenRegistryKeyFromFullName(keyPath);
        return GetRegKeyInt(key, valueName, 0);
    }
}
