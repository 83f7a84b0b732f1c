using System;
using Microsoft.Data.Sqlite;

/// <summary>
/// Reads an SQLite file into DataTable/DataRow (src/Sqlite.cs). Errors, a missing file too, throw
/// SqliteException with SQLite's message.
/// </summary>
public class SqliteDatabase
{
    string connectionString;

    public SqliteDatabase(string dbPath)
    {
        connectionString = new SqliteConnectionStringBuilder { DataSource = dbPath, Mode = SqliteOpenMode.ReadOnly, Pooling = false }.ToString();
    }

    // Rows keep the column order; values are as SQLite gives them (long, double, string, byte[]; NULL as null).
    public DataTable ExecuteQuery(string query)
    {
        try
        {
            using (SqliteConnection connection = new SqliteConnection(connectionString))
            {
                connection.Open();
                using (SqliteCommand command = new SqliteCommand(query, connection))
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    DataTable table = new DataTable();
                    for (int i = 0; i < reader.FieldCount; i++)
                        table.Columns.Add(reader.GetName(i));
                    while (reader.Read())
                    {
                        object[] values = new object[reader.FieldCount];
                        reader.GetValues(values);
                        table.AddRow(Array.ConvertAll(values, v => v is DBNull ? null : v));
                    }
                    return table;
                }
            }
        }
        catch (Microsoft.Data.Sqlite.SqliteException e)
        {
            throw new SqliteException(e.Message);
        }
    }
}
