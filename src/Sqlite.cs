/*
 * A small in-memory table: a list of column names plus rows stored as dictionaries keyed by column
 * name. SqliteException carries a message.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DataRow : Dictionary<string, object>
{
    /// <summary>
    /// Hides the base indexer: reading a missing column returns null instead of throwing, and
    /// writing adds the column if it is new.
    /// </summary>
    public new object this[string column]
    {
        get
        {
            if (this.ContainsKey(column))
                return base[column];

            return null;
        }
        set
        {
            if (this.ContainsKey(column))
                base[column] = value;
            else
                base.Add(column, value);
        }
    }
}

public class DataTable
{
    public List<string> Columns { get; set; }
    public List<DataRow> Rows { get; set; }

    public DataTable()
    {
        Columns = new List<string>();
        Rows = new List<DataRow>();
    }
    /// <summary>
    /// Bad indexes throw from the underlying List.
    /// </summary>
    public DataRow this[int row]
    {
        get { return Rows[row]; }
    }

    /// <summary>
    /// Values map to Columns by position, so values[i] is stored under Columns[i]. A count mismatch
    /// throws before any row is added.
    /// </summary>
    public void AddRow(object[] values)
    {
        if (values.Length != Columns.Count)
            throw new IndexOutOfRangeException("The number of values in the row must match the number of column");

        DataRow row = new DataRow();

        for (int i = 0; i < values.Length; i++)
            row[Columns[i]] = values[i];

        Rows.Add(row);
    }
}

public class SqliteException : Exception
{
    public SqliteException(string message) : base(message) { }
}
