/*
 * Reads transaction-processing settings from an XML file into two values exposed as read-only
 * properties. A new instance starts disabled with a zero buffer. The properties reflect the file
 * only after ReadTransactionProcessingAttributes has been called with a path. Later calls can turn
 * the enabled flag on but never off.
 */
using System;
using System.Xml;


namespace Sage.VELNENIX.API
{
    public class Configuration
    {
        private int _MaxBuffer;
        private bool _TransactionProcessingEnabled;
        public Configuration()
        {
            _TransactionProcessingEnabled = false;
            _MaxBuffer = 0;
        }
        public void ReadTransactionProcessingAttributes(string file)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(file);
            // Every setting element anywhere in the document is scanned. If a name repeats, the
            // last TransactionProcessingMaxBuffer wins, while any TRUE
            // TransactionProcessingEnabled sticks.
            XmlNodeList eleList = xmlDoc.GetElementsByTagName("setting");
            foreach (XmlNode e in eleList)
            {
                XmlElement el = (XmlElement)e;
                if (el.HasAttributes)
                {
                    string name = el.Attributes["name"].InnerText;
                    if (name == "TransactionProcessingEnabled")
                    {
                        string flag = el.InnerText;
                        // The comparison ignores case, so 'true' or 'True' also enable it; any
                        // other text leaves the flag as it was.
                        if ((flag != null) && (flag.ToUpper() == "TRUE"))
                        {
                            _TransactionProcessingEnabled = true;
                        }
                    }
                    else if (name == "TransactionProcessingMaxBuffer")
                    {
                        string mb = el.InnerText;
                        if (mb != null)
                        {
                            int max = 0;
                            // A value that isn't a valid Int32, such as '12k' or one beyond int
                            // range, resets the buffer to 0 rather than keeping an earlier value.
                            if (!(Int32.TryParse(mb, out max)))
                            {
                                _MaxBuffer = 0;
                            }
                            else
                            {
                                _MaxBuffer = max;
                            }
                            
                        }
                    }
                }
            }
        }

        public int TransactionProcessingMaxBuffer
        {
            get
            {
                return _MaxBuffer;
            }
        }

        public bool TransactionProcessingEnabled
        {
            get
            {
                return _TransactionProcessingEnabled;
            }
        }
    }
}
