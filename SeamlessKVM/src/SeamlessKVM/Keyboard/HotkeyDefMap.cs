/*
 * Defines DDMHotkey, a key plus Ctrl, Alt and Shift flags and a few extra fields. It comes with a
 * field-by-field copy constructor, a readable text form and value equality. HotkeyRegistration
 * pairs one hotkey with a boolean result flag.
 */
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Windows.Forms;

using App.Kvm;

using SeamlessKVM.Common.Proto;

namespace SeamlessKVM.Keyboard;

public class HotkeyRegistration
{
  public DDMHotkey Hotkey { get; set; }
  public bool bRegistryResult { get; set; } = false;
}

// key define/map
public class DDMHotkey
{
  public Keys key { get; set; } = 0;
  public bool isControl { get; set; } = false;
  public bool isAlt { get; set; } = false;
  public bool isShift { get; set; } = false;
  public bool isSkvmJob { get; set; } = true;
  public Keys keyExclusiveSpecial { get; set; }
  public int win32ID { get; set; }

  public DDMHotkey()
  {
  }

  /// <summary>
  /// Copies all seven properties, so the new object shares no state with the source.
  /// </summary>
  public DDMHotkey(DDMHotkey hotkey)
  {
    key = hotkey.key;
    isControl = hotkey.isControl;
    isAlt = hotkey.isAlt;
    isShift = hotkey.isShift;
    keyExclusiveSpecial = hotkey.keyExclusiveSpecial;
    win32ID = hotkey.win32ID;
    isSkvmJob = hotkey.isSkvmJob;
  }

  /// <summary>
  /// Every part is appended with a leading "+", and the first character is removed at the end. For
  /// example, Ctrl and Shift with key A give "Ctrl+Shift+A isSkvmJob=True".
  /// </summary>
  public override string ToString()
  {
    var sb = new StringBuilder();
    if (isControl)
      sb.Append("+Ctrl");
    if (isShift)
      sb.Append("+Shift");
    if (isAlt)
      sb.Append("+Alt");
    sb.Append($"+{key}");
    sb.Append($" isSkvmJob={isSkvmJob}");
    sb.Remove(0, 1);
    return sb.ToString();
  }

  /// <summary>
  /// Compares only key, the three modifier flags and isSkvmJob. Two hotkeys differing only in
  /// win32ID or keyExclusiveSpecial count as equal.
  /// </summary>
  public override bool Equals(object? obj)
  {
    if (obj == null || GetType() != obj.GetType())
    {
      return false;
    }

    var other = (DDMHotkey)obj;
    return key == other.key &&
           isControl == other.isControl &&
           isAlt == other.isAlt &&
           isShift == other.isShift &&
           isSkvmJob == other.isSkvmJob;
  }

  /// <summary>
  /// Hashes the same five members that Equals compares, so equal hotkeys hash alike.
  /// </summary>
  public override int GetHashCode()
  {
    return HashCode.Combine(key, isControl, isAlt, isShift, isSkvmJob);
  }
}
