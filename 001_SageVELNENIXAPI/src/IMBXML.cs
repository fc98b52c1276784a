using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml;
using Sage.VELNENIX.DataAccess;

namespace Sage.VELNENIX.API
{
    /// <summary>
    /// The COM class behind IIMBXML: a caller creates it, initialises the API, names the data source,
    /// enables requests and submits MBXML envelopes. Each call only joins the parts that mbAPIGlobal,
    /// mbAPIController and the request and response handlers already hold.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("6D1F2C0B-5E7A-4F8B-9C3D-2A41B7E9D815")]
    public class IMBXML : IIMBXML
    {
        public Int32 IntializeAPI()
        {
            if (!mbAPIGlobal.InitApp())
            {
                return (int)enumErrorNumber.eAPINotIntialized;
            }

            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            mbAPIGlobal.AppMajorVersion = version.Major;
            mbAPIGlobal.AppMinorVersion = version.Minor;
            return 0;
        }

        [Obsolete]
        public Int32 IntializeAPI(bool disableTransactionProcessing)
        {
            return IntializeAPI();
        }

        public Int32 SetDataSource(string dataSource)
        {
            mbAPIGlobal.SetRqDataSource(dataSource);
            return 0;
        }

        public string GetDataSource()
        {
            return mbAPIGlobal.strDataSource;
        }

        [Obsolete]
        public Int32 SetDataDrive(string dataDrive)
        {
            return SetDataSource(dataDrive);
        }

        [Obsolete]
        public string GetDataDrive()
        {
            return GetDataSource();
        }

        public Int32 EnableRequests()
        {
            if (!mbAPIGlobal.IsAppInit)
            {
                return (int)enumErrorNumber.eAPINotIntialized;
            }

            if (mbAPIGlobal.strDataSource.Length == 0)
            {
                return (int)enumErrorNumber.eDataSourceNotSet;
            }

            mbAPIGlobal.EnableAcceptRq(true);
            return 0;
        }

        public void DisableRequests()
        {
            mbAPIGlobal.EnableAcceptRq(false);
        }

        public void DeIntializeAPI()
        {
            mbAPIGlobal.EndApp();
        }

        public string apiVersion()
        {
            return mbAPIGlobal.AppMajorVersion + "." + mbAPIGlobal.AppMinorVersion;
        }

        public Int32 GetProductEdition()
        {
            return (int)Mod_Gate.GetProductEdition();
        }

        public bool IsValidUser(string companyName, string userName, string password)
        {
            throw new NotImplementedException();
        }

        public bool IsValidSCAConnection(string companyName, string userName, string password, out bool sqlServerNotMinimumVersion, out bool isAdminUser, out bool companyIsOpenedExclusivly, out bool companyIsInvalidVersion)
        {
            throw new NotImplementedException();
        }

        public Int32 GetExclusiveAccess(string companyName, string userName, string password)
        {
            throw new NotImplementedException();
        }

        public void ReleaseExclusiveAccess()
        {
            throw new NotImplementedException();
        }

        public Int32 GetCompanyAvailability(string companyName, string userName, string password)
        {
            throw new NotImplementedException();
        }

        public string SubmitCustomFieldsXML(string customFieldsXMLRequest, string password)
        {
            throw new NotImplementedException();
        }

        public bool CustomFieldExists(string companyName, string userName, string password, string customFieldObjectName, string customFieldXMLTag, out bool sqlServerNotMinimumVersion, out bool companyIsInvalidVersion, out bool isInvalidUser)
        {
            throw new NotImplementedException();
        }

        public Int32 GetPostingPeriodAndYearFromDate(string companyName, string userName, string password, string postingDate, out Int32 postingPeriod, out Int32 postingYear)
        {
            throw new NotImplementedException();
        }

        public Int32 IsApplicationAllowed(string userName, string password)
        {
            throw new NotImplementedException();
        }

        public string submitXML(string strRQXML, string strPassword)
        {
            XmlDocument rsDoc = new XmlDocument();
            XmlElement rsRoot = rsDoc.CreateElement(mbAPIConst.strMBRootName);
            rsDoc.AppendChild(rsRoot);
            XmlElement sessionRs = rsDoc.CreateElement(mbAPIConst.strMsgRsLoginTagName);
            rsRoot.AppendChild(sessionRs);

            XmlDocument rqDoc = new XmlDocument();
            enumErrorNumber status = OpenSession(strRQXML, rqDoc);
            if (status != enumErrorNumber.eSuccess)
            {
                mbAPIGlobal.addStatusAttributes(sessionRs, status, mbApiErrCodes.eStatusError);
                return rsDoc.OuterXml;
            }

            mbAPIGlobal.addStatusAttributes(sessionRs, status, mbApiErrCodes.eStatusInfo);
            mbAPIController controller = mbAPIGlobal.GetController();
            foreach (XmlElement msgsRq in rqDoc.DocumentElement.GetElementsByTagName(mbAPIConst.strMsgRqTagName))
            {
                string msgID = mbAPIGlobal.getAttrValue(msgsRq, mbAPIConst.strMsgSetAttrName);
                XmlElement msgsRs = rsDoc.CreateElement(mbAPIConst.strMsgRsTagName);
                msgsRs.SetAttribute(mbAPIConst.strMsgSetAttrName, msgID);
                rsRoot.AppendChild(msgsRs);

                List<mbAPIResponseHandler> responses = new List<mbAPIResponseHandler>();
                foreach (XmlNode rqNode in msgsRq.ChildNodes)
                {
                    if (rqNode.NodeType != XmlNodeType.Element)
                    {
                        continue;
                    }

                    string obj = string.Empty, verb = string.Empty, rqID = string.Empty;
                    int parsed = mbAPIGlobal.parseRqNode(rqNode, ref obj, ref verb, ref rqID, false);
                    string rsName = rqNode.LocalName.EndsWith("Rq") ? rqNode.LocalName.Substring(0, rqNode.LocalName.Length - 2) + "Rs" : rqNode.LocalName + "Rs";
                    mbAPIResponseHandler rs = new mbAPIResponseHandler();
                    rs.Init(obj, verb, rqID, rsDoc.CreateElement(rsName));
                    responses.Add(rs);

                    mbAPIRequestHandler rq = new mbAPIRequestHandler();
                    string key = mbAPIGlobal.fmtMsgRqKey(msgID, rqID);
                    if (parsed != 0 || !rq.create(obj, verb))
                    {
                        rs.getErrH().SetError((int)enumErrorNumber.eInvalidRequest, rqNode.LocalName);
                        continue;
                    }

                    controller.RqHandlers.addObj(rq, key);
                    controller.RsHandlers.addObj(rs, key);
                    rq.load(rqNode, rs.getErrH());
                }

                if (responses.Count == 0)
                {
                    mbAPIGlobal.addStatusAttributes(msgsRs, enumErrorNumber.eNoMBXMLRequests, mbApiErrCodes.eStatusError);
                    continue;
                }

                controller.processMsgRqSet(msgID, mbAPIGlobal.getAttrValue(msgsRq, mbAPIConst.strMsgSetOnErrorAttrName) == mbAPIConst.strMsgSetOnErrorAttrContinueValue);
                foreach (mbAPIResponseHandler rs in responses)
                {
                    msgsRs.AppendChild(rs.getFormatedNode());
                }

                controller.clearRqSet(msgID);
                controller.clearRsSet(msgID);
            }

            controller.Session.Dispose();
            return rsDoc.OuterXml;
        }

        // Checks the envelope and the user, then opens the company and prepares the session and the field library.
        private enumErrorNumber OpenSession(string strRQXML, XmlDocument rqDoc)
        {
            if (!mbAPIGlobal.IsAppInit)
            {
                return enumErrorNumber.eAPINotIntialized;
            }

            if (!mbAPIGlobal.IsAcceptingRq())
            {
                return enumErrorNumber.eAPIIsNotAcceptingRequests;
            }

            try
            {
                rqDoc.LoadXml(strRQXML);
            }
            catch (XmlException)
            {
                return enumErrorNumber.eInvalidXml;
            }

            XmlNode sessionRq = rqDoc.DocumentElement.SelectSingleNode(mbAPIConst.strMsgLoginTagName);
            if (rqDoc.DocumentElement.LocalName != mbAPIConst.strMBRootName || sessionRq == null)
            {
                return enumErrorNumber.eMissingMBXMLSessionRqNode;
            }

            XmlNode companyNode = sessionRq.SelectSingleNode(mbAPIConst.strMsgCompanyTagName);
            if (companyNode == null)
            {
                return enumErrorNumber.eMissingCompanyNode;
            }

            string company = companyNode.InnerText.Trim();
            if (company.Length == 0)
            {
                return enumErrorNumber.eMissingCompany;
            }

            XmlNode userNode = sessionRq.SelectSingleNode(mbAPIConst.strMsgUserTagName);
            if (userNode == null)
            {
                return enumErrorNumber.eMissingUsernameNode;
            }

            string user = userNode.InnerText.Trim();
            if (user.Length == 0)
            {
                return enumErrorNumber.eMissingUsername;
            }

            XmlNode passwordNode = sessionRq.SelectSingleNode(mbAPIConst.strMsgPasswordTagName);
            string password = passwordNode == null ? string.Empty : passwordNode.InnerText;
            if (rqDoc.DocumentElement.SelectSingleNode(mbAPIConst.strMsgRqTagName) == null)
            {
                return enumErrorNumber.eNoMBXMLRequests;
            }

            if (!MiddleMan.GetCompanyDatabases(DatabaseConnection.Server, false, 0, false, false, true).Exists(c => string.Equals(c, company, StringComparison.OrdinalIgnoreCase)))
            {
                return enumErrorNumber.eInvalidCompanyName;
            }

            Sage.S100C.SQL.Connection connection;
            string[] groups = new string[6];
            bool validUser;
            try
            {
                DatabaseConnection.Open(company, user);
                connection = DatabaseConnection.singleton.Database.CreateConnection();
                validUser = ModuleVfy.Dbs_Vfy_Usr_Internal(connection, ref user, groups) == -1;
            }
            catch (Exception ex)
            {
                Sage.Diagnostics.Log.Exception(ex);
                return enumErrorNumber.eSqlServerConnectionFailed;
            }

            if (!validUser)
            {
                connection.Dispose();
                return enumErrorNumber.eUserIsNotAMemberOfAPIGroup;
            }

            mbAPIController controller = mbAPIGlobal.GetController();
            mbAPIGlobal.ResetRqAcceptState();
            controller.Session.Init(mbAPIGlobal.strDataSource, company, user, password, ref groups, mbAPIGlobal.GetFldLib());
            controller.Session.Connection = connection;
            mbAPIGlobal.UserSubjectToJobLevelSecurity = JobSecurity.UserSubjectToJobSecurity;
            mbAPIGlobal.UserSubjectToPayrollSecurity = PayrollSecurity.PayrollAdminExists && !PayrollSecurity.UserHasPayrollAdminRights;

            string message;
            if (!mbAPIGlobal.GetFldLib().InitCommon(connection, company, false) || !mbAPIGlobal.GetFldLib().LoadCompanySpecific(company, out message, false))
            {
                return enumErrorNumber.eVersionMismatch;
            }

            controller.aCompany.Init(company, false);
            mbAPIdbs.setApiFldLib(mbAPIGlobal.GetFldLib());
            return enumErrorNumber.eSuccess;
        }
    }
}
