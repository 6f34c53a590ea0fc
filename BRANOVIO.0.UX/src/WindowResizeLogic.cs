/*
 * Sizes the main window for its target monitor. The injected utility reports that monitor's work
 * area and DPI scale. checkUIScaleRate shrinks the UISetting design size to fit, and
 * CalculateNewSize multiplies the design size by the DPI scale and that rate.
 */
using System;
using System.Windows;
using BRANOVIO._0_UX.UI;
using DorreTia.Utility; // 假設 IWindowWrapper 定義於此 DLL
using DDMextension.Utility;

public class WindowResizeLogic
{
	private readonly IMonitorLocationUtils _monitorLocationUtils;

	public WindowResizeLogic(IMonitorLocationUtils monitorLocationUtils)
	{
		_monitorLocationUtils = monitorLocationUtils;
	}

	/// <summary>
	/// 依顯示器工作區大小與 UISetting 設定的期望解析度，計算出調整比例。
	/// </summary>
	public float checkUIScaleRate(Point Monitor_WH, float scaleDPI)
	{
		float res_checkrate = 1.0f;
		int initUIWW = UISetting.MainUIWidth;
		int initUIHH = UISetting.MainUIHeight;
		float _scaleDPI = scaleDPI;
		// At exactly 1.0 DPI a work area that holds the design size returns 1 directly.
		if (scaleDPI == 1.0f && Monitor_WH.X >= initUIWW && Monitor_WH.Y >= initUIHH)
		{
			return 1f;
		}
		else
		{
			// Example with a 1920x1080 design size: a 1600x900 work area at DPI 1.0 gives 0.833 on
			// both axes. A 2560x1440 area at DPI 1.25 divides to 2048x1152, fits, and keeps 1. A
			// zero width or height also keeps 1.
			if ((Monitor_WH.X != 0 && Monitor_WH.Y != 0) && (Monitor_WH.X / _scaleDPI < initUIWW || Monitor_WH.Y / _scaleDPI < initUIHH))
			{
				// 計算需要縮放的比例，以符合螢幕顯示空間
				float scaleX = (float)Monitor_WH.X / _scaleDPI / initUIWW;
				float scaleY = (float)Monitor_WH.Y / _scaleDPI / initUIHH;
				// 選取較小的比例以保持整體 UI 適應螢幕大小
				res_checkrate = Math.Min(scaleX, scaleY);
			}
			return res_checkrate;
		}
	}

	/// <summary>
	/// 計算視窗在目標螢幕上的新尺寸。
	/// </summary>
	public (double width, double height) CalculateNewSize(IWindowWrapper window, float curDPI, ref float scaleDPI, ref int targetIdx)
	{
		// Reset before the utility fills scaleDPI, targetIdx and p; the value returned in p is not
		// used here.
		scaleDPI = 1.0f;

		Point p = new(0, 0);
		Point Monitor_WH = _monitorLocationUtils.NewMonitorWorkingAreaDPI(window, ref targetIdx, ref scaleDPI, ref p);

		float CheckUIScaleRate = checkUIScaleRate(Monitor_WH, scaleDPI);

		// Example: DPI 1.25 and rate 1 turn a width of 1920 into 2400.
		float ww = UISetting.MainUIWidth * scaleDPI * CheckUIScaleRate;
		float hh = UISetting.MainUIHeight * scaleDPI * CheckUIScaleRate;

		global::DorreTia.Logger.LogLine(global::DorreTia.LogLevel.TRACE, "ww:" + ww.ToString() + "  , hh:" + hh.ToString());
		return (ww, hh);
	}
}
