/*
 * Saves one record through a parameterised insert, counts it by title, reads it back with a
 * literal query, and expects null from QueryRecords when no row matches.
 */
using System;
using System.Data.SQLite;
using System.IO;
using Xunit;

public class RecordStoreTests
{
	[Fact]
	public void SavedRecordIsCountedAndReadBackByTitle()
	{
		Database database = new Database(Path.Combine(FormHarness.TempDirectory(), "records.db"));
		// ExecuteNonQuery returns the number of rows changed, so one insert gives 1.
		int saved = database.ExecuteNonQuery("INSERT INTO records (name, path, size, time, data) VALUES (@name, @path, '', @time, @data)", new[]
		{
			new SQLiteParameter("@name", "clip"),
			new SQLiteParameter("@path", "clip_named"),
			new SQLiteParameter("@time", "2026-12-13 10:00:00"),
			new SQLiteParameter("@data", "it's a title")
		});

		Assert.Equal(1, saved);
		Assert.Equal(1, Convert.ToInt32(database.ExecuteScalarQuery("SELECT COUNT(*) FROM records WHERE data = @data", new[] { new SQLiteParameter("@data", "it's a title") })));
		// The doubled apostrophe in the SQL literal matches the single apostrophe bound as a
		// parameter above.
		ItemData record = database.QueryRecords("SELECT * FROM records WHERE data = 'it''s a title'");
		Assert.Equal("clip", record.GetName());
		Assert.Equal("clip_named", record.GetPath());
		Assert.Null(database.QueryRecords("SELECT * FROM records WHERE data = 'none'"));
	}
}
