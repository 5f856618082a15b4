/// <summary>
/// Holds metadata text for one list row as plain string fields, each with a get and set method,
/// while ItemData below holds a file's name, path and size the same way. No accessor checks or
/// converts its value, so every field starts as null until set and reads back exactly what was last
/// stored.
/// </summary>
internal sealed class ColumnValues
{
	/// <summary>
	/// Each of the thirteen fields below is read and written only through its own Get and Set pair,
	/// and nothing keeps the fields in step with one another.
	/// </summary>
	private string title;

	private string artist;

	private string album;

	private string year;

	private string genre;

	private string comment;

	private string track;

	private string disc;

	private string composer;

	private string url;

	private string language;

	private string publisher;

	private string copyright;

	public string GetTitle()
	{
		return this.title;
	}

	public void SetTitle(string value)
	{
		this.title = value;
	}

	public string GetArtist()
	{
		return this.artist;
	}

	public void SetArtist(string value)
	{
		this.artist = value;
	}

	public string GetAlbum()
	{
		return this.album;
	}

	public void SetAlbum(string value)
	{
		this.album = value;
	}

	public string GetYear()
	{
		return this.year;
	}

	public void SetYear(string value)
	{
		this.year = value;
	}

	public string GetGenre()
	{
		return this.genre;
	}

	public void SetGenre(string value)
	{
		this.genre = value;
	}

	public string GetComment()
	{
		return this.comment;
	}

	public void SetComment(string value)
	{
		this.comment = value;
	}

	public string GetTrack()
	{
		return this.track;
	}

	public void SetTrack(string value)
	{
		this.track = value;
	}

	public string GetDisc()
	{
		return this.disc;
	}

	public void SetDisc(string value)
	{
		this.disc = value;
	}

	public string GetComposer()
	{
		return this.composer;
	}

	public void SetComposer(string value)
	{
		this.composer = value;
	}

	public string GetUrl()
	{
		return this.url;
	}

	public void SetUrl(string value)
	{
		this.url = value;
	}

	public string GetLanguage()
	{
		return this.language;
	}

	public void SetLanguage(string value)
	{
		this.language = value;
	}

	public string GetPublisher()
	{
		return this.publisher;
	}

	public void SetPublisher(string value)
	{
		this.publisher = value;
	}

	public string GetCopyright()
	{
		return this.copyright;
	}

	public void SetCopyright(string value)
	{
		this.copyright = value;
	}
}

/// <summary>
/// Holds the name, path and size of one item, storing each value exactly as given, null included.
/// </summary>
public sealed class ItemData
{
	private string name;

	private string path;

	/// <summary>
	/// Size is kept as text, so the caller of SetSize decides its formatting and any unit.
	/// </summary>
	private string size;

	public string GetName()
	{
		return this.name;
	}

	public void SetName(string value)
	{
		this.name = value;
	}

	public string GetPath()
	{
		return this.path;
	}

	public void SetPath(string value)
	{
		this.path = value;
	}

	public string GetSize()
	{
		return this.size;
	}

	public void SetSize(string value)
	{
		this.size = value;
	}
}
