/*
 * Reads and writes single values in an INI text file at one fixed path. Nothing is cached: each
 * call reloads the whole file as UTF-8, and Write rewrites every line after changing or adding
 * one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

/// <summary>
/// The INI settings file behind MainForm.configStore: [section] lines and key=value lines. A value
/// that is not there reads as an empty string.
/// </summary>
internal sealed class IniFile
{
	private readonly string path;

	public IniFile(string path)
	{
		this.path = path;
	}

	public bool Exists()
	{
		return File.Exists(path);
	}

	public string Read(string section, string key)
	{
		if (!File.Exists(path))
		{
			return string.Empty;
		}
		string current = null;
		foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
		{
			string text = line.Trim();
			// A trimmed line such as "[video]" makes current "video" for the key lines that follow
			// it.
			if (text.StartsWith("[") && text.EndsWith("]"))
			{
				current = text.Substring(1, text.Length - 2);
			}
			else if (current == section && text.Contains("="))
			{
				// Splits at the first '=', so "k = a=b" reads as key "k" and value "a=b".
				int index = text.IndexOf('=');
				if (text.Substring(0, index).Trim() == key)
				{
					return text.Substring(index + 1).Trim();
				}
			}
		}
		return string.Empty;
	}

	public void Write(string section, string key, string value)
	{
		List<string> lines = new List<string>(File.Exists(path) ? File.ReadAllLines(path, Encoding.UTF8) : new string[0]);
		int sectionLine = lines.FindIndex(line => line.Trim() == "[" + section + "]");
		if (sectionLine < 0)
		{
			lines.Add("[" + section + "]");
			lines.Add(key + "=" + value);
		}
		else
		{
			// The section ends at the next line starting with '[' or at the file's end; the key is
			// sought, and a new one inserted, only within that range.
			int end = lines.FindIndex(sectionLine + 1, line => line.Trim().StartsWith("["));
			if (end < 0)
			{
				end = lines.Count;
			}
			int keyLine = lines.FindIndex(sectionLine + 1, end - sectionLine - 1, line => line.Contains("=") && line.Substring(0, line.IndexOf('=')).Trim() == key);
			if (keyLine < 0)
			{
				lines.Insert(end, key + "=" + value);
			}
			else
			{
				lines[keyLine] = key + "=" + value;
			}
		}
		File.WriteAllLines(path, lines, Encoding.UTF8);
	}
}
