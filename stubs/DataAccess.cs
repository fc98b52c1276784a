// Stand-in for the unavailable Sage.VELNENIX.DataAccess library (the company database connection, the generic record
// access class MiddleMan, row data and the security classes), working on the SQLite company database of stubs/SQL.cs.
// Field properties come from the company tables fldprp and udfdef (custom fields); menu and field security from mnusec
// and fldsec; users from usrlst.
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Sage.S100C.Database;
using Sage.S100C.SQL;
using CompanyDatabase = Sage.S100C.Database.Database;

namespace Sage.VELNENIX.DataAccess
{
  public class DatabaseConnection
  {
    public static DatabaseConnection singleton { get; private set; } = new DatabaseConnection();

    // The data source: a folder holding one database file per company.
    public static DatabaseServer Server { get; set; }

    // Makes the company's database the current one for the user signed in to it.
    public static void Open(string company, string user)
    {
      singleton = new DatabaseConnection { Database = Server.GetDatabase(company), UserName = user };
      using (Connection connection = singleton.Database.CreateConnection())
      {
        PayrollSecurity.PopulateRestrictedEmployeeList(connection);
      }
    }

    public CompanyDatabase Database { get; private set; }

    public string UserName { get; private set; }

    // The company is open for exclusive access while the file <company>.exclusive lies beside its database; setting
    // the flag takes or gives up that access.
    public bool ExclusiveAccess
    {
      get { return File.Exists(Path.ChangeExtension(Database.File, ".exclusive")); }
      set
      {
        if (value)
        {
          File.WriteAllText(Path.ChangeExtension(Database.File, ".exclusive"), UserName);
        }
        else
        {
          File.Delete(Path.ChangeExtension(Database.File, ".exclusive"));
        }
      }
    }

    public void Dispose()
    {
    }
  }

  public class RecordDataInfo
  {
    public RecordDataInfo()
    {
    }

    public RecordDataInfo(string fieldName, string dataValue)
    {
      FieldName = fieldName;
      DataValue = dataValue;
    }

    public string FieldName { get; set; }

    public string DataValue { get; set; }
  }

  public class RowData
  {
    private readonly List<string> rows;

    internal RowData(List<string> rows)
    {
      this.rows = rows;
    }

    public int Count()
    {
      return rows.Count;
    }

    public List<string> GetFieldData()
    {
      return rows;
    }
  }

  public static class MiddleMan
  {
    public class FldPrp
    {
      public string TblNme;
      public string TblDsc;
      public string FldNme;
      public string FldTyp;
      public string RelFld;
      public string XmlTag;
      public string CanXml;
      public int FldNum;
      public int FldLen;
      public int FldDec;
      public int ScnRel;
      public int FldReq;
      public int UsrEdt;
      public int RptMn1;
      public int RptMn2;
      public int RptMn3;
      public decimal LowVal;
      public decimal HghVal;
    }

    public static Dictionary<string, FldPrp> fieldProps = new Dictionary<string, FldPrp>();

    public static Dictionary<string, object> columnProps = new Dictionary<string, object>();

    public static void ClearFieldLibraryCache(bool b)
    {
      fieldProps.Clear();
      columnProps.Clear();
    }

    public static void LoadStaticColumnProperties(Connection connection)
    {
      columnProps.Clear();
      connection.Database.ForgetColumns();
      foreach (string table in ReadData(connection, "select name from sqlite_master where type = 'table'").GetFieldData())
      {
        foreach (KeyValuePair<string, string> column in connection.Database.Columns(connection, table))
        {
          columnProps[(table + "." + column.Key).ToLower()] = column.Value;
        }
      }
    }

    public static void LoadStaticColumnProperties(CompanyDatabase database)
    {
      using (Connection connection = database.CreateConnection())
      {
        LoadStaticColumnProperties(connection);
      }
    }

    // One row of fldprp per field, and of udfdef per custom field, in table and field-number order.
    public static void LoadStaticFieldProperties(CompanyDatabase database)
    {
      fieldProps.Clear();
      using (Connection connection = database.CreateConnection())
      {
        foreach (string row in ReadData(connection, "select tblnme, tbldsc, fldnme, fldtyp, relfld, xmltag, canxml, fldnum, fldlen, flddec, scnrel, fldreq, usredt, rptmn1, rptmn2, rptmn3, lowval, hghval from fldprp union all select tblnam, tbldsc, fldnme, fldtyp, relfld, xmltag, xmltag, fldnum, fldlen, flddec, 0, 0, 0, rptmn1, rptmn2, rptmn3, lowval, hghval from udfdef order by tblnme, fldnum").GetFieldData())
        {
          string[] v = row.Split('\t');
          int[] n = v.Skip(7).Take(9).Select(x => (int)Number(x)).ToArray();
          fieldProps[(v[0] + "." + v[2]).ToLower()] = new FldPrp { TblNme = v[0], TblDsc = v[1], FldNme = v[2], FldTyp = v[3], RelFld = v[4], XmlTag = v[5], CanXml = v[6], FldNum = n[0], FldLen = n[1], FldDec = n[2], ScnRel = n[3], FldReq = n[4], UsrEdt = n[5], RptMn1 = n[6], RptMn2 = n[7], RptMn3 = n[8], LowVal = Number(v[16]), HghVal = Number(v[17]) };
        }
      }
    }

    public static string GetField(Connection connection, string table, string fields, string keyValue, string keyField)
    {
      return GetField(connection, table, fields, Key(keyValue, keyField));
    }

    public static string GetField(Transaction transaction, string table, string fields, string keyValue, string keyField)
    {
      return GetField(transaction.Connection, table, fields, Key(keyValue, keyField));
    }

    // The first matching row, its columns separated by tabs; "" when there is none.
    public static string GetField(Connection connection, string table, string fields, Dictionary<string, string> where)
    {
      List<object> values = new List<object>();
      string fieldList;
      List<string> rows = connection.Query("select " + fields + " from " + table + Where(connection, table, where, values) + " limit 1", out fieldList, values.ToArray()).GetFieldData();
      return rows.Count > 0 ? rows[0] : "";
    }

    public static string GetField(Transaction transaction, string table, string fields, Dictionary<string, string> where)
    {
      return GetField(transaction.Connection, table, fields, where);
    }

    // The next number for a key field: one more than the highest stored.
    public static string GetNextField(Connection connection, string a, string b = "")
    {
      string table = b.Length > 0 ? a : a.Substring(0, a.IndexOf('.'));
      string field = b.Length > 0 ? b : a.Substring(a.IndexOf('.') + 1);
      return (Number(GetField(connection, table, "max(cast(" + field + " as numeric))", "", "")) + 1).ToString(CultureInfo.InvariantCulture);
    }

    public static RowData ReadData(Connection connection, string sql)
    {
      string fieldList;
      return connection.Query(sql, out fieldList);
    }

    public static RowData ReadData(Transaction transaction, string sql, bool b = false)
    {
      return ReadData(transaction.Connection, sql);
    }

    public static RowData ReadData(Transaction transaction, string sql, bool skipJobSecurity, out string fieldList, string top, bool skipPayrollSecurity, bool b)
    {
      return transaction.Connection.Query(top.Trim().Length == 0 ? sql : Regex.Replace(sql, @"^\s*select\s", "select " + top.Trim() + " ", RegexOptions.IgnoreCase), out fieldList);
    }

    public static bool RecordExists(Connection connection, string table, string keyValue, string keyField)
    {
      return RecordExists(connection, table, Key(keyValue, keyField));
    }

    public static bool RecordExists(Transaction transaction, string table, string keyValue, string keyField)
    {
      return RecordExists(transaction.Connection, table, Key(keyValue, keyField));
    }

    public static bool RecordExists(Connection connection, string table, Dictionary<string, string> where)
    {
      return GetField(connection, table, "1", where).Length > 0;
    }

    public static bool RecordExists(Transaction transaction, string table, Dictionary<string, string> where)
    {
      return RecordExists(transaction.Connection, table, where);
    }

    // The payroll snapshot keeps copies of tables in the attached database dbo_SnapShot, when the company has one.
    public static bool RecordExists_InSnapShot(Transaction transaction, string table, string keyValue, string keyField, int i)
    {
      string fieldList;
      Connection connection = transaction.Connection;
      return connection.Query("select 1 from pragma_database_list where name = 'dbo_SnapShot'", out fieldList).Count() > 0
        && connection.Query("select 1 from dbo_SnapShot.sqlite_master where name = @p0", out fieldList, table).Count() > 0
        && connection.Query("select 1 from dbo_SnapShot." + table + " where " + keyField + " = @p0", out fieldList, connection.Value(table, keyField, keyValue)).Count() > 0;
    }

    // Inserts a header row with a new _idnum and returns its record number (the one given, else the next free one).
    public static decimal AddNewParentRecord(Transaction transaction, string table, List<RecordDataInfo> data, out string guid)
    {
      Dictionary<string, string> columns = transaction.Connection.Database.Columns(transaction.Connection, table);
      data = data.Where(d => d.FieldName.ToLower() != "_idnum").ToList();
      RecordDataInfo recnum = data.FirstOrDefault(d => d.FieldName.ToLower() == "recnum");
      decimal record = recnum == null ? 0 : Number(recnum.DataValue);
      if (record == 0 && columns.ContainsKey("recnum"))
      {
        record = Number(GetNextField(transaction.Connection, table, "recnum"));
        data.RemoveAll(d => d.FieldName.ToLower() == "recnum");
        data.Add(new RecordDataInfo("recnum", record.ToString(CultureInfo.InvariantCulture)));
      }
      guid = Guid.NewGuid().ToString();
      data.Add(new RecordDataInfo("_idnum", guid));
      Insert(transaction, table, data);
      return columns.ContainsKey("recnum") ? record : 1;
    }

    public static bool AddNewChildRecord(Transaction transaction, string table, List<RecordDataInfo> data)
    {
      if (!data.Any(d => d.FieldName.ToLower() == "_idnum") && transaction.Connection.Database.Columns(transaction.Connection, table).ContainsKey("_idnum"))
      {
        data = data.Concat(new[] { new RecordDataInfo("_idnum", Guid.NewGuid().ToString()) }).ToList();
      }
      return Insert(transaction, table, data) > 0;
    }

    public static void IsUpdatedField(Transaction transaction, string table, string fields, string values, string keyValue, string keyField, bool b)
    {
      IsUpdatedRecord(transaction, table, fields, values, Key(keyValue, keyField));
    }

    public static bool IsUpdatedRecord(Transaction transaction, string table, List<RecordDataInfo> data, Dictionary<string, string> where)
    {
      if (data.Count == 0)
      {
        return false;
      }
      List<object> values = new List<object>();
      string set = string.Join(", ", data.Select(d => d.FieldName + " = @p" + Add(values, transaction.Connection.Value(table, d.FieldName, d.DataValue))));
      return transaction.Connection.Execute("update " + table + " set " + set + Where(transaction.Connection, table, where, values), values.ToArray()) > 0;
    }

    // fields and values are tab-separated lists of the same length, each item maybe followed by a tab.
    public static bool IsUpdatedRecord(Transaction transaction, string table, string fields, string values, Dictionary<string, string> where)
    {
      string[] names = fields.TrimEnd('\t').Split('\t');
      string[] data = values.Split('\t');
      return IsUpdatedRecord(transaction, table, names.Select((n, i) => new RecordDataInfo(n, i < data.Length ? data[i] : "")).ToList(), where);
    }

    public static bool IsUpdatedRecord(Transaction transaction, string table, List<RecordDataInfo> data, string keyValue, string keyField)
    {
      return IsUpdatedRecord(transaction, table, data, Key(keyValue, keyField));
    }

    public static void DeleteRecord(Transaction transaction, string table, string keyValue, string keyField)
    {
      DeleteRecord(transaction, table, Key(keyValue, keyField));
    }

    public static void DeleteRecord(Transaction transaction, string table, Dictionary<string, string> where)
    {
      List<object> values = new List<object>();
      transaction.Connection.Execute("delete from " + table + Where(transaction.Connection, table, where, values), values.ToArray());
    }

    // Deletes the rows that a "select ... from table where ..." query finds.
    public static void DeleteRecords(Transaction transaction, string sql)
    {
      transaction.Connection.Execute("delete" + sql.Substring(Regex.Match(sql, @"\sfrom\s", RegexOptions.IgnoreCase).Index));
    }

    public static int Dbs_Qry_Cnt(Connection connection, string sql)
    {
      return ReadData(connection, sql).Count();
    }

    // Sets one field on the rows that a "select ... from table where ..." query finds.
    public static void Dbs_Upd_Qry(Transaction transaction, string a, string b, string c)
    {
      Match query = Regex.Match(a, @"\sfrom\s+(\w+).*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
      string table = query.Groups[1].Value;
      transaction.Connection.Execute("update " + table + " set " + b + " = @p0 where rowid in (select " + table + ".rowid" + query.Value + ")", transaction.Connection.Value(table, b, c));
    }

    // The sum of the rates (taxent.taxrt1) of a tax district's entities, each entity counted once.
    public static decimal CalculateTaxDistrictTotalTaxRate(Transaction transaction, int a, int b, int c, int d, int e)
    {
      object[] entities = new[] { a, b, c, d, e }.Where(x => x > 0).Distinct().Cast<object>().ToArray();
      string fieldList;
      return entities.Length == 0 ? 0 : Number(transaction.Connection.Query("select sum(taxrt1) from taxent where recnum in (" + string.Join(", ", entities.Select((x, i) => "@p" + i)) + ")", out fieldList, entities).GetFieldData()[0]);
    }

    // Whether a custom field of the table (a row of udfdef) has the xml tag.
    public static bool CustomFieldXMLTagExists(Connection connection, string table, string xmlTag)
    {
      string fieldList;
      return connection.Query("select 1 from udfdef where tblnam = @p0 and xmltag = @p1", out fieldList, table, xmlTag).Count() > 0;
    }

    // The company names of the data source folder (or of its archive).
    public static List<string> GetCompanyDatabases(DatabaseServer server, bool a, int b, bool c, bool d, bool e)
    {
      return server.Companies(c);
    }

    // The company's folder for shared files, beside its database.
    public static string GetCompanyShareName(DatabaseServer server, string company)
    {
      return Path.Combine(server.Folder, company);
    }

    public static string GetTableDescription(string table)
    {
      FldPrp field = fieldProps.Values.FirstOrDefault(f => string.Equals(f.TblNme, table, StringComparison.OrdinalIgnoreCase));
      return field == null ? table : field.TblDsc;
    }

    // A custom-field table is named after the first four letters of its parent table, with "_u".
    public static string GetUDFParentTableName(string table)
    {
      FldPrp field = fieldProps.Values.FirstOrDefault(f => !IsUDFTableName(f.TblNme) && f.TblNme.ToLower().StartsWith(table.Substring(0, 4).ToLower()));
      return field == null ? "" : field.TblNme;
    }

    public static bool IsUDFTableName(string table)
    {
      return table.Length == 6 && table.ToLower().EndsWith("_u");
    }

    // Whether the table has the inactive flag inactv; column tells its kind: Y for a yes/no field, N for a 0/1 check box.
    public static bool TableHasInactiveColumn(string table, out string column)
    {
      FldPrp field;
      column = fieldProps.TryGetValue(table.ToLower() + ".inactv", out field) ? field.FldTyp : "";
      return column.Length > 0;
    }

    internal static decimal Number(string value)
    {
      decimal number;
      return decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out number) ? number : 0;
    }

    private static Dictionary<string, string> Key(string keyValue, string keyField)
    {
      Dictionary<string, string> key = new Dictionary<string, string>();
      if (keyField.Length > 0)
      {
        key.Add(keyField, keyValue);
      }
      return key;
    }

    private static int Add(List<object> values, object value)
    {
      values.Add(value);
      return values.Count - 1;
    }

    private static string Where(Connection connection, string table, Dictionary<string, string> where, List<object> values)
    {
      if (where == null || where.Count == 0)
      {
        return "";
      }
      return " where " + string.Join(" and ", where.Select(w => w.Key + " = @p" + Add(values, connection.Value(table, w.Key, w.Value))));
    }

    private static int Insert(Transaction transaction, string table, List<RecordDataInfo> data)
    {
      List<object> values = data.Select(d => transaction.Connection.Value(table, d.FieldName, d.DataValue)).ToList();
      return transaction.Connection.Execute("insert into " + table + " (" + string.Join(", ", data.Select(d => d.FieldName)) + ") values (" + string.Join(", ", data.Select((d, i) => "@p" + i)) + ")", values.ToArray());
    }
  }

  public static class MiddleMan_Extensions
  {
    public static RowData ReadData(this Connection connection, string sql, bool a = false, bool b = false)
    {
      return MiddleMan.ReadData(connection, sql);
    }

    public static RowData ReadData(this Connection connection, string sql, bool skipJobSecurity, out string fieldList, string top, bool b)
    {
      using (Transaction transaction = connection.BeginNoopTransaction("", false))
      {
        return MiddleMan.ReadData(transaction, sql, skipJobSecurity, out fieldList, top, b, false);
      }
    }

    // Unless the caller skips it, job (payroll) security leaves out the rows of jobs (employees) the user may not see:
    // a table of the query that holds a job (employee) number, as the Qry checks find it, is read through a temporary
    // view without the rows whose number JobSecurity (PayrollSecurity) refuses.
    public static RowData ReadData(this Connection connection, string sql, bool skipJobSecurity, out string fieldList, bool skipPayrollSecurity, bool skipGLSourceSecurity)
    {
      List<string> drops = new List<string>();
      try
      {
        foreach (string table in Regex.Matches(sql, @"\w+").Cast<Match>().Select(m => m.Value.ToLowerInvariant()).Distinct())
        {
          string jobField = skipJobSecurity ? "" : table == "actrec" ? "recnum" : JobSecurity.GetFieldRelatedToJob(table);
          string employeeField = skipPayrollSecurity ? "" : table == "employ" ? "recnum" : table == "dlypyr" ? "empnum" : "";
          List<string> conditions = new List<string>();
          if (jobField.Length > 0 && JobSecurity.UserSubjectToJobSecurity)
          {
            conditions.Add(Hidden(connection, table, jobField, JobSecurity.HasAccessToJobRecord, drops));
          }
          if (employeeField.Length > 0 && PayrollSecurity.PayrollAdminExists && !PayrollSecurity.UserHasPayrollAdminRights)
          {
            conditions.Add(Hidden(connection, table, employeeField, PayrollSecurity.HasAccessToEmployeeRecord, drops));
          }
          if (conditions.Count > 0)
          {
            connection.Execute("create temp view " + table + " as select * from main." + table + " where " + string.Join(" and ", conditions));
            drops.Insert(0, "drop view temp." + table);
          }
        }
        return connection.Query(sql, out fieldList);
      }
      finally
      {
        drops.ForEach(drop => connection.Execute(drop));
      }
    }

    // Keeps the numbers of a table's field that the user may not reach in a temporary table; answers the condition
    // that leaves them out.
    private static string Hidden(Connection connection, string table, string field, Func<decimal, bool> hasAccess, List<string> drops)
    {
      string fieldList, secured = "temp.secured_" + table + "_" + field;
      connection.Execute("create table " + secured + " (number numeric)");
      drops.Add("drop table " + secured);
      foreach (decimal number in connection.Query("select distinct coalesce(" + field + ", 0) from main." + table, out fieldList).GetFieldData().Select(MiddleMan.Number).Where(n => !hasAccess(n)))
      {
        connection.Execute("insert into " + secured + " values (@p0)", (double)number);
      }
      return "coalesce(" + field + ", 0) not in (select number from " + secured + ")";
    }
  }

  // Users are rows of usrlst; the supervisor is the user named SUPERVISOR. A menu or field with rows in mnusec or
  // fldsec is open only to the security groups listed there.
  public static class Security
  {
    public static bool IsCurrentUserSupervisor
    {
      get { return IsUserSupervisor(DatabaseConnection.singleton.UserName ?? ""); }
    }

    public static bool IsUserSupervisor(string user)
    {
      return string.Equals(user.Trim(), "SUPERVISOR", StringComparison.OrdinalIgnoreCase);
    }

    public static List<int> GetSecurityGroupsForField(Connection connection, string a, string b)
    {
      return Groups(connection, "select grpnum from fldsec where tblnam = @p0 and fldnam = @p1", a, b);
    }

    public static List<int> GetSecurityGroupsForMenu(Connection connection, int a, int b, int c)
    {
      return Groups(connection, "select grpnum from mnusec where mnu1 = @p0 and mnu2 = @p1 and mnu3 = @p2", a, b, c);
    }

    // A flag column of the current user's usrlst row.
    internal static bool UserFlag(string column)
    {
      return Read("select " + column + " from usrlst where upper(usrnme) = upper(@p0)", DatabaseConnection.singleton.UserName ?? "").Contains("Y");
    }

    // The rows of a query on the current company.
    internal static List<string> Read(string sql, params object[] values)
    {
      using (Connection connection = DatabaseConnection.singleton.Database.CreateConnection())
      {
        string fieldList;
        return connection.Query(sql, out fieldList, values).GetFieldData();
      }
    }

    private static List<int> Groups(Connection connection, string sql, params object[] values)
    {
      string fieldList;
      return connection.Query(sql, out fieldList, values).GetFieldData().Select(g => (int)MiddleMan.Number(g)).ToList();
    }
  }

  // A user whose usrlst.jobsec is Y sees only the jobs whose user list (actrec.usrlst) names him, or that he adds.
  public static class JobSecurity
  {
    private static readonly HashSet<decimal> addedJobs = new HashSet<decimal>();

    public static bool UserSubjectToJobSecurity
    {
      get { return !Security.IsCurrentUserSupervisor && Security.UserFlag("jobsec"); }
    }

    public static void AddJobToSecurityList(decimal job)
    {
      addedJobs.Add(job);
    }

    public static bool HasAccessToJobRecord(decimal job)
    {
      if (job == 0 || addedJobs.Contains(job) || !UserSubjectToJobSecurity)
      {
        return true;
      }
      string users = Security.Read("select usrlst from actrec where recnum = @p0", (double)job).FirstOrDefault() ?? "";
      return users.Split(',', ';', ' ', '|').Any(u => string.Equals(u.Trim(), DatabaseConnection.singleton.UserName, StringComparison.OrdinalIgnoreCase));
    }

    // The field of a table that holds a job number: the one related to actrec.recnum.
    public static string GetFieldRelatedToJob(string table)
    {
      MiddleMan.FldPrp field = MiddleMan.fieldProps.Values.FirstOrDefault(f => string.Equals(f.TblNme, table, StringComparison.OrdinalIgnoreCase) && string.Equals(f.RelFld, "actrec.recnum", StringComparison.OrdinalIgnoreCase));
      return field == null ? "" : field.FldNme;
    }

    public static string GetFieldRelatedToJob(Transaction transaction, string table)
    {
      return GetFieldRelatedToJob(table);
    }
  }

  // Employees flagged employ.admacs = Y are restricted: only payroll administrators (usrlst.payadm = Y) reach them.
  public static class PayrollSecurity
  {
    private static List<decimal> restrictedEmployees = new List<decimal>();

    public static bool PayrollAdminExists
    {
      get { return DatabaseConnection.singleton.Database.ReadData("select 1 from usrlst where payadm = 'Y'", false).Count() > 0; }
    }

    public static bool UserHasPayrollAdminRights
    {
      get { return Security.IsCurrentUserSupervisor || Security.UserFlag("payadm"); }
    }

    public static bool HasAccessToEmployeeRecord(decimal employee)
    {
      return UserHasPayrollAdminRights || !restrictedEmployees.Contains(employee);
    }

    public static void PopulateRestrictedEmployeeList(Connection connection)
    {
      restrictedEmployees = MiddleMan.ReadData(connection, "select recnum from employ where admacs = 'Y'").GetFieldData().Select(MiddleMan.Number).ToList();
    }
  }

  // A user with rows in glssec may reach only the ledger sources listed there.
  public static class GLSourceSecurity
  {
    public static bool UserSubjectToGLSourceSecurity
    {
      get { return !Security.IsCurrentUserSupervisor && UserGLSourceAccessList.Count > 0; }
    }

    public static List<int> UserGLSourceAccessList
    {
      get { return Security.Read("select srcnum from glssec where upper(usrnme) = upper(@p0)", DatabaseConnection.singleton.UserName ?? "").Select(s => (int)MiddleMan.Number(s)).ToList(); }
    }
  }
}
