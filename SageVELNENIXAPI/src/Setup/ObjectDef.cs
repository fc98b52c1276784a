using System.Collections.Generic;
using System.Xml.Serialization;

namespace Sage.VELNENIX.API.Setup
{
  public class CustomFieldObject
  {
    public string tblnam { get; set; } // Table name
    public int fldnum { get; set; } // Field number
    public string xmltag {get; set;} // Field xml tag
    public string flddsc { get; set; } // Field description
    public string fldnme { get; set; } // Field name
    public string fldtyp { get; set; } // Data field type
    public int fldlen { get; set; } // Data field length
    public int flddec { get; set; } // Data field decimal precision
    public decimal lowval { get; set; } // Low value
    public decimal hghval { get; set; } // High value
    public int lckedt { get; set; } // Lock edit
    public string usrprm { get; set; } // Security code
    public string author { get; set; } // Product
    public bool IsNewObject { get; set; }
  }
  public class ObjectKeys
  {
    [XmlElement("ObjectKey")]
    public List<ObjectKey> objectKeyList = new List<ObjectKey>();
  }

  public class ObjectKey
  {
    public string objnam   // Object name
    { get; set; }

    public string fldnam
    { get; set; }

    public int fldord
    { get; set; }

    public int usradd
    { get; set; }
  }
  public class ObjectLibrary
  {
    [XmlElement("ObjectDef")]
    public List<ObjectDef> objectLibraryList = new List<ObjectDef>();
  }

  public class ObjectDef
  {
    public string objnam  // Object Name
    { get; set; }
    public string tblnam  // Main Table Name
    { get; set; }

    public string hdrnam   // Super object name
    { get; set; }
    public string addrq_   // Require Add Access Rights.
    { get; set; }
    public string modrq_   // Require Modify Access Rights.
    { get; set; }
    public string delrq_   // Require Delete Access Rights.
    { get; set; }
    public int menu1_   // Menu 1 - Edit Menu
    { get; set; }
    public int menu2_   // Menu 2 - Reports/Tools Menu
    { get; set; }
    public int menu3_   // Menu 3 - Lists/Additional Tools1 Menu
    { get; set; }
  }
  public class ObjectReferences
  {
    [XmlElement("ObjectReference")]
    public List<ObjectReference> objectReferenceList = new List<ObjectReference>();
  }
  public class ObjectReference
  {
    public string objref   // Object Reference
    { get; set; }
    public string objnam   // Referenced Object Name
    { get; set; }
  }


  public class ObjectRules
  {
    [XmlElement("ObjectRule")]
    public List<ObjectRule> objectRuleList = new List<ObjectRule>();
  }

  public class ObjectRule
  {
    public string mbtabl   // Object Rule Name
    { get; set; }

    public int cnstid   // Constraint ID
    { get; set; }
  }

  public class VirtualEnums
  {
    [XmlElement("VirtualEnum")]
    public List<VirtualEnum> virtualEnumList = new List<VirtualEnum>();
  }

  public class VirtualEnum
  {
    public int enumid   // Enum ID
    { get; set; }

    public string evalue   // Enum Value
    { get; set; }
  }
}
