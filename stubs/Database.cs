// Stand-in for the unavailable Sage.S100C.Database library (company databases, their server, UDF column types and
// reservations), which the project also names Sage.RENBEREN.Database. The server is a folder: each company is one
// SQLite database file <company>.db in it, archived companies are in its subfolder Archive.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Sage.S100C.SQL;
using Sage.VELNENIX.DataAccess;

namespace Sage.S100C.Database
{
  public class DatabaseServer
  {
    public DatabaseServer(string folder)
    {
      Folder = folder;
    }

    public string Folder { get; }

    public Database GetDatabase(string name)
    {
      return new Database(name, Path.Combine(Folder, name + ".db"));
    }

    internal List<string> Companies(bool archive)
    {
      string folder = archive ? Path.Combine(Folder, "Archive") : Folder;
      if (!Directory.Exists(folder))
      {
        return new List<string>();
      }
      return Directory.GetFiles(folder, "*.db").Select(Path.GetFileNameWithoutExtension).OrderBy(n => n).ToList();
    }
  }

  public class Database
  {
    private Dictionary<string, Dictionary<string, string>> columns = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

    internal Database(string name, string file)
    {
      Name = name;
      File = file;
    }

    public string Name { get; }

    internal string File { get; }

    public Connection CreateConnection()
    {
      if (!System.IO.File.Exists(File))
      {
        throw new FileNotFoundException("No company database", File);
      }
      return new Connection(this);
    }

    public RowData ReadData(string sql, bool b)
    {
      using (Connection connection = CreateConnection())
      {
        string fieldList;
        return connection.Query(sql, out fieldList);
      }
    }

    // SQL Server's schema-protection trigger and its procedure that refreshes the column-properties cache have no
    // counterpart here: switching the trigger, like the refresh, only clears this database's column cache.
    public void ExecuteNonQuery(string sql)
    {
      if (Regex.IsMatch(sql, @"^\s*(enable|disable)\s+trigger\s.*\son\s+database\s*$", RegexOptions.IgnoreCase) || Regex.IsMatch(sql, @"^\s*exec\s.*Refresh_LoadStaticColumnPropertiesCache", RegexOptions.IgnoreCase))
      {
        ForgetColumns();
        return;
      }
      using (Connection connection = CreateConnection())
      {
        connection.Execute(sql);
      }
    }

    // The columns of a table with their declared types (upper case), case-insensitive by name.
    internal Dictionary<string, string> Columns(Connection connection, string table)
    {
      Dictionary<string, string> result;
      if (!columns.TryGetValue(table, out result))
      {
        result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        string fieldList;
        foreach (string row in connection.Query("PRAGMA table_info(" + table + ")", out fieldList).GetFieldData())
        {
          string[] values = row.Split('\t');
          result[values[1]] = values[2].ToUpper();
        }
        columns[table] = result;
      }
      return result;
    }

    internal void ForgetColumns()
    {
      columns.Clear();
    }
  }

  public static class Database_Extensions
  {
    // The rows of other tables that use a record (found by its _idnum): those whose field relates (fldprp.relfld) to a
    // field of the record's table and holds the record's value of that field.
    public static int GetDependentRowCount(this Database db, string table, Guid id)
    {
      using (Connection connection = db.CreateConnection())
      {
        string fieldList;
        int count = 0;
        foreach (string relation in connection.Query("select tblnme, fldnme, relfld from fldprp where lower(relfld) like @p0 and lower(tblnme) <> @p1", out fieldList, table.ToLower() + ".%", table.ToLower()).GetFieldData())
        {
          string[] v = relation.Split('\t');
          count += (int)MiddleMan.Number(connection.Query("select count(*) from " + v[0] + " where " + v[1] + " = (select " + v[2].Substring(v[2].IndexOf('.') + 1) + " from " + table + " where _idnum = @p0)", out fieldList, id.ToString()).GetFieldData()[0]);
        }
        return count;
      }
    }
  }

  // Key values that other users have reserved while they enter a record are rows of the company table reserv.
  public class ReservationHost<T>
  {
    public static bool ReservationExists(Database db, T value, string where)
    {
      using (Connection connection = db.CreateConnection())
      {
        string fieldList;
        return connection.Query("select 1 from reserv where rsvkey = @p0 and trim(rsvval) = @p1", out fieldList, where, Convert.ToString(value).Trim()).Count() > 0;
      }
    }
  }

  public enum UDFDataType
  {
    Char,
    Float,
    DateTime,
    Calculated
  }
}

namespace Sage.RENBEREN.Database
{
  // the same library under its other name
  public class ReservationHost<T>
  {
    public static bool ReservationExists(Sage.S100C.Database.Database db, T value, string where)
    {
      return Sage.S100C.Database.ReservationHost<T>.ReservationExists(db, value, where);
    }
  }
}
