using System;
using System.Runtime.InteropServices;

internal sealed partial class NativeMethods
{
	/// <summary>
	/// The fsModifiers flags of RegisterHotKey.
	/// </summary>
	[Flags]
	public enum HotKeyModifiers
	{
		None = 0,
		Alt = 1,
		Control = 2,
		Shift = 4,
		Windows = 8
	}

	[DllImport("wininet.dll", EntryPoint = "InternetGetConnectedState", SetLastError = true)]
	public static extern bool InternetGetConnectedState(ref int flags, int reserved);
}
