// Stand-in for the ADODB COM interop library (ActiveX Data Objects), used only to write a query result as ADO XML.
// Only what SageVELNENIXAPI calls: a recordset built in memory and saved as XML text into a stream.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;

namespace ADODB
{
  public enum CursorTypeEnum
  {
    adOpenDynamic = 2
  }

  public enum LockTypeEnum
  {
    adLockUnspecified = -1
  }

  public enum DataTypeEnum
  {
    adDecimal = 14,
    adChar = 129,
    adDBDate = 133,
    adDBTime = 134
  }

  public enum FieldAttributeEnum
  {
    adFldIsNullable = 0x20
  }

  public enum PersistFormatEnum
  {
    adPersistXML = 1
  }

  public interface Field
  {
    object Value { get; set; }

    byte NumericScale { get; set; }
  }

  public interface Fields
  {
    Field this[object index] { get; }

    void Append(string name, DataTypeEnum type, int definedSize, FieldAttributeEnum attrib, object fieldValue);
  }

  public interface Recordset
  {
    Fields Fields { get; }

    void Open(object source, object activeConnection, CursorTypeEnum cursorType, LockTypeEnum lockType, int options);

    void AddNew(object fieldList, object values);

    void Save(object destination, PersistFormatEnum persistFormat);

    void Close();
  }

  // A recordset made in memory: fields are appended, then each AddNew adds a row whose values are set through
  // Fields[i].Value. Save writes it in the persisted XML form: the columns described under s:Schema,
  // then one z:row per record under rs:data, an attribute per value that is not null.
  public class RecordsetClass : Recordset, Fields
  {
    private readonly List<Column> columns = new List<Column>();
    private readonly List<object[]> rows = new List<object[]>();

    public Fields Fields
    {
      get { return this; }
    }

    public Field this[object index]
    {
      // Only an ordinal works in this stub, unlike ADO, which also finds a field by its name; a
      // name fails here in Convert.ToInt32.
      get { return columns[Convert.ToInt32(index)]; }
    }

    public void Append(string name, DataTypeEnum type, int definedSize, FieldAttributeEnum attrib, object fieldValue)
    {
      if (columns.Any(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase)))
      {
        throw new DataException("The field " + name + " cannot be appended.");
      }
      columns.Add(new Column(this, columns.Count, name, type, definedSize, attrib));
    }

    // a recordset made in memory has no source to open
    public void Open(object source, object activeConnection, CursorTypeEnum cursorType, LockTypeEnum lockType, int options)
    {
    }

    /// <summary>
    /// Both arguments are ignored, unlike ADO, which sets the listed fields of the new record from
    /// them; here values are set through Fields afterwards.
    /// </summary>
    public void AddNew(object fieldList, object values)
    {
      rows.Add(new object[columns.Count]);
    }

    /// <summary>
    /// The format is ignored and destination must be a StreamClass, unlike ADO, which also accepts
    /// a file path and writes binary ADTG when asked for it.
    /// </summary>
    public void Save(object destination, PersistFormatEnum persistFormat)
    {
      const string s = "uuid:BDC6E3F0-6DA3-11d1-A2A3-00AA00C14882", dt = "uuid:C2F41010-65B3-11d1-A29F-00AA00C14882", rs = "urn:schemas-microsoft-com:rowset", z = "#RowsetSchema";
      StringBuilder text = new StringBuilder();
      using (XmlWriter w = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
      {
        w.WriteStartElement("xml");
        w.WriteAttributeString("xmlns", "s", null, s);
        w.WriteAttributeString("xmlns", "dt", null, dt);
        w.WriteAttributeString("xmlns", "rs", null, rs);
        w.WriteAttributeString("xmlns", "z", null, z);
        w.WriteStartElement("Schema", s);
        w.WriteAttributeString("id", "RowsetSchema");
        w.WriteStartElement("ElementType", s);
        w.WriteAttributeString("name", "row");
        w.WriteAttributeString("content", "eltOnly");
        foreach (Column c in columns)
        {
          w.WriteStartElement("AttributeType", s);
          w.WriteAttributeString("name", XmlConvert.EncodeLocalName(c.Name));
          w.WriteAttributeString("number", rs, (c.Index + 1).ToString(CultureInfo.InvariantCulture));
          if ((c.Attributes & FieldAttributeEnum.adFldIsNullable) != 0)
          {
            w.WriteAttributeString("nullable", rs, "true");
          }
          w.WriteStartElement("datatype", s);
          w.WriteAttributeString("type", dt, c.Type == DataTypeEnum.adDecimal ? "number" : c.Type == DataTypeEnum.adDBDate ? "date" : c.Type == DataTypeEnum.adDBTime ? "time" : "string");
          w.WriteAttributeString("dbtype", rs, c.Type == DataTypeEnum.adDecimal ? "decimal" : c.Type == DataTypeEnum.adDBDate ? "dbdate" : c.Type == DataTypeEnum.adDBTime ? "dbtime" : "str");
          w.WriteAttributeString("maxLength", dt, c.Size.ToString(CultureInfo.InvariantCulture));
          if (c.Type == DataTypeEnum.adDecimal)
          {
            w.WriteAttributeString("scale", rs, c.NumericScale.ToString(CultureInfo.InvariantCulture));
          }
          w.WriteEndElement();
          w.WriteEndElement();
        }
        w.WriteStartElement("extends", s);
        w.WriteAttributeString("type", "rs:rowbase");
        w.WriteEndElement();
        w.WriteEndElement();
        w.WriteEndElement();
        w.WriteStartElement("data", rs);
        foreach (object[] row in rows)
        {
          w.WriteStartElement("row", z);
          foreach (Column c in columns.Where(c => row[c.Index] != null))
          {
            w.WriteAttributeString(XmlConvert.EncodeLocalName(c.Name), Convert.ToString(row[c.Index], CultureInfo.InvariantCulture));
          }
          w.WriteEndElement();
        }
        w.WriteEndElement();
        w.WriteEndElement();
      }
      ((StreamClass)destination).Text = text.ToString();
    }

    // closing drops the records held in memory
    public void Close()
    {
      rows.Clear();
    }

    private class Column : Field
    {
      private readonly RecordsetClass recordset;

      internal Column(RecordsetClass recordset, int index, string name, DataTypeEnum type, int size, FieldAttributeEnum attributes)
      {
        this.recordset = recordset;
        Index = index;
        Name = name;
        Type = type;
        Size = size;
        Attributes = attributes;
      }

      internal int Index { get; }

      internal string Name { get; }

      internal DataTypeEnum Type { get; }

      internal int Size { get; }

      internal FieldAttributeEnum Attributes { get; }

      public byte NumericScale { get; set; }

      // the value of the current record, the one added last
      public object Value
      {
        get { return recordset.rows.Last()[Index]; }
        set { recordset.rows.Last()[Index] = value; }
      }
    }
  }

  public interface Stream
  {
    int Size { get; }

    string ReadText(int numChars);

    void Close();
  }

  // A text stream that a recordset is saved into and that is read back from its start.
  public class StreamClass : Stream
  {
    internal string Text = "";
    private int position;

    public int Size
    {
      get { return Text.Length; }
    }

    /// <summary>
    /// ADO reads the rest of the stream for -1 (adReadAll), but here -1 gives a negative length and
    /// throws.
    /// </summary>
    public string ReadText(int numChars)
    {
      string read = Text.Substring(position, Math.Min(numChars, Text.Length - position));
      position += read.Length;
      return read;
    }

    public void Close()
    {
      Text = "";
      position = 0;
    }
  }
}
