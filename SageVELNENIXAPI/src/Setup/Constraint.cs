/*
 * Reads constraint definitions from Constraints.xml in the programs folder with XmlSerializer. The
 * root element is Constraints, and each ConstraintDef property maps to a child element of the same
 * name.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Sage.VELNENIX.PathUtilities;

namespace Sage.VELNENIX.API.Setup
{
  public class Constraint
  {
    public class Constraints
    {
      /// <summary>
      /// With no wrapping element, each &lt;Constraint&gt; directly under the root becomes one list
      /// entry.
      /// </summary>
      [XmlElement("Constraint")]
      public List<ConstraintDef> constraintList = new List<ConstraintDef>();
    }

    public class ConstraintDef
    {
      public int condid
      {
        get; set;
      }
      public string pritbl
      {
        get; set;
      }
      public string prifld
      {
        get; set;
      }
      public string priqlf
      {
        get; set;
      }
      public string logopr
      {
        get; set;
      }
      public string trgobj
      {
        get; set;
      }
      public string trgqlf
      {
        get; set;
      }
    }

    // Load the constraint definitions
    public void Load()
    {
      var xmlser = new System.Xml.Serialization.XmlSerializer(typeof(Constraints));

      // The path is built by plain concatenation, so ProgramsFolder must already end with a path
      // separator.
      string xmlFile = PathHelper.ProgramsFolder + "Constraints.xml";

      System.IO.StreamReader stream = new System.IO.StreamReader(xmlFile);
      using (stream)
      {
        // Reading BaseStream lets the XML declaration or byte order mark decide the encoding.
        // Malformed XML makes Deserialize throw, and the using block still closes the file.
        object reqObj = xmlser.Deserialize(stream.BaseStream);
        Constraints constraints = (Constraints)reqObj;
      }
    }
  }
}
