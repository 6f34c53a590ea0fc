/*
 * Turns local key events into hotkey hits. Each key is fed to a SpecialKeyTracker, which records
 * held modifier keys and matches them against its table of registered combinations. On a match,
 * the held modifiers are sent as key-ups through the IAppController and cleared. Then
 * HotkeyPressed fires, and DoHotkey fires as well only while Enable is true. SetHotkey,
 * ClearHotkey and GetHotkeys read or edit the tracker's table, and writes are limited to two
 * functions.
 */
using System.IO.Pipes;
using System.Security.Principal;
using System.ServiceProcess;
using System.Windows.Forms;

using Microsoft.Win32;

using App.Kvm;

using ClusterHost;

using SeamlessKVM.Common.Proto;
using SeamlessKVM.Keyboard;

using static SeamlessKVM.Common.Proto.HotkeyInfo.Types;

namespace AuthHandlers;

internal class HotkeyHandler : IHotkeyHandler
{
  private readonly IAppController _remoteOperation;
  private readonly SpecialKeyTracker _specialKey = new();
  public bool Enable { get; set; } = true;

  public HotkeyHandler(IAppController appController)
  {
    _remoteOperation = appController;
  }

  public event EventHandler<HotkeyFuncTable>? HotkeyPressed;
  public event EventHandler<HotkeyFuncTable>? DoHotkey;

  /// <summary>
  /// Returns true only when a registered combination matched, which lets the caller tell a hotkey
  /// from an ordinary key. The tracker records this key before matching, so the lookup sees it as
  /// held.
  /// </summary>
  public bool KeyDown(Keys key)
  {
    _specialKey.setSpecialKey(key);
    var hotkey = _specialKey.GetHitHotkey(key);
    if (hotkey != HotkeyFuncTable.None)
    {
      SKvmLogger.Info($"KeyDown Hotkey pressed: {hotkey}");
      // This runs before either event is raised, so the remote side gets key-up for every modifier
      // that formed the combination and the tracker forgets them before any handler acts.
      ReleaseSpecialDownKey();
      HotkeyPressed?.Invoke(this, hotkey);
      if (Enable) DoHotkey?.Invoke(this, hotkey);
      return true;
    }

    return false;
  }

  /// <summary>
  /// Only updates the tracker's held-key state and always returns false, so key-ups are never
  /// reported as hotkeys.
  /// </summary>
  public bool KeyUp(Keys key)
  {
    _specialKey.unsetSpecialKey(key);
    return false;
  }

  /// <summary>
  /// Follows the same path as KeyDown, differing only in the log text.
  /// </summary>
  public bool SysKeyDown(Keys key)
  {
    _specialKey.setSpecialKey(key);
    var hotkey = _specialKey.GetHitHotkey(key);
    if (hotkey != HotkeyFuncTable.None)
    {
      SKvmLogger.Info($"SysKeyDown Hotkey pressed: {hotkey}");
      ReleaseSpecialDownKey();
      HotkeyPressed?.Invoke(this, hotkey);
      if (Enable) DoHotkey?.Invoke(this, hotkey);
      return true;
    }

    return false;
  }

  public bool SysKeyUp(Keys key)
  {
    _specialKey.unsetSpecialKey(key);
    return false;
  }

  /// <summary>
  /// Returns false for a null hotkey, for any function other than the two accepted ones, or when
  /// the new hotkey equals the stored one. Equality ignores win32ID and keyExclusiveSpecial. True
  /// means the tracker's entry was replaced.
  /// </summary>
  public bool SetHotkey(HotkeyFuncTable func, DDMHotkey hotkey)
  {
    if (hotkey == null)
      return false;
    if (func != HotkeyFuncTable.UsbkvmtoggleInputSource &&
        func != HotkeyFuncTable.KvmrestoreMouseCursor)
      return false;
    GetHotkeys().TryGetValue(func, out var result);
    if (hotkey.Equals(result))
      return false;
    _specialKey.setHotkey(func, hotkey);
    return true;
  }

  public bool ClearHotkey(HotkeyFuncTable func)
  {
    if (func != HotkeyFuncTable.UsbkvmtoggleInputSource &&
        func != HotkeyFuncTable.KvmrestoreMouseCursor)
      return false;
    // Clearing stores a default DDMHotkey (key 0, no modifiers) instead of removing the entry, so
    // the function stays in the table.
    var blankHotkey = new DDMHotkey();
    _specialKey.setHotkey(func, blankHotkey);
    return true;
  }

  /// <summary>
  /// Each value is rebuilt with the DDMHotkey copy constructor, so callers can edit the returned
  /// hotkeys without changing the tracker's entries.
  /// </summary>
  public Dictionary<HotkeyFuncTable, DDMHotkey?> GetHotkeys()
  {
    var origHotkeyMap = _specialKey.getHotkeys();
    var newDictionary = new Dictionary<HotkeyFuncTable, DDMHotkey?>();
    foreach (var pair in origHotkeyMap)
    {
      newDictionary.Add(pair.Key, new DDMHotkey(pair.Value));
    }
    return newDictionary;
  }

  private void SendHotkeyJob(int jobId)
  {
    _remoteOperation?.SwitchToSource(jobId);
  }

  /// <summary>
  /// The checks run in order Control, Shift, Alt, Windows. The first that matches passes its own
  /// job id to SwitchToSource and returns true.
  /// </summary>
  private bool HandleSpecialKeys(Keys key)
  {
    if (_specialKey.IsControlKey(key))
    {
      SendHotkeyJob(1);
      return true;
    }

    if (_specialKey.IsShiftKey(key))
    {
      SendHotkeyJob(2);
      return true;
    }

    if (_specialKey.IsAltKey(key))
    {
      SendHotkeyJob(3);
      return true;
    }

    if (_specialKey.IsWindowsKey(key))
    {
      SendHotkeyJob(4);
      return true;
    }

    return false;
  }

  /// <summary>
  /// Sends one Keyup per key the tracker lists as down, then clears that list so the same keys are
  /// not released twice.
  /// </summary>
  private void ReleaseSpecialDownKey()
  {
    var specialDownKeys = _specialKey.getDownSpecialKeys();
    SKvmLogger.Info("Release special down keys: " + string.Join(",", specialDownKeys));
    foreach (var singleKey in specialDownKeys)
    {
      _remoteOperation?.SendKeyboardCommand(CommandKeyboard.Types.SubType.Keyup, singleKey);
    }
    _specialKey.clearSpecialDownKeys();
  }
}
