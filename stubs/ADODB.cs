// Stand-in for the ADODB COM interop library (ActiveX Data Objects), used only to write a query result as ADO XML.
// Only what 001_SageVELNENIXAPI calls; the behaviour is not written yet and throws NotImplementedException.
using System;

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
  }

  public class RecordsetClass : Recordset
  {
    public Fields Fields
    {
      get { throw new NotImplementedException(); }
    }

    public void Open(object source, object activeConnection, CursorTypeEnum cursorType, LockTypeEnum lockType, int options)
    {
      throw new NotImplementedException();
    }

    public void AddNew(object fieldList, object values)
    {
      throw new NotImplementedException();
    }

    public void Save(object destination, PersistFormatEnum persistFormat)
    {
      throw new NotImplementedException();
    }
  }

  public interface Stream
  {
    int Size { get; }

    string ReadText(int numChars);

    void Close();
  }

  public class StreamClass : Stream
  {
    public int Size
    {
      get { throw new NotImplementedException(); }
    }

    public string ReadText(int numChars)
    {
      throw new NotImplementedException();
    }

    public void Close()
    {
      throw new NotImplementedException();
    }
  }
}
