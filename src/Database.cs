using System;
using System.Data.SQLite;

/// <summary>
/// The SQLite file behind MainForm.database. Its one table keeps the records the list saves and
/// the name lookups read back; it is made when the file is first opened.
/// </summary>
internal sealed class Database
{
	private readonly string connectionString;

	public Database(string path)
	{
		connectionString = "Data Source=" + path;
		ExecuteNonQuery("CREATE TABLE IF NOT EXISTS records (name TEXT, path TEXT, size TEXT, time TEXT, data TEXT)", new SQLiteParameter[0]);
	}

	public object ExecuteScalarQuery(string sql, SQLiteParameter[] parameters)
	{
		using (SQLiteConnection connection = Open())
		using (SQLiteCommand command = new SQLiteCommand(sql, connection))
		{
			command.Parameters.AddRange(parameters);
			return command.ExecuteScalar();
		}
	}

	public int ExecuteNonQuery(string sql, SQLiteParameter[] parameters)
	{
		using (SQLiteConnection connection = Open())
		using (SQLiteCommand command = new SQLiteCommand(sql, connection))
		{
			command.Parameters.AddRange(parameters);
			return command.ExecuteNonQuery();
		}
	}

	/// <summary>
	/// The first row the query returns, read by the record's column names; null when there is none.
	/// </summary>
	public ItemData QueryRecords(string sql)
	{
		using (SQLiteConnection connection = Open())
		using (SQLiteCommand command = new SQLiteCommand(sql, connection))
		using (SQLiteDataReader reader = command.ExecuteReader())
		{
			if (!reader.Read())
			{
				return null;
			}
			ItemData record = new ItemData();
			record.SetName(Convert.ToString(reader["name"]));
			record.SetPath(Convert.ToString(reader["path"]));
			record.SetSize(Convert.ToString(reader["size"]));
			return record;
		}
	}

	private SQLiteConnection Open()
	{
		SQLiteConnection connection = new SQLiteConnection(connectionString);
		connection.Open();
		return connection;
	}
}
