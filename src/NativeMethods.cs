/*
 * Declares three Windows API imports: registering and unregistering a system-wide hot key for a
 * window, and WinINet's connection check.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

internal sealed class NativeMethods
{
	[DllImport("user32.dll", EntryPoint = "RegisterHotKey", SetLastError = true)]
	public static extern bool RegisterHotKey(IntPtr hWnd, int id, NativeMethods.HotKeyModifiers fsModifiers, Keys vk);

	[DllImport("user32.dll", EntryPoint = "UnregisterHotKey", SetLastError = true)]
	public static extern bool UnregisterHotKey(IntPtr hWnd, int id);

	/// <summary>
	/// The fsModifiers flags of RegisterHotKey.
	/// </summary>
	[Flags]
	public enum HotKeyModifiers
	{
		/// <summary>
		/// Flags combine with |, so Control | Shift gives 6 as fsModifiers.
		/// </summary>
		None = 0,
		Alt = 1,
		Control = 2,
		Shift = 4,
		Windows = 8
	}

	/// <summary>
	/// MainForm.InternetGetConnectedState forwards to this; the call fills flags.
	/// </summary>
	[DllImport("wininet.dll", EntryPoint = "InternetGetConnectedState", SetLastError = true)]
	public static extern bool InternetGetConnectedState(ref int flags, int reserved);
}
