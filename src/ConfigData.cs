/// <summary>
/// Holds one set of settings as private fields behind plain get/set pairs with no validation, so
/// each getter returns exactly what the last setter stored, or the type default. Only label starts
/// non-default, filled from a resource-string lookup when an instance is created.
/// </summary>
internal sealed class ConfigData
{
	private long ticks;

	private double ratio;

	private string title;

	private string path;

	private double scale;

	private string label = ResourceStrings.LookupString(-139091301);

	private long size;

	private int level;

	private bool enabled;

	public ConfigData()
	{
	}

	public long GetTicks()
	{
		return ticks;
	}

	public void SetTicks(long value)
	{
		ticks = value;
	}

	public double GetRatio()
	{
		return ratio;
	}

	public void SetRatio(double value)
	{
		ratio = value;
	}

	public string GetTitle()
	{
		return title;
	}

	public void SetTitle(string value)
	{
		title = value;
	}

	public string GetPath()
	{
		return path;
	}

	public void SetPath(string value)
	{
		path = value;
	}

	public double GetScale()
	{
		return scale;
	}

	public void SetScale(double value)
	{
		scale = value;
	}

	public long GetSize()
	{
		return size;
	}

	public void SetSize(long value)
	{
		size = value;
	}

	public int GetLevel()
	{
		return level;
	}

	public void SetLevel(int value)
	{
		level = value;
	}

	public bool GetEnabled()
	{
		return enabled;
	}

	public void SetEnabled(bool value)
	{
		enabled = value;
	}

	public string GetLabel()
	{
		return label;
	}

	public void SetLabel(string value)
	{
		// Equal values, including two nulls, leave the field untouched.
		if (label != value)
		{
			label = value;
		}
	}
}
