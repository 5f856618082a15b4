using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Works out this machine's code at start, which the session file must carry. The legacy code is
/// the one older session files were made with.
/// </summary>
internal sealed class StartupLoader
{
	public string MachineCode { get; private set; } = string.Empty;

	public void Run()
	{
		ComputeMachineCode();
	}

	public void ComputeMachineCode()
	{
		string addresses = string.Join(",", NetworkInterface.GetAllNetworkInterfaces()
			.Where(adapter => adapter.NetworkInterfaceType != NetworkInterfaceType.Loopback)
			.Select(adapter => adapter.GetPhysicalAddress().ToString())
			.OrderBy(address => address));
		MachineCode = Hash(Environment.MachineName + "|" + Environment.ProcessorCount + "|" + addresses);
	}

	public void ComputeLegacyMachineCode()
	{
		MachineCode = Hash(Environment.MachineName + "|" + Environment.UserName);
	}

	private static string Hash(string text)
	{
		using (MD5 md5 = MD5.Create())
		{
			return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", string.Empty);
		}
	}
}
