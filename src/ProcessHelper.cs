using System.Diagnostics;

internal static class ProcessHelper
{
	/// <summary>
	/// Waits for the process to exit for at most the given milliseconds, or without end when none
	/// is given; true when it has exited.
	/// </summary>
	internal static bool WaitForExit(Process process, int? milliseconds)
	{
		if (milliseconds.HasValue)
		{
			return process.WaitForExit(milliseconds.Value);
		}
		process.WaitForExit();
		return true;
	}
}
