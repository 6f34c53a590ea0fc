/*
 * Drives power nap for attached monitors. While the screen saver runs in an unlocked session, it
 * dims or sleeps each eligible monitor through VCP writes, and on a wake signal it restores them.
 * Triggers come from a one-second polling timer (onOSDChange), session switch events, Security
 * event-log watchers, and the mouse and keyboard hooks of the form passed to SetForm. Every
 * trigger ends up in ReduceOrSuspendOrPowerOnMonitor, which does the monitor work on a background
 * task and ignores requests made while a task is still running. The timer and the running flag are
 * static and shared by all instances, while the last applied state and the session reason belong
 * to each instance.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using DDMExtension.Utility;
using DorreTia;
using DorreTia.Monitor;
using DorreTia.UISetting;
using DorreTia.Utility;
using FortifyUtils.BrokenAccess;
using Microsoft.Win32;

namespace DDMExtension.Utility;

public class PowerNap
{
	private const float BRIGHTNESS_REDUCE_PERCENTAGE = 0.3f;

	public const bool METHOD_ENABLE_OSDCHANGE = true;

	/// <summary>
	/// Last state sent to the monitors, where true means dimmed or asleep. onOSDChange compares
	/// against it so the monitors are driven only when the computed state changes.
	/// </summary>
	private bool currentIsReduceOrSuspend { get; set; } = false;

	/// <summary>
	/// Static and set under taskRunningLock on entry, so at most one monitor task runs across all
	/// instances. The task itself clears it when it ends.
	/// </summary>
	private static bool bIsTaskRunning { get; set; }

	private static readonly object taskRunningLock = new object();

	private ApplicationStartUp mainForm { get; set; }

	/// <summary>
	/// Static, so RegisterTimer and UnregisterTimer on any instance control the same timer.
	/// </summary>
	private static System.Timers.Timer timer { get; set; }

	/// <summary>
	/// Latest session switch reason. It starts as unlocked so power nap can engage before any
	/// session event arrives, and only SessionLock blocks dimming.
	/// </summary>
	private SessionSwitchReason m_ssr { get; set; } = SessionSwitchReason.SessionUnlock;


	private System.Diagnostics.Eventing.Reader.EventLogWatcher watcherScreenSaverOn = null;

	private System.Diagnostics.Eventing.Reader.EventLogWatcher watcherScreenSaverOff = null;

	private System.Diagnostics.Eventing.Reader.EventLogWatcher watcherLockOn = null;

	internal void Init()
	{
	}

	/// <summary>
	/// Each one-second tick re-evaluates the screen saver and lock state.
	/// </summary>
	private void TimerEventProcessor(object sender, ElapsedEventArgs e)
	{
		onOSDChange();
	}

	public void SetForm(ApplicationStartUp form)
	{
		mainForm = form;
	}

	/// <summary>
	/// Reuses an existing timer by stopping and restarting it. The Elapsed handler is attached only
	/// when a new timer is created, so repeated registration adds no duplicate handlers.
	/// </summary>
	public void RegisterTimer()
	{
		timer?.Stop();
		if (timer == null)
		{
			timer = new System.Timers.Timer();
			timer.Interval = 1000.0;
			timer.Enabled = true;
			timer.Elapsed += TimerEventProcessor;
		}
		timer?.Start();
	}

	/// <summary>
	/// Dropping the reference makes the next RegisterTimer build a new timer, while the handler
	/// stays on the stopped old one.
	/// </summary>
	public void UnregisterTimer()
	{
		timer?.Stop();
		timer = null;
	}

	/// <summary>
	/// Reports locked when the input desktop (or, failing that, the desktop named Default) opens
	/// but cannot be switched to. If neither desktop opens, it reports unlocked. An obtained handle
	/// is closed on both outcomes.
	/// </summary>
	internal bool IsWorkstationLocked()
	{
		IntPtr hDesktop = DorreTia.Utility.NativeMethods.OpenInputDesktop(0u, bInherit: false, 256u);
		if (hDesktop == IntPtr.Zero)
		{
			hDesktop = DorreTia.Utility.NativeMethods.OpenDesktop("Default", 0u, bInherit: false, 256u);
		}
		if (hDesktop != IntPtr.Zero)
		{
			if (DorreTia.Utility.NativeMethods.SwitchDesktop(hDesktop))
			{
				DorreTia.Utility.NativeMethods.CloseDesktop(hDesktop);
			}
			else
			{
				DorreTia.Utility.NativeMethods.CloseDesktop(hDesktop);
				return true;
			}
		}
		return false;
	}

	internal void onOSDChange()
	{
		bool isScreenSaverRunning = MISCLibrary.IsScreensaverRunning();
		bool isLocked = m_ssr == SessionSwitchReason.SessionLock;
		if (timer != null)
		{
			timer?.Start();
		}
		bool isReduceOrSuspend = false;
		// Dimming is wanted only while the screen saver runs and the session is unlocked. For
		// example, screen saver on with m_ssr at SessionUnlock gives true, while the same with
		// SessionLock gives false.
		if (isScreenSaverRunning && !isLocked)
		{
			isReduceOrSuspend = true;
		}
		// Acting only on a change keeps the one-second polls from resending VCP commands while the
		// state holds.
		if (currentIsReduceOrSuspend != isReduceOrSuspend)
		{
			currentIsReduceOrSuspend = isReduceOrSuspend;
			ReduceOrSuspendOrPowerOnMonitor(isReduceOrSuspend);
		}
	}

	/// <summary>
	/// Both lock and unlock request a wake. Storing the reason first lets onOSDChange and
	/// OnScreenSaverEventOn see a lock and refuse to dim.
	/// </summary>
	internal void SessionSwitch(object sender, SessionSwitchEventArgs e)
	{
		m_ssr = e.Reason;
		switch (m_ssr)
		{
		case SessionSwitchReason.SessionLock:
			ReduceOrSuspendOrPowerOnMonitor(isReduceOrSuspend: false);
			break;
		case SessionSwitchReason.SessionUnlock:
			ReduceOrSuspendOrPowerOnMonitor(isReduceOrSuspend: false);
			break;
		}
	}

	/// <summary>
	/// While dimming it hooks keyboard and mouse input so any activity wakes the monitors, and it
	/// unhooks them when waking. It then walks every monitor and sends the writes for that
	/// monitor's configured power nap mode. The work runs on a thread-pool task because each
	/// monitor costs several half-second sleeps.
	/// </summary>
	private void ReduceOrSuspendOrPowerOnMonitor(bool isReduceOrSuspend)
	{
		Logger.LogLine(LogLevel.DEBUG, $"{GetType().Name} {MethodBase.GetCurrentMethod().Name} isReduceOrSuspend={isReduceOrSuspend}, bIsTaskRunning={bIsTaskRunning}");
		// A request that arrives while a task runs is ignored, not queued. For example, a
		// mouse-move wake during a dimming pass has no effect, so only triggers after the flag
		// clears are acted on.
		lock (taskRunningLock)
		{
			if (bIsTaskRunning)
			{
				return;
			}
			bIsTaskRunning = true;
		}
		Task.Run(delegate
		{
			bIsTaskRunning = true;
			currentIsReduceOrSuspend = isReduceOrSuspend;
			try
			{
				int vcpValue = 0;
				int vcpMaxValue = 0;
				MonitorInfo[] monitorInfos = MISCEX.GetMonitorInfos();
				if (monitorInfos == null)
				{
					Logger.LogLine(LogLevel.DEBUG, $"{GetType().Name} {MethodBase.GetCurrentMethod().Name} infos=null");
					bIsTaskRunning = false;
					return;
				}
				if (monitorInfos.Length == 0)
				{
					Logger.LogLine(LogLevel.DEBUG, $"{GetType().Name} {MethodBase.GetCurrentMethod().Name} infos.Length=0");
					bIsTaskRunning = false;
					return;
				}
				if (isReduceOrSuspend)
				{
					// Subscribing to the keyboard needs both hooks to exist, while the mouse
					// callbacks need only the mouse engine.
					if (mainForm?.mMouseEngine != null && mainForm?.mKeyboardHook != null)
					{
						mainForm.mKeyboardHook.KeyDownEvent += MyKeyDown;
					}
					mainForm?.mMouseEngine?.RegisterCallback(MouseEngine.CallbackType.WM_MOUSEMOVE, MouseMovedEx);
					mainForm?.mMouseEngine?.RegisterCallback(MouseEngine.CallbackType.WM_LBUTTONDOWN, MouseLDownEx);
				}
				else
				{
					if (mainForm?.mMouseEngine != null && mainForm?.mKeyboardHook != null)
					{
						mainForm.mKeyboardHook.KeyDownEvent -= MyKeyDown;
					}
					mainForm?.mMouseEngine?.UnregisterCallback(MouseEngine.CallbackType.WM_MOUSEMOVE, MouseMovedEx);
					mainForm?.mMouseEngine?.UnregisterCallback(MouseEngine.CallbackType.WM_LBUTTONDOWN, MouseLDownEx);
				}
				bool isScreenSaverRunning = MISCLibrary.IsScreensaverRunning();
				for (int i = 0; i < monitorInfos.Length; i++)
				{
					MonitorInfo hi = monitorInfos[i];
					DorreTia.UISetting.HotkeySetting hotkeySetting = ClassHotkeySetting.GetInstance().GetHotkeySetting(hi);
					Logger.LogLine(LogLevel.DEBUG, $"{GetType().Name} {MethodBase.GetCurrentMethod().Name} hs.powerNapEnable={hotkeySetting.IsPowerNapEnable()}, hs.powerNapMode={hotkeySetting.GetPowerNapMode()}, isReduceOrSuspend={isReduceOrSuspend}");
					if (isReduceOrSuspend)
					{
						// When dimming, a monitor is handled only if its display application VCP
						// value passes MISCEX.IsVCP60HHLLSame; otherwise it is skipped.
						MISCEX.GetVCP(hi, VcpTypes.DISPLAY_APPLICATION, ref vcpValue, ref vcpMaxValue);
						bool isPointInMainWindow = MISCEX.IsVCP60HHLLSame(vcpValue);
						Logger.LogLine(LogLevel.DEBUG, $"{GetType().Name} {MethodBase.GetCurrentMethod().Name} bIsPointInMainWindow={isPointInMainWindow}");
						if (!isPointInMainWindow)
						{
							continue;
						}
						int pxpMode = int.MinValue;
						// Monitors without PxP support keep int.MinValue and go on. For supported
						// ones, only the low byte of the VCP value is the mode: 0x0102 gives 2 and
						// the monitor is skipped, and only 0 lets power nap proceed.
						if (MISCEX.isMonitorSupportPxP(hi))
						{
							MISCEX.GetVCP(hi, VcpTypes.DISPLAY_PxPMode, ref vcpValue, ref vcpMaxValue);
							pxpMode = (vcpValue & 0xFF);
							Logger.LogLine(LogLevel.DEBUG, $"{GetType().Name} {MethodBase.GetCurrentMethod().Name} PxPMode={pxpMode}");
							if (pxpMode != 0)
							{
								continue;
							}
						}
						if (!isPointInMainWindow || pxpMode > 0)
						{
							Logger.LogLine(LogLevel.DEBUG, $"{GetType().Name} {MethodBase.GetCurrentMethod().Name} bIsPointInMainWindow={isPointInMainWindow}, PxPMode={pxpMode}, Only Input=Main & PBP off will trigger PowerNap.");
							continue;
						}
					}
					// Monitors whose hotkey setting has power nap disabled are skipped for both
					// dimming and waking.
					if (!hotkeySetting.IsPowerNapEnable())
					{
						continue;
					}
					if (isReduceOrSuspend)
					{
						MISCEX.GetVCP(hi, VcpTypes.DISPLAY_BRIGHTNESS, ref vcpValue, ref vcpMaxValue);
						switch (hotkeySetting.GetPowerNapMode())
						{
						case OthersStructure.PowerNapMode.BACKLIGHTOFF:
						{
							// Sends the on/off write, and the mode write, three times with
							// half-second gaps, which takes about three seconds per monitor. The
							// mode write is left out for one monitor name, compared after
							// upper-casing.
							for (int j = 0; j < 3; j++)
							{
								MISCEX.SetVCP(hi, VcpTypes.DISPLAY_POWERNAP_ON_OFF, 1);
								Thread.Sleep(500);
								if (!hi.name.ToUpper().Equals("P2422H"))
								{
									MISCEX.SetVCP(hi, VcpTypes.DISPLAY_POWERNAP_MODE, 0);
								}
								Logger.LogLine(LogLevel.DEBUG, $"{GetType().Name} {MethodBase.GetCurrentMethod().Name} reduce on, Set VCPE0=1, VCPE1=0, info.name={hi.name}");
								Thread.Sleep(500);
							}
							break;
						}
						case OthersStructure.PowerNapMode.DISPLAYSLEEP:
						{
							// Three mode writes half a second apart take about 1.5 seconds per
							// monitor.
							for (int k = 0; k < 3; k++)
							{
								MISCEX.SetVCP(hi, VcpTypes.DISPLAY_POWERNAP_MODE, 1);
								Logger.LogLine(LogLevel.DEBUG, $"{GetType().Name} {MethodBase.GetCurrentMethod().Name} sleep on, Set VCPE1=1, info.name={hi.name}");
								Thread.Sleep(500);
							}
							break;
						}
						}
					}
					else
					{
						Logger.LogLine(LogLevel.DEBUG, $"{GetType().Name} {MethodBase.GetCurrentMethod().Name} {hotkeySetting.GetPowerNapMode()}, Set VCPD6=1, VCPE0=0, VCPE1=0, info.name={hi.name}");
						// Each flag stays true until its SetVCP returns true, so a write is
						// repeated in the three rounds only while it keeps failing. For example,
						// if power mode succeeds in round one but the nap mode write fails twice,
						// round three sends only the nap mode write.
						bool retryPowerMode = true;
						bool retryPowerNapOnOff = true;
						bool retryPowerNapMode = true;
						for (int l = 0; l < 3; l++)
						{
							if (retryPowerMode)
							{
								Thread.Sleep(500);
								retryPowerMode = !MISCEX.SetVCP(hi, VcpTypes.DISPLAY_POWER_MODE, 1);
								Logger.LogLine(LogLevel.DEBUG, $"{GetType().Name} {MethodBase.GetCurrentMethod().Name}, Set VCPD6=1, return={retryPowerMode}");
							}
							if (retryPowerNapOnOff)
							{
								Thread.Sleep(500);
								retryPowerNapOnOff = !MISCEX.SetVCP(hi, VcpTypes.DISPLAY_POWERNAP_ON_OFF, 0);
								Logger.LogLine(LogLevel.DEBUG, $"{GetType().Name} {MethodBase.GetCurrentMethod().Name}, Set VCPE0=0, return={retryPowerNapOnOff}");
							}
							if (retryPowerNapMode)
							{
								Thread.Sleep(500);
								retryPowerNapMode = !MISCEX.SetVCP(hi, VcpTypes.DISPLAY_POWERNAP_MODE, 0);
								Logger.LogLine(LogLevel.DEBUG, $"{GetType().Name} {MethodBase.GetCurrentMethod().Name}, Set VCPE1=0, return={retryPowerNapMode}");
							}
						}
					}
				}
			}
			catch (Exception)
			{
			}
			// Reached after a swallowed exception as well, so the running flag is cleared even
			// then. The early returns above clear the flag themselves.
			currentIsReduceOrSuspend = isReduceOrSuspend;
			bIsTaskRunning = false;
		});
	}

	/// <summary>
	/// Mouse and keyboard handlers are registered only while dimmed. Each event requests a wake,
	/// and events during a running task are ignored by the running flag.
	/// </summary>
	private void MouseLDownEx(MouseEngine.MSLLHOOKSTRUCT mouseStruct)
	{
		Logger.LogLine(LogLevel.DEBUG, $"{GetType().Name} {MethodBase.GetCurrentMethod().Name} ************************************ MouseLDownEx ************************************");
		ReduceOrSuspendOrPowerOnMonitor(isReduceOrSuspend: false);
	}

	private void MouseMovedEx(MouseEngine.MSLLHOOKSTRUCT mouseStruct)
	{
		Logger.LogLine(LogLevel.DEBUG, $"{GetType().Name} {MethodBase.GetCurrentMethod().Name} ************************************ MouseMovedEx ************************************");
		ReduceOrSuspendOrPowerOnMonitor(isReduceOrSuspend: false);
	}

	private void MyKeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
	{
		Logger.LogLine(LogLevel.DEBUG, $"{GetType().Name} {MethodBase.GetCurrentMethod().Name} ************************************ MyKeyDown ************************************");
		ReduceOrSuspendOrPowerOnMonitor(isReduceOrSuspend: false);
	}

	private void MouseMoved(object sender, System.Windows.Forms.MouseEventArgs e)
	{
		Logger.LogLine(LogLevel.DEBUG, $"{GetType().Name} {MethodBase.GetCurrentMethod().Name} ************************************ MouseMoved ************************************");
		ReduceOrSuspendOrPowerOnMonitor(isReduceOrSuspend: false);
	}

	/// <summary>
	/// Opens the screen saver page of the Display control panel. It starts a hidden cmd.exe from
	/// the system directory, writes the control command and then exit to its standard input, and
	/// waits for cmd to end.
	/// </summary>
	internal void OpenScreenSaverSettings()
	{
		using Process process = new Process();
		try
		{
			System.Windows.Forms.Screen[] allScreens = System.Windows.Forms.Screen.AllScreens;
			string fileName = Validator.PathFilter(System.IO.Path.Combine(Environment.SystemDirectory, "cmd.exe"));
			process.StartInfo.UseShellExecute = false;
			process.StartInfo.CreateNoWindow = true;
			process.StartInfo.RedirectStandardInput = true;
			process.StartInfo.RedirectStandardOutput = true;
			process.StartInfo.RedirectStandardError = true;
			process.StartInfo.FileName = fileName;
			if (MISCLibrary.RunProcess(process, true, false) == MISCLibrary.RunProcessReturnCode.RUNSUCCESS)
			{
				process.StandardInput.WriteLine("control desk.cpl,,@screensaver");
				process.StandardInput.WriteLine("exit");
				process.StandardInput.AutoFlush = true;
				process.WaitForExit();
			}
			process.Close();
		}
		catch (System.ComponentModel.Win32Exception ex)
		{
			// Win32 error 2 is file not found and 5 is access denied. Other codes are not logged.
			switch (ex.NativeErrorCode)
			{
			case 2:
				Logger.LogLine(LogLevel.DEBUG, ex.Message + ". 檢查檔案路徑.");
				break;
			case 5:
				Logger.LogLine(LogLevel.DEBUG, ex.Message + ". 你沒有許可權操作檔案.");
				break;
			}
		}
	}

	/// <summary>
	/// Watches the Security event log for three event IDs: two go to the screen saver on and off
	/// handlers and one to OnLockOn.
	/// </summary>
	internal void StartEventLogWatch()
	{
		try
		{
			// Stopping first disposes any earlier watchers, so calling this twice leaves no
			// duplicate subscriptions.
			StopEventLogWatch();
			System.Diagnostics.Eventing.Reader.EventLogQuery eventQuery = new System.Diagnostics.Eventing.Reader.EventLogQuery("Security", System.Diagnostics.Eventing.Reader.PathType.LogName, "*[System/EventID=4802]");
			watcherScreenSaverOn = new System.Diagnostics.Eventing.Reader.EventLogWatcher(eventQuery);
			watcherScreenSaverOn.EventRecordWritten += OnScreenSaverEventOn;
			watcherScreenSaverOn.Enabled = true;
			eventQuery = new System.Diagnostics.Eventing.Reader.EventLogQuery("Security", System.Diagnostics.Eventing.Reader.PathType.LogName, "*[System/EventID=4803]");
			watcherScreenSaverOff = new System.Diagnostics.Eventing.Reader.EventLogWatcher(eventQuery);
			watcherScreenSaverOff.EventRecordWritten += OnScreenSaverEventOff;
			watcherScreenSaverOff.Enabled = true;
			eventQuery = new System.Diagnostics.Eventing.Reader.EventLogQuery("Security", System.Diagnostics.Eventing.Reader.PathType.LogName, "*[System/EventID=4800]");
			watcherLockOn = new System.Diagnostics.Eventing.Reader.EventLogWatcher(eventQuery);
			watcherLockOn.EventRecordWritten += OnLockOn;
			watcherLockOn.Enabled = true;
		}
		catch (Exception e)
		{
			Logger.LogLine(LogLevel.DEBUG, $"{GetType().Name} {MethodBase.GetCurrentMethod().Name} exception, e = {e.Message}");
			// If any watcher fails to start, the ones already created are torn down.
			StopEventLogWatch();
		}
	}

	/// <summary>
	/// Each watcher is unsubscribed, disabled, disposed and set to null, so a later
	/// StartEventLogWatch begins with none.
	/// </summary>
	internal void StopEventLogWatch()
	{
		try
		{
			if (watcherScreenSaverOn != null)
			{
				watcherScreenSaverOn.EventRecordWritten -= OnScreenSaverEventOn;
				watcherScreenSaverOn.Enabled = false;
				watcherScreenSaverOn.Dispose();
				watcherScreenSaverOn = null;
			}
			if (watcherScreenSaverOff != null)
			{
				watcherScreenSaverOff.EventRecordWritten -= OnScreenSaverEventOff;
				watcherScreenSaverOff.Enabled = false;
				watcherScreenSaverOff.Dispose();
				watcherScreenSaverOff = null;
			}
			if (watcherLockOn != null)
			{
				watcherLockOn.EventRecordWritten -= OnLockOn;
				watcherLockOn.Enabled = false;
				watcherLockOn.Dispose();
				watcherLockOn = null;
			}
		}
		catch (Exception e)
		{
			Logger.LogLine(LogLevel.DEBUG, $"{GetType().Name} {MethodBase.GetCurrentMethod().Name} exception, e = {e.Message}");
		}
	}

	private void OnScreenSaverEventOn(object sender, System.Diagnostics.Eventing.Reader.EventRecordWrittenEventArgs e)
	{
		// Runs on the watcher's thread. The half-second wait before reading m_ssr gives a lock
		// arriving at the same moment time to update it and block dimming.
		Thread.Sleep(500);
		bool isLocked = m_ssr == SessionSwitchReason.SessionLock;
		Logger.LogLine(LogLevel.DEBUG, $"{GetType().Name} {MethodBase.GetCurrentMethod().Name}, isLock={isLocked}");
		if (!isLocked)
		{
			ReduceOrSuspendOrPowerOnMonitor(isReduceOrSuspend: true);
		}
	}

	private void OnScreenSaverEventOff(object sender, System.Diagnostics.Eventing.Reader.EventRecordWrittenEventArgs e)
	{
		Logger.LogLine(LogLevel.DEBUG, $"{GetType().Name} {MethodBase.GetCurrentMethod().Name}");
		ReduceOrSuspendOrPowerOnMonitor(isReduceOrSuspend: false);
	}

	/// <summary>
	/// Only logs the event and changes no state.
	/// </summary>
	private void OnLockOn(object sender, System.Diagnostics.Eventing.Reader.EventRecordWrittenEventArgs e)
	{
		Logger.LogLine(LogLevel.DEBUG, $"{GetType().Name} {MethodBase.GetCurrentMethod().Name}");
	}
}
