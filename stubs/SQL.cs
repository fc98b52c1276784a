// Stand-in for the unavailable Sage.S100C.SQL library (connections, transactions and their SQL exception), which the
// project also names Sage.RENBEREN.SQL. The company database server is replaced by SQLite (Mono.Data.Sqlite): a
// connection opens the company's database file, and the old SQL dialect the project writes is translated here.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;
using Sage.S100C.Database;
using Sage.VELNENIX.DataAccess;
using Sage.VELNENIX.DateUtilities;

namespace Sage.S100C.SQL
{
  public class Connection : IDisposable
  {
    internal SqliteConnection Sqlite;
    internal Transaction Current;

    internal Connection(Sage.S100C.Database.Database database)
    {
      Database = database;
      Sqlite = new SqliteConnection("Data Source=" + database.File + ";Version=3;");
      Sqlite.Open();
      Execute("PRAGMA busy_timeout = 10000; PRAGMA foreign_keys = ON");
      if (File.Exists(Path.ChangeExtension(database.File, ".snapshot")))
      {
        Execute("attach database @p0 as dbo_SnapShot", Path.ChangeExtension(database.File, ".snapshot"));
      }
    }

    internal Sage.S100C.Database.Database Database { get; }

    public Transaction BeginTransaction()
    {
      Current = new Transaction(this, Sqlite.BeginTransaction());
      return Current;
    }

    public Transaction BeginNoopTransaction(string name, bool b)
    {
      return new Transaction(this, null);
    }

    // A table's snapshot copy is kept in dbo_SnapShot, the file <company>.snapshot attached when the company has one.
    public bool HasSnapshotTable(string table)
    {
      string fieldList;
      return Query("select 1 from pragma_database_list where name = 'dbo_SnapShot'", out fieldList).Count() > 0 && Query("select 1 from dbo_SnapShot.sqlite_master where name = @p0", out fieldList, table).Count() > 0;
    }

    // A column name is free for a custom-field table when the table has no column of that name yet.
    public bool IsValidUDFColumnName(string schema, string parentTable, string table, string column)
    {
      return !Database.Columns(this, table).ContainsKey(column);
    }

    // Adds a column to a custom-field table (schema dbo is the company database itself) and registers it in udfdef and
    // usrfld, whose rows the caller then fills in.
    public void AddUDFColumn(string schema, string parentTable, string table, string column, UDFDataType type, int i1, int? i2 = null, int? i3 = null, int? i4 = null, decimal? d1 = null, decimal? d2 = null)
    {
      Execute("alter table " + (schema == "dbo" ? "" : schema + ".") + table + " add column " + column + (type == UDFDataType.Float ? " numeric" : type == UDFDataType.DateTime ? " date" : " text"));
      Database.ForgetColumns();
      if (schema == "dbo")
      {
        Execute("insert into udfdef (tblnam, fldnme) values (@p0, @p1); insert into usrfld (tblnam, fldnme) values (@p0, @p1)", table, column);
      }
    }

    // Runs a query in the project's dialect; each row comes back as its values joined by tabs, and fieldList names
    // the columns as table.field, comma-separated.
    internal RowData Query(string sql, out string fieldList, params object[] values)
    {
      List<string> rows = new List<string>();
      try
      {
        using (SqliteCommand command = Command(sql, values))
        using (SqliteDataReader reader = command.ExecuteReader())
        {
          string[] names = new string[reader.FieldCount];
          DataTable schema = reader.GetSchemaTable();
          for (int i = 0; i < reader.FieldCount; i++)
          {
            string table = Convert.ToString(schema.Rows[i]["BaseTableName"]);
            names[i] = reader.GetName(i).Contains(".") ? reader.GetName(i) : (table.Length > 0 ? table : TableOf(command.CommandText)) + "." + reader.GetName(i);
          }
          fieldList = string.Join(",", names);
          while (reader.Read())
          {
            StringBuilder row = new StringBuilder();
            for (int i = 0; i < reader.FieldCount; i++)
            {
              row.Append(i > 0 ? "\t" : "").Append(Text(reader.GetValue(i), reader.GetDataTypeName(i)));
            }
            rows.Add(row.ToString());
          }
        }
      }
      catch (SqliteException ex)
      {
        throw new Exceptions.SQLException(ex.Message + " [" + sql + "]", ex);
      }
      return new RowData(rows);
    }

    internal int Execute(string sql, params object[] values)
    {
      try
      {
        using (SqliteCommand command = Command(sql, values))
        {
          return command.ExecuteNonQuery();
        }
      }
      catch (SqliteException ex)
      {
        throw new Exceptions.SQLException(ex.Message + " [" + sql + "]", ex);
      }
    }

    // Writes a value for a column as the database keeps it: dates in ISO form, strings without trailing spaces.
    internal object Value(string table, string column, string value)
    {
      if (value == null)
      {
        return DBNull.Value;
      }
      string type;
      Database.Columns(this, table).TryGetValue(column, out type);
      if (type == "DATE")
      {
        return value.Trim().Length == 0 ? (object)DBNull.Value : MBDate.Parse(value).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
      }
      if (type == "NUMERIC" || type == "INTEGER")
      {
        decimal number;
        return decimal.TryParse(value.Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out number) ? (object)number : value.Trim().Length == 0 ? (object)0 : value;
      }
      return value.TrimEnd(' ');
    }

    private SqliteCommand Command(string sql, object[] values)
    {
      // "select *" reads the fields the field library knows, in their order, not the hidden _idnum and _idref.
      Match all = Regex.Match(sql, @"^\s*select\s+\*\s+from\s+(\w+)", RegexOptions.IgnoreCase);
      string[] fields = all.Success ? MiddleMan.fieldProps.Values.Where(f => string.Equals(f.TblNme, all.Groups[1].Value, StringComparison.OrdinalIgnoreCase)).Select(f => f.FldNme).ToArray() : new string[0];
      if (fields.Length > 0)
      {
        sql = "select " + string.Join(",", fields) + sql.Substring(sql.IndexOf('*') + 1);
      }
      SqliteCommand command = new SqliteCommand(Translate(sql), Sqlite);
      if (Current != null && Current.Sqlite != null && !Current.Done)
      {
        command.Transaction = Current.Sqlite;
      }
      for (int i = 0; i < values.Length; i++)
      {
        command.Parameters.Add(new SqliteParameter("@p" + i, values[i]));
      }
      return command;
    }

    private static string Text(object value, string type)
    {
      if (value == null || value is DBNull)
      {
        return "";
      }
      if (value is DateTime)
      {
        return MBDate.FormatDate(((DateTime)value).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
      }
      if (value is double || value is float || value is decimal)
      {
        return Convert.ToDecimal(value).ToString(CultureInfo.InvariantCulture);
      }
      if (value is byte[])
      {
        return Encoding.UTF8.GetString((byte[])value);
      }
      return Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    private static string TableOf(string sql)
    {
      Match match = Regex.Match(sql, @"\bfrom\s+(\w+)", RegexOptions.IgnoreCase);
      return match.Success ? match.Groups[1].Value.ToLower() : "";
    }

    // The project's SQL dialect: UCase$(), #date# literals, "top N", string keys compared with trailing spaces, and
    // joins written as "from a,b,a inner join b on ...".
    internal static string Translate(string sql)
    {
      StringBuilder result = new StringBuilder();
      string[] parts = sql.Split('\'');
      for (int i = 0; i < parts.Length; i++)
      {
        if (i % 2 == 1)
        {
          result.Append('\'').Append(parts[i].TrimEnd(' ')).Append('\'');
          continue;
        }
        string part = Regex.Replace(parts[i], @"\bucase\$?\s*\(", "upper(", RegexOptions.IgnoreCase);
        part = Regex.Replace(part, @"#([^#]+)#", m => "'" + MBDate.Parse(m.Groups[1].Value).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "'");
        part = Regex.Replace(part, @"\bfrom\s+(\w+)\s*,\s*(\w+)\s*,\s*\1\s+inner\s+join\s+\2\b", "from $1 inner join $2", RegexOptions.IgnoreCase);
        result.Append(part);
      }
      string translated = result.ToString();
      Match top = Regex.Match(translated, @"^\s*select\s+top\s+(\d+)\s+", RegexOptions.IgnoreCase);
      if (top.Success)
      {
        translated = "select " + translated.Substring(top.Length) + " limit " + top.Groups[1].Value;
      }
      return translated;
    }

    public void Dispose()
    {
      if (Sqlite != null)
      {
        Sqlite.Dispose();
        Sqlite = null;
      }
    }
  }

  public class Transaction : IDisposable
  {
    internal SqliteTransaction Sqlite;
    internal bool Done;
    private readonly List<string> directories = new List<string>();

    internal Transaction(Connection connection, SqliteTransaction transaction)
    {
      Connection = connection;
      Sqlite = transaction;
    }

    internal Connection Connection { get; }

    public void Commit()
    {
      if (Sqlite != null && !Done)
      {
        Sqlite.Commit();
      }
      Done = true;
      foreach (string directory in directories)
      {
        if (Directory.Exists(directory))
        {
          Directory.Delete(directory, true);
        }
      }
    }

    public void Rollback()
    {
      if (Sqlite != null && !Done)
      {
        Sqlite.Rollback();
      }
      Done = true;
    }

    public void DestroyDirectoryOnCommit(string dir)
    {
      directories.Add(dir);
    }

    public void Dispose()
    {
      if (!Done)
      {
        Rollback();
      }
    }
  }
}

namespace Sage.S100C.SQL.Exceptions
{
  public class SQLException : Exception
  {
    public SQLException(string message, Exception inner) : base(message, inner)
    {
    }
  }
}
