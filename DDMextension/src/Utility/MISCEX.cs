/*
 * Gathers monitor helpers that sit between the UI layer and the monitor controller singletons
 * (ClassMonitorControllerBase, DDMHandler, ClassVcpEngine). Most members look up a MonitorInfo,
 * either passed in or found through GetMonitorInfo, and then read or write VCP values, query the
 * Windows display configuration, or forward to MISCLibrary. The Set* wrappers send a telemetry
 * event through TelemetrySend as well as applying the setting. Work that can block, such as
 * extend-mode checks, OSD rotation and the delayed PxP status update, runs on new threads and
 * returns before that work finishes. Keyboard, hashing, localization and status-message helpers
 * share no state with the monitor code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Runtime.InteropServices;
using System.Management;
using System.Threading;
using System.Windows.Input;
using System.IO;
using System.Windows.Forms;
using DorreTia;
using DorreTia.Monitor;
using DorreTia.Utility;
using static DorreTia.Utility.NativeStructures;
using static DorreTia.Utility.NativeMethods;
using DorreTia.Communication;
using System.Reflection;
using DorreTia.UISetting;
using static DorreTia.Utility.DisplayConfigStructure;
using System.Globalization;
using DDMExtension.DDMHandler;
using System.Security.Cryptography;
using System.Diagnostics.Eventing.Reader;
using Microsoft.Win32;
using DorreTia.Data;
using static DorreTia.Data.TelemEventData;

namespace DDMExtension.Utility
{
	public class MISCEX
	{
		private const string TAG = "MISCEX";
		private static VCPSetAndVerifyService vsvs;


		/// <summary>
		/// Finds the active display path that belongs to info and reports whether its source is
		/// cloned or extended. It returns DISPLAYCONFIG_TOPOLOGY_INTERNAL if the buffer query
		/// fails, the config query fails or no path matches. A path matches only when three things
		/// hold: its target friendly name contains info.name, its EDID product code equals the one
		/// parsed from info.edid, and its source device name equals info.deviceName, ignoring case.
		/// </summary>
		public static DorreTia.Utility.DisplayConfigStructure.DisplayConfigTopologyId GetProjectionMode(MonitorInfo info)
		{
			DisplayConfigTopologyId ret_DisplayConfigTopologyId = DisplayConfigTopologyId.DISPLAYCONFIG_TOPOLOGY_INTERNAL;

			string edid = info.edid;
			ClassEdidParser e = new ClassEdidParser();
			// The EDID product code comes back as hexadecimal text and is parsed as base 16. Text
			// that is not valid hex makes int.Parse throw, and this method does not catch the
			// exception.
			int iproductcode = int.Parse(e.GetProductCode(edid), System.Globalization.NumberStyles.HexNumber);

			int pathArrayCount = 0;
			int modeInfoArrayCount = 0;

			if (NativeMethods.GetDisplayConfigBufferSizes(DisplayConfigStructure.QueryDisplayFlags.QDC_ONLY_ACTIVE_PATHS, out pathArrayCount, out modeInfoArrayCount) == DisplayConfigStructure.StatusCode.ERROR_SUCCESS)
			{
				DisplayConfigStructure.DisplayConfigPathInfo[] pathInfos = new DisplayConfigStructure.DisplayConfigPathInfo[pathArrayCount];
				DisplayConfigStructure.DisplayConfigModeInfo[] modeInfos = new DisplayConfigStructure.DisplayConfigModeInfo[modeInfoArrayCount];
				// The buffer sizes come from a query of active paths only, and this call passes
				// the same flag. If the path count changes between the two calls, the query can
				// fail and the method falls back to the internal topology.
				DisplayConfigStructure.StatusCode scode = NativeMethods.QueryDisplayConfig(DisplayConfigStructure.QueryDisplayFlags.QDC_ONLY_ACTIVE_PATHS, ref pathArrayCount, pathInfos, ref modeInfoArrayCount, modeInfos, IntPtr.Zero);
				if (scode == DisplayConfigStructure.StatusCode.ERROR_SUCCESS)
				{
					int targetIdx = 0;
					// targetIdx is declared outside the loop so that it can be tested after the
					// loop. It ends equal to pathArrayCount when no path matched, and it holds the
					// matched index after a break.
					for (targetIdx = 0; targetIdx < pathArrayCount; targetIdx++)
					{
						LUID adapterId = pathInfos[targetIdx].targetInfo.adapterId;
						uint targetId = pathInfos[targetIdx].targetInfo.id;

						NativeStructures.DISPLAYCONFIG_TARGET_DEVICE_NAME device = new NativeStructures.DISPLAYCONFIG_TARGET_DEVICE_NAME();
						device.header.size = (uint)Marshal.SizeOf(typeof(NativeStructures.DISPLAYCONFIG_TARGET_DEVICE_NAME));
						device.header.adapterId = adapterId;
						device.header.id = targetId;
						device.header.type = NativeStructures.DISPLAYCONFIG_DEVICE_INFO_TYPE.DISPLAYCONFIG_DEVICE_INFO_GET_TARGET_NAME;
						scode = NativeMethods.DisplayConfigGetDeviceInfo(ref device);

						if (scode == DisplayConfigStructure.StatusCode.ERROR_SUCCESS)
						{
							string dev_monitorFriendlyDeviceName = device.monitorFriendlyDeviceName;
							int edidProductCodeId = device.edidProductCodeId;

							if (dev_monitorFriendlyDeviceName.Contains(info.name) &&
								edidProductCodeId == iproductcode)
							{
								string sourceDeviceName = "";
								if (MISCLibrary.getDisplayConfigSourceDeviceName(pathInfos[targetIdx], out sourceDeviceName) &&
                                    sourceDeviceName.Equals(info.deviceName, StringComparison.OrdinalIgnoreCase))
								{
									break;
								}
							}
						}
					}

					if (targetIdx >= pathArrayCount)
					{
						return ret_DisplayConfigTopologyId;
					}

					Dictionary<UInt32, UInt32> testDictionary = new Dictionary<UInt32, UInt32>();
					int hitCount = 0;
					// Worked example: if paths 0 and 1 both have source id 0 and path 0 matched,
					// hitCount is 2 and the result is CLONE. If only the matched path uses its
					// source, hitCount is 1 and the result is EXTEND.
					for (int i = 0; i < pathArrayCount; i++)
					{
						var tmp = pathInfos[i].sourceInfo.id;
						testDictionary[tmp] = tmp;
						// Counts how many active paths share the matched path's source. More than
						// one path per source means one desktop is shown on several targets, so
						// the monitor is mirrored; exactly one means it extends the desktop. If no
						// path matched, the method has already returned, so targetIdx is valid
						// here.
						if (pathInfos[targetIdx].sourceInfo.id == tmp)
						{
							hitCount++;
						}
					}

					if (hitCount > 1)
					{
						ret_DisplayConfigTopologyId = DisplayConfigStructure.DisplayConfigTopologyId.DISPLAYCONFIG_TOPOLOGY_CLONE;
					}
					else
					{
						ret_DisplayConfigTopologyId = DisplayConfigStructure.DisplayConfigTopologyId.DISPLAYCONFIG_TOPOLOGY_EXTEND;
					}
				}
			}

			return ret_DisplayConfigTopologyId;
		}
		/// <summary>
		/// Builds the monitor list text, with one line per monitor. Any exception is logged, and
		/// the method then returns whatever it has built so far, which is usually the empty string.
		/// </summary>
		public static string GetTestModeDisplayString()
		{
			string deviceInfoStr = "";
			try
			{
				ClassMonitorControllerBase instanceManager = ClassMonitorControllerBase.GetInstance();
				if (instanceManager != null)
				{
					MonitorInfo[] monitorInfo = instanceManager.MonitorInfos;
					int CurrentMonitorIdx = instanceManager.CurrentMonitorIdx;
					// The index check also ensures the array has at least one entry, so the later
					// Substring that trims the last newline never gets a negative length.
					if (monitorInfo != null && CurrentMonitorIdx >= 0 && CurrentMonitorIdx < monitorInfo.Length)
					{
						if (ClassMonitorControllerBase.GetInstance().ddmConfig.bTestMode)
						{
							string version = GetAppVersion();

							string monitorList = "";
							for (int i = 0; i < monitorInfo.Length; i++)
							{
								int sdkId = monitorInfo[i].GetsdkIndex();
								string deviceName = MonitorCategoryTable.Getprefix(monitorInfo[i].name);

								// An SDK index of zero or more marks the monitor as reached over
								// USB. Each line reads like "1. <prefix> - <preset name> (USB)".
								// An unknown PresetMode key in VCPE2 would throw, and the catch
								// below handles it.
								monitorList += (i + 1).ToString() + ". " + deviceName + " - " +
									ColorPresetModeStruct.VCPE2[monitorInfo[i].ColorInfos.PresetMode] + (sdkId >= 0 ? " (USB)" : "(Cable)") + "\n";
							}
							monitorList = monitorList.Substring(0, monitorList.Length - 1);

							if (monitorInfo.Length == 1) // if only one screen display, not display number.
							{
								monitorList = monitorList.Replace("1. ", "");
							}

							// Only argument {1}, the monitor list, appears in the result. The
							// version string is passed but not used by the format.
							deviceInfoStr = string.Format("{1}", version, monitorList);
						}
						else
						{
							for (int i = 0; i < ClassMonitorControllerBase.GetInstance().MonitorInfos.Length; i++)
							{
								deviceInfoStr += (i + 1).ToString() + ".Torritix " + ClassMonitorControllerBase.GetInstance().MonitorInfos[i].name + "\n";
							}

							// string.Replace removes every "1." in the text, not only the leading
							// number. The non-test branch also keeps its final newline.
							if (ClassMonitorControllerBase.GetInstance().MonitorInfos.Length == 1) // if only one screen display, not display number.
								deviceInfoStr = deviceInfoStr.Replace("1.", "");
						}
					}
				}
			}
			catch (Exception ex)
			{
				Logger.LogLine("[GetTestModeDisplayString]" + ex.ToString(), LogLevel.ERROR);
			}
			return deviceInfoStr;
		}

		/// <summary>
		/// Validates the inputs, then scans the monitors on a background thread and returns true as
		/// soon as that thread starts. The true result only means the scan was started. It carries
		/// no outcome of MISCLibrary.checkAndSetExtendMode, and exceptions on the thread are caught
		/// there without reaching the caller.
		/// </summary>
		public bool checkAndSetExtendModeAll(MonitorInfo[] infos, Dictionary<string, HotkeySetting> hotkeySettings)
		{
			string msg = "";
			if (infos == null || infos.Length == 0)
			{
				msg = "MISC checkAndSetExtendModeAll error, infos illegal.";
				Logger.LogLine(LogLevel.ERROR, msg);
				return false;
			}
			if (hotkeySettings == null || hotkeySettings.Count <= 0)
			{
				msg = "MISC checkAndSetExtendModeAll error, hotkeySettings illegal.";
				Logger.LogLine(LogLevel.ERROR, msg);
				return false;
			}

			Thread t = new Thread(() =>
			{
				try
				{
					foreach (MonitorInfo item in infos)
					{
						//check display "Always in Extend mode"
						string monitorPath = item.DeviceID;
						DisplayPageSetting dps = ClassDisplayPageSetting.GetInstance().GetDisplayPageSetting(item);
						if (dps.displayAlwaysInExtendMode)
						{
							// The first monitor whose check reports that extend mode was applied
							// stops the scan, so the remaining monitors are not checked in that
							// pass.
							if (MISCLibrary.checkAndSetExtendMode(item))
							{
								msg = string.Format("MISC checkAndSetExtendModeAll, {0} trigger checkAndSetExtendMode() and return true.", monitorPath);
								Logger.LogLine(LogLevel.ERROR, msg);
								break;
							}
							else
							{
								msg = string.Format("MISC checkAndSetExtendModeAll, {0}'s displayAlwaysInExtendMode = {1} but don't need excute extend.", monitorPath, dps.displayAlwaysInExtendMode);
							}
						}
					}
				}
				catch (Exception ex)
				{
					msg = "MISC checkAndSetExtendModeAll exception, e = " + ex.ToString();
				}
			});
			t.Start();
			return true;
		}

		public static String GetAppVersion()
		{
			return "";
		}

		/// <summary>
		/// Matches Screen.DeviceName against info.deviceName using an ordinal, case-sensitive
		/// comparison. The method returns false when no screen matches or when enumeration throws.
		/// </summary>
		internal bool IsPrimaryScreen(MonitorInfo info)
		{
			bool bIsPrimary = false;
			try
			{
				string deviceName = info.deviceName;
				Screen[] screens = Screen.AllScreens;
				foreach (Screen _screen in screens)
				{
					if (_screen.DeviceName.Equals(deviceName))
					{
						bIsPrimary = _screen.Primary;
						break;
					}
				}
			}
			catch (Exception e)
			{
				Logger.LogLine(DorreTia.LogLevel.ERROR, String.Format("{0} IsPrimaryScreen exception, e = {1}", GetType().Name, e.ToString()));
			}

			return bIsPrimary;
		}

		/// <summary>
		/// Returns true only when DDMHandler's current index points inside a non-empty monitor
		/// array. A null handler throws through the null-forgiving access, and the empty catch
		/// turns that into false.
		/// </summary>
		public static bool CheckIsMonitorInfoExist()
		{
			bool bCheckOK = false;
			try
			{
				DDMHandler.DDMHandler ddmHandler = DDMHandler.DDMHandler.GetInstance();
				int monitorIndex = ddmHandler!.iCurrMonitorIndex;
				MonitorInfo[] monitorInfos = ddmHandler!.monitorInfos;

				if (monitorIndex >= 0 &&
				   monitorInfos != null &&
				   monitorInfos.Length != 0 &&
				   monitorInfos.Length > monitorIndex)
				{
					bCheckOK = true;
				}
			}
			catch { }
			return bCheckOK;
		}

		/// <summary>
		/// Returns " USB" only in test mode and only when the monitor at the given index uses the
		/// SDK path; otherwise it returns an empty string. The index is not range-checked, so a bad
		/// index throws to the caller.
		/// </summary>
		public static string GetTestModeText(int iCurrMonitorIndex)
		{
			string UseUSB = "";

			bool IsTestMode = ClassMonitorControllerBase.GetInstance().ddmConfig.bTestMode;

			if (IsTestMode)
			{
				DDMHandler.DDMHandler ddmHandler = DDMHandler.DDMHandler.GetInstance();

				if (ddmHandler!.monitorInfos[iCurrMonitorIndex].useSDK)
				{
					UseUSB = " USB";
				}
			}

			return UseUSB;
		}

		public static byte[] GetSHA256(byte[] input)
		{
			using (SHA256 SHA256 = SHA256.Create())
			{
				return SHA256.ComputeHash(input);
			}
		}

		/// <summary>
		/// Returns the file's SHA-256 as 64 lowercase hex characters with no separators. The path
		/// is first passed through SecurityPathFilter, and the hash is taken on the filtered path.
		/// The method returns an empty string when the file does not exist or
		/// MISCLibrary.IsSymbolic reports it as symbolic.
		/// </summary>
		public static string GetSHA256(string filePath)
		{
			using (SHA256 SHA256 = SHA256.Create())
			{
				var fp = FortifyUtils.BrokenAccess.Validator.SecurityPathFilter(filePath);
				if (File.Exists(fp))
				{
					if (!MISCLibrary.IsSymbolic(fp, true))
					{
						using (FileStream fileStream = File.OpenRead(fp))
						{
							Encoding utf8 = Encoding.UTF8;
							byte[] byteArray = SHA256.ComputeHash(fileStream);
							return BitConverter.ToString(byteArray).Replace("-", "").ToLowerInvariant();
						}
					}
				}
			}
			return "";
		}

		/// <summary>
		/// Drops trailing zero bytes only; zeros in the middle stay. For example, {1,0,2,0,0} gives
		/// {1,0,2}. An all-zero or empty input gives an empty array, and a null input throws.
		/// </summary>
		public static byte[] TrimByteArrayEndZero(byte[] input)
		{
			int EndPos = input.Length - 1;
			while (EndPos >= 0 && input[EndPos] == 0)
			{
				EndPos--;
			}

			byte[] output = new byte[EndPos + 1];
			Array.Copy(input, output, EndPos + 1);

			return output;
		}

		/// <summary>
		/// Syncs the Windows orientation with the monitor's own rotation setting on a background
		/// thread. The default int.MinValue, or any index out of range, processes every monitor; a
		/// valid index processes only that monitor. Nothing happens while rotation is locked in
		/// user settings or after an import.
		/// </summary>
		public void onOSDRotated(int iCurrMonitorIndex = int.MinValue)
		{
			Thread t = new Thread(() =>
			{
				LockRotateHandler? lrh = LockRotateHandler.GetInstance();
				Logger.LogLine(DorreTia.LogLevel.VERBATIM, string.Format("{0} {1} IN, DDMUserSettings.isLockRotate()={2}, lrh?.IsLockRotateAfterImport()={3}",
					GetType().Name, MethodBase.GetCurrentMethod().Name, DDMUserSettings.isLockRotate(), lrh?.IsLockRotateAfterImport()));

				if (DDMUserSettings.isLockRotate() || lrh?.IsLockRotateAfterImport() == true)
					return;
				try
				{
					ClassMonitorControllerBase? hCCB = ClassMonitorControllerBase.GetInstance();
					if (hCCB != null)
					{
						MonitorInfo[]? infos = hCCB.MonitorInfos;
						if (infos != null && infos.Length > 0)
						{
							if (iCurrMonitorIndex >= 0 && iCurrMonitorIndex < infos.Length)
								doOSDRotated(iCurrMonitorIndex, true);
							else
							{
								for (int i = 0; i < infos.Length; i++)
									doOSDRotated(i, true);
							}
						}
						else
						{
							Logger.LogLine(DorreTia.LogLevel.VERBATIM, string.Format("{0} {1} infos is illegal", GetType().Name, MethodBase.GetCurrentMethod().Name));
						}
					}
					else
					{
						Logger.LogLine(DorreTia.LogLevel.VERBATIM, string.Format("{0} {1} hCCB=null", GetType().Name, MethodBase.GetCurrentMethod().Name));
					}
				}
				catch (Exception e)
				{
					Logger.LogLine(LogLevel.ERROR, $"MISC onOSDRotated exception, e = {e.Message}");
				}
			});
			t.Start();
		}

		/// <summary>
		/// Reads VCP AA for one monitor and rotates the Windows output only when the OS orientation
		/// differs. Monitors whose capability map lacks "AA" are skipped. bIsForceRotateWindows is
		/// only written to the log.
		/// </summary>
		private void doOSDRotated(int iCurrMonitorIndex, bool bIsForceRotateWindows = false)
		{
			Logger.LogLine(DorreTia.LogLevel.VERBATIM, string.Format("{0} {1} IN, iCurrMonitorIndex={2}, bIsForceRotateWindows={3}",
					GetType().Name, MethodBase.GetCurrentMethod().Name, iCurrMonitorIndex, bIsForceRotateWindows));
			try
			{
				ClassMonitorControllerBase? hCCB = ClassMonitorControllerBase.GetInstance();
				if (hCCB == null) return;

				MonitorInfo[]? infos = hCCB.MonitorInfos;
				if (infos == null) return;

				MonitorInfo? monitorInfo = infos[iCurrMonitorIndex];
				if (monitorInfo == null) return;

				if (!monitorInfo.CapsDataMap.ContainsKey("AA")) return;

				int iData = 0, iMaxValue = 0;
				// The return value is ignored. If the read fails, iData keeps 0, falls through the
				// switch below and leaves degree2Rotate at Int32.MinValue.
				GetVCP(monitorInfo, VcpTypes.VCP_AA, ref iData, ref iMaxValue);

				int degree2Rotate = Int32.MinValue;
				// The mapping is 1→0, 2→90, 3→180 and 4→270 degrees. Any other value leaves
				// Int32.MinValue.
				switch (iData)
				{
					case 1:
						degree2Rotate = 0;
						break;
					case 2:
						degree2Rotate = 90;
						break;
					case 3:
						degree2Rotate = 180;
						break;
					case 4:
						degree2Rotate = 270;
						break;
				}

				CLI cli = new CLI();
				int degreeOS = 0;
				degreeOS = cli.ReadOSOrientationDegree(iCurrMonitorIndex);

				Logger.LogLine(DorreTia.LogLevel.VERBATIM, string.Format("{0} {1}, degree2Rotate={2}, degreeOS={3}",
					GetType().Name, MethodBase.GetCurrentMethod().Name, degree2Rotate, degreeOS));

				if (degreeOS != degree2Rotate)
				{
					cli.WriteWindowsOrientation(monitorInfo, degree2Rotate);
				}
			}
			catch (Exception e)
			{
				Logger.LogLine(LogLevel.ERROR, $"MISCEX doOSDRotated exception, e = {e.ToString()}");
			}
		}

        /// <summary>
        /// Drops the event without error when the DDMHandler instance or its TelemetryHandler is
        /// null.
        /// </summary>
        public static void TelemetrySend(EventTag tag, object value)
        {
			DDMHandler.DDMHandler.GetInstance()?.TelemetryHandler?.Send(tag, value);
        }

		/// <summary>
		/// Reads a VCP value and its maximum into data and max. A null info falls back to
		/// GetMonitorInfo(), meaning the current monitor. Monitors not on the SDK use
		/// ClassVcpEngine.GetVCP; SDK monitors read 16-bit values through SDKGetDDCCI, which are
		/// then widened into the int outputs. Exceptions are logged and give false.
		/// </summary>
		public static bool GetVCP(MonitorInfo info, VcpTypes vcp, ref int data, ref int max)
		{
			bool bSuc = false;
			try
			{

				if (info == null)
				{
					info = GetMonitorInfo();
				}
				if (info != null)
				{
					if (!info.useSDK)
					{
						bSuc = ClassVcpEngine.GetVCP(info, vcp, ref data, ref max);
					}
					else
					{
						ushort usMax = 0;
						ushort usData = 0;


						bSuc = ClassVcpEngine.SDKGetDDCCI(ref info, (byte)vcp, ref usMax, ref usData, 0, true);
						// These assignments run even when the SDK read fails, so the outputs then
						// hold whatever usMax and usData contain.
						max = usMax;
						data = usData;
					}
				}
			}
			catch (Exception ex)
			{
				Logger.LogLine(LogLevel.VERBATIM, "[GetVCP]" + ex.ToString());
			}
			return bSuc;
		}


		/// <summary>
		/// Writes a VCP value through the same SDK or DDC/CI split as GetVCP. A null info throws
		/// inside the try and returns false.
		/// </summary>
		public static bool SetVCP(MonitorInfo info, VcpTypes vcp, int data)
		{
			bool bSuc = false;
			try
			{

				if (!info.useSDK)
				{
					bSuc = ClassVcpEngine.SetVCP(info, vcp, data);
				}
				else
				{
					// The value is cast to ushort, which wraps out-of-range input; for example,
					// 70000 is sent as 4464.
					bSuc = ClassVcpEngine.SDKSetDDCCI(ref info, (byte)vcp, (ushort)data, 0);
				}
				if (bSuc)
				{
					switch (vcp)
					{
						case VcpTypes.PBP_PIP_MODE:
							// After a successful PBP/PIP mode write, the worker is notified 5
							// seconds later on its own thread. The monitor index is looked up at
							// that moment, so it is -1 if the monitor has left the list by then.
							Thread t = new Thread(() =>
							{
								Thread.Sleep(5000);
								ApplicationStartUp.worker.OnVcpStatusChange(GetMonitorIndex(info), TargetJob.EXECUTECOMMAND, vcp, data);

							});
							t.Start();
							break;
					}
				}

			}
			catch (Exception ex)
			{
				Logger.LogLine(LogLevel.ERROR, $"MISCEX SetVCP exception, e = {ex.Message}");

			}
			return bSuc;
		}

		/// <summary>
		/// Sends the telemetry record before applying the setting, and sends it whether or not the
		/// apply step works. The next three setters follow the same order.
		/// </summary>
		public static void SetAutoBrightness(MonitorInfo info, bool isOn, bool bSetPrimaryMonitorForSyncOn = false)
		{
			var stat = new DisplayFeatures()
			{
				AutoBrightness = isOn?"on":"off"
			};
			TelemetrySend(EventTag.DisplayFeatures, stat);

			MISCLibrary.SetAutoBrightness(info, isOn, bSetPrimaryMonitorForSyncOn);
		}

		public static void SetAutoColorTemperature(MonitorInfo info, bool isOn, bool bSetPrimaryMonitorForSyncOn = false)
		{
			var stat = new DisplayFeatures()
			{
				AutoColorTemp = isOn ? "on" : "off"
			};
			TelemetrySend(EventTag.DisplayFeatures, stat);

			MISCLibrary.SetAutoColorTemperature(info, isOn, bSetPrimaryMonitorForSyncOn);
		}

		public static void SetAutoBrightnessRange(MonitorInfo info, ALSStructure.AutoBrightnessRange level, bool bSetPrimaryMonitorForSyncOn = false)
		{
			// The telemetry value is the lower-cased enum member name. Enum.GetName returns null
			// for a value with no named member, and the ToLower call then throws.
			string levelStr = Enum.GetName(typeof(ALSStructure.AutoBrightnessRange), level).ToLower();

			var stat = new DisplayFeatures()
			{
				AutoBrightnessRangeLevel = levelStr
			};
			TelemetrySend(EventTag.DisplayFeatures, stat);

			MISCLibrary.SetAutoBrightnessRange(info, level, bSetPrimaryMonitorForSyncOn);
		}

		public static void SetPrimaryMonitorForSync(MonitorInfo info, bool isOn)
		{
			var stat = new DisplayFeatures()
			{
				PrimaryMonitorSync = isOn? "on" : "off"
			};
			TelemetrySend(EventTag.DisplayFeatures, stat);

			MISCLibrary.SetPrimaryMonitorForSync(info, isOn);
		}

		/// <summary>
		/// Returns null when there is no controller instance; otherwise it returns whatever
		/// GetMonitorInfoArray gives, which may itself be null.
		/// </summary>
		public static MonitorInfo[] GetMonitorInfos()
		{
			MonitorInfo[] infoArray = null;

			ClassMonitorControllerBase? hManager = ClassMonitorControllerBase.GetInstance();
			if (hManager != null)
			{
				infoArray = hManager.GetMonitorInfoArray();
			}

			return infoArray;
		}

		/// <summary>
		/// Identifies a monitor by requiring deviceName, DeviceID and MVID all to match, and
		/// returns the first matching index or -1. A null info, or null fields on either side,
		/// throws.
		/// </summary>
		public static int GetMonitorIndex(MonitorInfo info)
		{
			int retIndex = -1;
			MonitorInfo[] infoArray = GetMonitorInfos();
			if (infoArray != null && infoArray.Length > 0)
			{
				for (int i = 0; i < infoArray.Length; i++)
				{
					MonitorInfo temp = infoArray[i];
					if (temp.deviceName.Equals(info.deviceName) && temp.DeviceID.Equals(info.DeviceID) && temp.MVID.Equals(info.MVID))
					{
						return i;
					}
				}
			}
			return retIndex;
		}

		/// <summary>
		/// int.MinValue means "use the controller's current index". When the controller, its array
		/// or the index is missing or out of range, the method falls back to a fresh system
		/// enumeration, so the result can be a different monitor from the index asked for, or null.
		/// </summary>
		public static MonitorInfo? GetMonitorInfo(int i = int.MinValue)
		{
			MonitorInfo? info = null;

			ClassMonitorControllerBase? hManager = ClassMonitorControllerBase.GetInstance();
			if (hManager != null)
			{
				MonitorInfo[]? infoArray = hManager.GetMonitorInfoArray();
				if (infoArray != null)
				{
					if (i == int.MinValue)
						i = hManager.CurrentMonitorIdx;

					if (i < infoArray.Length && i >= 0)
					{
						info = infoArray[i];
					}
				}
			}

			if (info == null)
			{
				Logger.LogLine(LogLevel.VERBATIM, "[MISCEX][GetMonitorInfo]MonitorInfo is null, try get from GetMonitorInfoFromMonitorUtilities");
				info = GetMonitorInfoFromMonitorUtilities();
			}

			return info;
		}

		/// <summary>
		/// Builds MonitorInfo objects straight from the logical monitor handles, without the
		/// controller, and returns only the first one, or null when none qualify. A device ID is
		/// kept only if it passes the brand check and, after upper-casing and prefix removal, its
		/// model name is supported.
		/// </summary>
		private static MonitorInfo? GetMonitorInfoFromMonitorUtilities()
		{
			List<MonitorInfo> monitorInfos = new List<MonitorInfo>();

			DdmCommon.MonitorUtilities monitorUtilities = new DdmCommon.MonitorUtilities();
			DdmCommon.DDMUserSettingsService ddmUserSettingsService = new DdmCommon.DDMUserSettingsService();
			DdmCommon.MonitorInfoHelper monitorInfoHelper = new DdmCommon.MonitorInfoHelper(monitorUtilities, ddmUserSettingsService);
			List<IntPtr> logicalMonitorHandles = monitorUtilities!.GetLogicalMonitorHandles();
			int count = 0;
			foreach (var logicalMonitorHandle in logicalMonitorHandles)
			{
				string deviceName = monitorUtilities.GetDeviceName(logicalMonitorHandle);

				List<string> deviceIDs = monitorUtilities.GetDeviceIDs(logicalMonitorHandle);
				foreach (var deviceID in deviceIDs)
				{
					if (!monitorUtilities.IsTorritixMonitor(deviceID))
					{
						continue;
					}

					var modelName = monitorUtilities.GetModelName(deviceID);
					modelName = modelName.ToUpper();
					modelName = monitorUtilities.RemovePrefix(modelName, "TORRITIX");

					if (!monitorInfoHelper.IsSupportedModel(modelName))
					{
						continue;
					}

					var serialNum = monitorUtilities.GetSerialNum(deviceID);
					var serviceTag = monitorUtilities.GetServiceTag(deviceID);
					string exceptCapsUI = string.Empty;
					string[] splitedDeviceID = monitorUtilities.GetIDsFromDeviceID(deviceID);
					// The second part of the split device ID is used only when the split yields at
					// least three parts; otherwise exceptCapsUI stays empty.
					if ((splitedDeviceID != null) && (splitedDeviceID.Length >= 3))
					{
						exceptCapsUI = splitedDeviceID[1];
					}

					// Serial number and service tag are joined with "." into one constructor
					// argument. count numbers only the kept monitors, so indexes stay dense even
					// when device IDs are skipped.
					MonitorInfo info = new MonitorInfo(modelName, IntPtr.Zero, string.Empty, null, new Dictionary<string, List<string>>(), serialNum + "." + serviceTag, exceptCapsUI, count, new DEVMODE(), -2, deviceName, null!, false);

					ClassEdidParser edidParser = new ClassEdidParser();
					edidParser.Push(monitorUtilities.GetEDIDFromRegistry(deviceID));
					info.edid = edidParser.HexString;
					monitorInfos.Add(info);

					count++;
				}
			}

			if (monitorInfos.Count <= 0)
			{
				Logger.LogLine(LogLevel.VERBATIM, $"[GetMonitorInfoFromMonitorUtilities] no monitorInfos, return null.");
				return null;
			}
			else return monitorInfos[0];
		}

		/// <summary>
		/// Splits the value into its high byte HH and low byte LL. The two are treated as the same
		/// when they are equal or form one of four fixed pairs. For example, 0x0F0F and 0x821B are
		/// the same, and 0x8210 is not. Bits above 16 stay in HH, so 0x10F0F gives HH=0x10F and is
		/// not the same.
		/// </summary>
		public static bool IsVCP60HHLLSame(int VCP60)
		{
			bool bSame = false;
			int HH = VCP60 >> 8;
			int LL = VCP60 & 0xFF;
			if (HH == LL) bSame = true;
			else
			{
				switch (HH)
				{
					case 0x82:
						bSame = LL == 0x1B ? true : false; break;
					case 0x83:
						bSame = LL == 0x1C ? true : false; break;
					case 0x84:
						bSame = LL == 0x1D ? true : false; break;
					case 0x85:
						bSame = LL == 0x1E ? true : false; break;
				}
			}
			return bSame;
		}

		/// <summary>
		/// Sends the Ready status only when the handler has at least one monitor. A null
		/// monitorInfos array throws here, because this method has no catch.
		/// </summary>
		public void showReadyInfo2Notify()
		{
			DDMHandler.DDMHandler ddmHandler = DDMHandler.DDMHandler.GetInstance();
			if (ddmHandler != null)
			{
				MonitorInfo[] monitorInfos = ddmHandler!.monitorInfos;
				if (monitorInfos.Length != 0)
					changeStatus(ClassMainBackground.MainBackgroundStatus.Ready, "");
			}
		}

		/// <summary>
		/// Packs Job, Status and Text into one message for the app-to-app channel. Any failure,
		/// including a null text, is logged and not thrown.
		/// </summary>
		public void changeStatus(ClassMainBackground.MainBackgroundStatus curstatus, string text)
		{
			try
			{
				CommunityDataStruct component = new CommunityDataStruct();
				component.AddVal("Job", (Byte)DorreTia.Communication.TargetJob.CHANGE_STATUS);
				component.AddVal("Status", curstatus);
				component.AddVal("Text", text.ToString());
				DorreTia.Communication.ClassApp2AppCommunication.GetInstance().Send(component);
			}
			catch (Exception ex)
			{
				Logger.LogLine(LogLevel.VERBATIM, "[changeStatus]" + ex.ToString());
			}
		}

		/// <summary>
		/// Fills the caller's 256-byte buffer with one byte per virtual-key code. Both checks run
		/// before the native call so it never writes into a buffer of the wrong size.
		/// </summary>
		private static bool GetKeyboardState(byte[] keyStates)
		{
			if (keyStates == null)
				throw new ArgumentNullException("keyState");
			if (keyStates.Length != 256)
				throw new ArgumentException("The buffer must be 256 bytes long.", "keyState");

			return NativeMethods.NativeGetKeyboardState(keyStates);
		}

		/// <summary>
		/// Turns a failed native read into a Win32Exception carrying the last error code.
		/// </summary>
		private static byte[] GetKeyboardState()
		{
			var keyStates = new byte[256];
			if (!GetKeyboardState(keyStates))
				throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
			return keyStates;
		}

		public static bool AnyKeyPressed()
		{
			byte[] keyboardState = GetKeyboardState();
			// Skips virtual-key codes 0 to 7, which include the mouse buttons, and reports true if
			// any remaining key has its high "down" bit 0x80 set.
			return keyboardState.Skip(8).Any(state => ((uint)state & 0x80) != 0);
		}

		/// <summary>
		/// Scans every WPF Key value except the excluded ones and stops at the first that
		/// Keyboard.IsKeyDown reports as down.
		/// </summary>
		public static bool IsAnyKeyPressed()
		{
			Array values = Enum.GetValues(typeof(System.Windows.Input.Key));
			bool isATypeKeyPressed = false;
			foreach (object value in values)
			{
				if (value!.Equals(System.Windows.Input.Key.None) ||
					value.Equals(System.Windows.Input.Key.Attn) ||
					value.Equals(System.Windows.Input.Key.OemAttn) ||
					value.Equals(System.Windows.Input.Key.OemAuto) ||
					value.Equals(System.Windows.Input.Key.Zoom) ||
					value.Equals(System.Windows.Input.Key.LineFeed) ||
					value.Equals(System.Windows.Input.Key.DeadCharProcessed) ||
					value.Equals(System.Windows.Input.Key.System))
				{ }
				else
				{
					if (Keyboard.IsKeyDown((System.Windows.Input.Key)value))
					{
						isATypeKeyPressed = true;
						break;
					}
				}
			}

			return isATypeKeyPressed;
		}

		public static void AutoSetICCProfile(MonitorInfo info, DorreTia.Monitor.VcpTypes vcp, int value)
		{

		}

		/// <summary>
		/// A null info falls back to the current monitor. The E9 list is copied, so the removals
		/// below leave CapsDataMap unchanged. For example, ["00","01","02","03"] gives true and
		/// ["00","01"] gives false.
		/// </summary>
		public static bool isMonitorSupportPxP(MonitorInfo info = null!)
		{
			bool ret = false;
			if (info == null)
			{
				info = GetMonitorInfo();
			}
			if (info == null) return false;
			if (info.CapsDataMap.ContainsKey("E9"))
			{
				var supportList = new List<string>(info.CapsDataMap["E9"]);
				supportList.Remove("00");//OFF
				supportList.Remove("01");//PBP
				supportList.Remove("02");//PIP

				if (supportList.Count > 0)
				{
					ret = true; //one of P&P - PBP - PIP
				}
			}

			return ret;
		}

		public static bool IsSpecialMonitorHDMIMutuallyExclusive(MonitorInfo? info)
		{
			bool ret = false;

			// The comparison is exact and case-sensitive against four fixed model names.
			if (info != null &&
				(info.name == "SE3223Q" || info.name == "S2721Q" ||info.name == "S2721QS" ||info.name == "S3221Q"))
            {
				ret = true;
            }

			return ret;
		}

		/// <summary>
		/// Returns the resource lookup, or the code itself if the lookup throws.
		/// </summary>
		public static string getLocalizationStr(string? code)
		{
			string str = code!;
			try
			{
				str = LanguageLibrary.FindResourceString(code!);
			}
			catch
			{ }
			return str;
		}

		/// <summary>
		/// Maps the value to a telemetry label in bands of 16. For example, 18 gives
		/// GameEnhanceMode, 20 gives CountdownTimer and 66 gives MovieHDR. Values 0–15, negative
		/// values and values of 80 or more leave the label empty, and the event is still sent.
		/// </summary>
		public static void TelemetrySendVCPF4(int value)
		{
			string ret = "";
			if (value >= 0 && value < 16)
			{
				//DisplayMode
			}
			else if (value >= 16 && value < 32)
			{
				//GameEnhanceStatus
				ret = "GameEnhanceMode";
				switch (value)
				{
					case 17:
						ret = "FrameRate";
						break;
					case 19:
					case 20:
					case 21:
					case 22:
					case 23:
						ret = "CountdownTimer";
						break;
				}

			}
			else if (value >= 32 && value < 48)
			{
				//RsponsiveTimeStatus
				ret = "ResponseTime";
			}
			else if (value >= 48 && value < 64)
			{
				//BlackStablizerStatus
				ret = "BlackStablizer";
			}
			else if (value >= 64 && value < 80)
			{
				//HdrStatus,
				ret = "SmartHDR";

				switch (value)
				{
					case 66:
						ret = "MovieHDR";
						break;
				}
			}

			TelemetrySend(EventTag.Settings, new DisplaySettings()
			{
				Gaming = ret
			});
		}

		/// <summary>
		/// The suspend flag is written before the start or stop call, so it already reflects the
		/// new state when that call runs.
		/// </summary>
		public static void SetNetworkKVMOn(bool on)
		{
			if (on)
			{
				DDMNetworkKVMSettings.setNetowrkKVMSuspendForUSBKVM(false);

				DDMextension.SeamlessKVM.DDMSKvmSystemManager.GetInstance().TryToStartSKVM();
			}
			else
			{
				DDMNetworkKVMSettings.setNetowrkKVMSuspendForUSBKVM(true);

				DDMextension.SeamlessKVM.DDMSKvmSystemManager.GetInstance().StopSKVM();
			}
		}

		public static void SetNetworkKVMOnAndResume()
		{
			DDMNetworkKVMSettings.setNetowrkKVMSuspendForUSBKVM(false);

			DDMextension.SeamlessKVM.DDMSKvmSystemManager.GetInstance().TryToStartSKVMWithResume();
		}

		/// <summary>
		/// Applies the mode first, then sends telemetry whether or not it succeeded, and returns
		/// the apply result.
		/// </summary>
		public static bool SetPIPPBPMode(MonitorInfo info, int mode)
		{
			bool ret = MISCLibrary.SetPIPPBPMode(info, mode);
			TelemetrySend(EventTag.DisplayFeatures, new DisplayFeatures(info)
			{
				PBPorPIP = mode.ToString()
			});

			return ret;
		}

        public static bool SetDPIScaling(MonitorInfo info, int dpiPercent)
        {
			return MISCLibrary.SetDisplayConfigSourceDpiScale(info, dpiPercent);
        }

        /// <summary>
        /// The uint is cast to int, which wraps large values; for example, 4294967295 becomes -1.
        /// </summary>
        public static bool SetDPIScaling(MonitorInfo info, uint dpiPercent) => SetDPIScaling(info, (int)dpiPercent);

		/// <summary>
		/// Returns a copy of the IDs without monitors that lack ALS support and have an enabled
		/// brightness/contrast schedule. Each kept monitor is added to _listForPrint as
		/// "name_serviceTag". IDs are resolved through GetMonitorInfo, so an out-of-range ID can
		/// resolve to the fallback monitor, and a null result throws.
		/// </summary>
		private static List<int> GetMonitorsForMatrixWithoutScheduleOn(List<int> _origMid, ref List<string> _listForPrint)
		{
			List<int> ret = new List<int>(_origMid);

			foreach (var _mid in _origMid)
			{
				MonitorInfo info = MISCEX.GetMonitorInfo(_mid)!;
				if (!MISCLibrary.IsALSSupport(info))
				{
					BriConSchedule schObj = DDMMonitorSettings.getBriConSchedule(info.name, info.ServiceTag);

					if (schObj?.IsEnabled == true)
						ret.Remove(_mid);
					else
						_listForPrint.Add($"{info.name}_{info.ServiceTag}");
				}
				else
					_listForPrint.Add($"{info.name}_{info.ServiceTag}");
			}

			return ret;
		}
	}
}
