/*
 * Reads Conditions.xml from the programs folder with XmlSerializer, mapping each Condition element
 * into a ConditionDef inside a Conditions object. ConditionDef's properties are bound by name to
 * the child elements of each Condition.
 */
namespace Sage.VELNENIX.API.Setup
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;
    using System.Xml.Serialization;
    using Sage.VELNENIX.PathUtilities;

    class Condition
    {
        public class Conditions
        {
            /// <summary>
            /// Maps every repeated Condition element straight into this list, with no wrapper
            /// element around the items.
            /// </summary>
            [XmlElement("Condition")]
            public List<ConditionDef> ConditionList = new List<ConditionDef>();
        }

        public class ConditionDef
        {
            public int condid { get; set; }
            public string pritbl { get; set; }
            public string prifld { get; set; }
            public string priqlf { get; set; }
            public string logopr { get; set; }
            public string trgobj { get; set; }
            public string trgqlf { get; set; }
        }

        public void Load()
        {
            XmlSerializer x = new XmlSerializer(typeof(Conditions));
            String strPath = PathHelper.ProgramsFolder + "Conditions.xml";
            // The reader's underlying stream is handed to the serializer, and the using block
            // closes the file once deserialization ends or throws.
            using (StreamReader ss = new StreamReader(strPath))
            {
                object obj = x.Deserialize(ss.BaseStream);
                Conditions cond = (Conditions)obj;
            }
            return;
        }
    }
}
