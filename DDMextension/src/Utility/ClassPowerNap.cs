/*
 * Holds one lazily created PowerNap for the whole process, running Init on first access, and
 * passes timer registration calls to it.
 */
using DorreTia;
using Microsoft.Win32;

namespace DDMExtension.Utility;

public class ClassPowerNap
{
	private static PowerNap INSTANCE;

	public ClassPowerNap()
	{
	}

	public static PowerNap GetInstance()
	{
		if (INSTANCE == null)
		{
			INSTANCE = new PowerNap();
			INSTANCE.Init();
		}
		return INSTANCE;
	}

	public static void RegisterTimer()
	{
		GetInstance()?.RegisterTimer();
	}

	public static void UnregisterTimer()
	{
		GetInstance()?.UnregisterTimer();
	}
}
