/*
 * Exposes a COM entry point that starts the API, holds the data source and whether requests are
 * accepted, and answers XML request envelopes against a company database. A caller must call
 * IntializeAPI, then SetDataSource, then EnableRequests before submitXML or SubmitCustomFieldsXML
 * will process anything. Each public call that takes a company, user and password runs the private
 * Open and then Close. Open validates the company and the user and prepares the controller's
 * session and field library, and Close disposes that session. Submit parses the envelope and
 * registers a request handler and a response handler for each request under a
 * message-set-plus-request key in the shared controller. It then lets the controller process each
 * message set and copies the formatted responses into the reply document. All state lives in
 * mbAPIGlobal and its controller rather than in this object, so instances share it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml;
using Sage.VELNENIX.BusinessLogic;
using Sage.VELNENIX.DataAccess;
using Sage.View.Activation;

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
        /// <summary>
        /// Returns 0 on success, or eAPINotIntialized when mbAPIGlobal.InitApp fails. On success it
        /// records the executing assembly's major and minor version, and apiVersion reports them;
        /// for example, assembly version 3.7 gives "3.7".
        /// </summary>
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

        /// <summary>
        /// Accepts the old transaction-processing flag only for compatibility and ignores it.
        /// </summary>
        [Obsolete]
        public Int32 IntializeAPI(bool disableTransactionProcessing)
        {
            return IntializeAPI();
        }

        /// <summary>
        /// Stores the source without checking it and always returns 0. An empty value is caught
        /// later, because EnableRequests and Open both return eDataSourceNotSet when strDataSource
        /// is empty.
        /// </summary>
        public Int32 SetDataSource(string dataSource)
        {
            mbAPIGlobal.SetRqDataSource(dataSource);
            return 0;
        }

        public string GetDataSource()
        {
            return mbAPIGlobal.strDataSource;
        }

        /// <summary>
        /// Kept as an alias so older callers that speak of a data drive reach the data source
        /// setter.
        /// </summary>
        [Obsolete]
        public Int32 SetDataDrive(string dataDrive)
        {
            return SetDataSource(dataDrive);
        }

        /// <summary>
        /// Kept as an alias of GetDataSource for older callers.
        /// </summary>
        [Obsolete]
        public string GetDataDrive()
        {
            return GetDataSource();
        }

        /// <summary>
        /// The checks run in order, so an uninitialised API reports eAPINotIntialized even when no
        /// data source has been set either.
        /// </summary>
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

        /// <summary>
        /// After this call OpenSession turns away every envelope with eAPIIsNotAcceptingRequests
        /// until EnableRequests runs again.
        /// </summary>
        public void DisableRequests()
        {
            mbAPIGlobal.EnableAcceptRq(false);
        }

        /// <summary>
        /// Exclusive access is released first because ReleaseExclusiveAccess only finds the company
        /// through the controller while IsAppInit is still true.
        /// </summary>
        public void DeIntializeAPI()
        {
            ReleaseExclusiveAccess();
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

        /// <summary>
        /// Any status other than eSuccess counts as invalid, so an unknown company, a company held
        /// exclusively elsewhere or a version mismatch also yields false, not just bad credentials.
        /// </summary>
        public bool IsValidUser(string companyName, string userName, string password)
        {
            return Close(Open(companyName, userName, password)) == enumErrorNumber.eSuccess;
        }

        /// <summary>
        /// Each out flag is derived from the single status of one Open. isAdminUser can be true
        /// only when the open succeeded.
        /// </summary>
        public bool IsValidSCAConnection(string companyName, string userName, string password, out bool sqlServerNotMinimumVersion, out bool isAdminUser, out bool companyIsOpenedExclusivly, out bool companyIsInvalidVersion)
        {
            enumErrorNumber status = Close(Open(companyName, userName, password));
            sqlServerNotMinimumVersion = status == enumErrorNumber.eSqlServerDoesNotMeetMinumumRequirements;
            isAdminUser = status == enumErrorNumber.eSuccess && Security.IsUserSupervisor(userName);
            companyIsOpenedExclusivly = status == enumErrorNumber.eCompanyExclusiveAccess;
            companyIsInvalidVersion = status == enumErrorNumber.eVersionMismatch;
            return status == enumErrorNumber.eSuccess;
        }

        /// <summary>
        /// Returns the Open status as an int. Close only disposes the session, so on success the
        /// exclusive flag that Open set on the company stays in place until ReleaseExclusiveAccess
        /// or DeIntializeAPI.
        /// </summary>
        public Int32 GetExclusiveAccess(string companyName, string userName, string password)
        {
            return (int)Close(Open(companyName, userName, password, false, true));
        }

        /// <summary>
        /// Does nothing unless the API is initialised and this instance holds exclusive access.
        /// Otherwise it reopens the company connection under the current user name and then clears
        /// both the connection's and the company's exclusive flags.
        /// </summary>
        public void ReleaseExclusiveAccess()
        {
            mbAPICompany company = mbAPIGlobal.IsAppInit ? mbAPIGlobal.GetController().aCompany : null;
            if (company != null && company.ThisInstanceHasExclusiveAccess)
            {
                DatabaseConnection.Open(company.name, DatabaseConnection.singleton.UserName);
                DatabaseConnection.singleton.ExclusiveAccess = false;
                company.ThisInstanceHasExclusiveAccess = false;
            }
        }

        /// <summary>
        /// Reports the full Open status, so a caller can tell an unknown company from one held
        /// exclusively or a failed login.
        /// </summary>
        public Int32 GetCompanyAvailability(string companyName, string userName, string password)
        {
            return (int)Close(Open(companyName, userName, password));
        }

        /// <summary>
        /// Runs the same pipeline as submitXML with customFields set, so the envelope must use the
        /// custom-field root and tag names. The credentials are read from inside the envelope.
        /// </summary>
        public string SubmitCustomFieldsXML(string customFieldsXMLRequest, string password)
        {
            return Submit(customFieldsXMLRequest, true);
        }

        /// <summary>
        /// The lookup needs the open session, so the session is closed only after the tag check.
        /// The check runs only when Open succeeded.
        /// </summary>
        public bool CustomFieldExists(string companyName, string userName, string password, string customFieldObjectName, string customFieldXMLTag, out bool sqlServerNotMinimumVersion, out bool companyIsInvalidVersion, out bool isInvalidUser)
        {
            enumErrorNumber status = Open(companyName, userName, password);
            sqlServerNotMinimumVersion = status == enumErrorNumber.eSqlServerDoesNotMeetMinumumRequirements;
            companyIsInvalidVersion = status == enumErrorNumber.eVersionMismatch;
            isInvalidUser = status == enumErrorNumber.eUserIsNotAMemberOfAPIGroup;
            bool exists = status == enumErrorNumber.eSuccess && new CustomFieldAPIDataHandler().CustomFieldXMLTagExists(CustomFieldXMLDataRequestHelper.GetCustomFieldTableName(customFieldObjectName), customFieldXMLTag);
            Close(status);
            return exists;
        }

        /// <summary>
        /// Both outputs stay 0 unless the company opens. When the helper reports a posting year of
        /// -1, the status becomes ePostingYearNotInCurrentBooks.
        /// </summary>
        public Int32 GetPostingPeriodAndYearFromDate(string companyName, string userName, string password, string postingDate, out Int32 postingPeriod, out Int32 postingYear)
        {
            postingPeriod = 0;
            postingYear = 0;
            enumErrorNumber status = Open(companyName, userName, password);
            if (status == enumErrorNumber.eSuccess)
            {
                PeriodHelper.GetPostingPeriodFromDate(mbAPIGlobal.GetController().Session.Connection, postingDate, out postingPeriod, out postingYear);
                status = postingYear == -1 ? enumErrorNumber.ePostingYearNotInCurrentBooks : status;
            }

            return (int)Close(status);
        }

        /// <summary>
        /// Checks run in order: an uninitialised API first, then a blank or whitespace-only user
        /// name, and only then the license request, whose result is returned as it is.
        /// </summary>
        public Int32 IsApplicationAllowed(string userName, string password)
        {
            return !mbAPIGlobal.IsAppInit ? (int)enumErrorNumber.eAPINotIntialized : userName.Trim().Length == 0 ? (int)enumErrorNumber.eMissingUsername : LicenseServer.RequestLicense(userName, password);
        }

        public string submitXML(string strRQXML, string strPassword)
        {
            return Submit(strRQXML, false);
        }

        // Answers an MBXML envelope, or a CFXML one of custom-field requests, which differs only in its names and handlers.
        private string Submit(string strRQXML, bool customFields)
        {
            // The response skeleton is built before anything is validated, so even a failed
            // session returns a well-formed document whose session element carries the error
            // status.
            XmlDocument rsDoc = new XmlDocument();
            XmlElement rsRoot = rsDoc.CreateElement(customFields ? mbAPIConst.CustomFieldRootName : mbAPIConst.strMBRootName);
            rsDoc.AppendChild(rsRoot);
            XmlElement sessionRs = rsDoc.CreateElement(customFields ? mbAPIConst.CustomFieldMsgRsLoginTagName : mbAPIConst.strMsgRsLoginTagName);
            rsRoot.AppendChild(sessionRs);

            XmlDocument rqDoc = new XmlDocument();
            enumErrorNumber status = OpenSession(strRQXML, rqDoc, customFields);
            if (status != enumErrorNumber.eSuccess)
            {
                // Close is still called on failure so that any session Open set up before failing
                // is disposed.
                mbAPIGlobal.addStatusAttributes(sessionRs, Close(status), mbApiErrCodes.eStatusError);
                return rsDoc.OuterXml;
            }

            mbAPIGlobal.addStatusAttributes(sessionRs, status, mbApiErrCodes.eStatusInfo);
            mbAPIController controller = mbAPIGlobal.GetController();
            // GetElementsByTagName searches all descendants, so every message set element below
            // the root is processed in document order.
            foreach (XmlElement msgsRq in rqDoc.DocumentElement.GetElementsByTagName(customFields ? mbAPIConst.CustomFieldMsgRqTagName : mbAPIConst.strMsgRqTagName))
            {
                string msgID = mbAPIGlobal.getAttrValue(msgsRq, mbAPIConst.strMsgSetAttrName);
                XmlElement msgsRs = rsDoc.CreateElement(customFields ? mbAPIConst.CustomFieldMsgRsTagName : mbAPIConst.strMsgRsTagName);
                msgsRs.SetAttribute(mbAPIConst.strMsgSetAttrName, msgID);
                rsRoot.AppendChild(msgsRs);

                List<mbAPIResponseHandler> responses = new List<mbAPIResponseHandler>();
                foreach (XmlNode rqNode in msgsRq.ChildNodes)
                {
                    // Text, whitespace and comment nodes between requests are skipped.
                    if (rqNode.NodeType != XmlNodeType.Element)
                    {
                        continue;
                    }

                    string obj = string.Empty, verb = string.Empty, rqID = string.Empty;
                    int parsed = mbAPIGlobal.parseRqNode(rqNode, ref obj, ref verb, ref rqID, customFields);
                    // Derives the response element name from the request name, for example
                    // "ItemAddRq" becomes "ItemAddRs", while a name without the Rq suffix such as
                    // "Item" becomes "ItemRs".
                    string rsName = rqNode.LocalName.EndsWith("Rq") ? rqNode.LocalName.Substring(0, rqNode.LocalName.Length - 2) + "Rs" : rqNode.LocalName + "Rs";
                    mbAPIResponseHandler rs = new mbAPIResponseHandler();
                    rs.Init(obj, verb, rqID, rsDoc.CreateElement(rsName));
                    // The response joins the list before any check, so duplicate and invalid
                    // requests still appear in the reply carrying their error.
                    responses.Add(rs);

                    mbAPIRequestHandler rq = customFields ? null : new mbAPIRequestHandler();
                    CustomFieldAPIRequestHandler cfRq = customFields ? new CustomFieldAPIRequestHandler() : null;
                    string key = mbAPIGlobal.fmtMsgRqKey(msgID, rqID);
                    // The key joins the message set ID and the request ID. A key already
                    // registered with the controller marks the request as duplicate, and it is
                    // neither registered nor loaded.
                    if (controller.RsHandlers.findObj(key) != -1)
                    {
                        rs.getErrH().SetError((int)enumErrorNumber.eDuplicateId, rqID);
                        continue;
                    }

                    // Because of short-circuit evaluation, the handler's create runs only when
                    // parsing succeeded. A parse failure or an unknown object and verb pair both
                    // give eInvalidRequest.
                    if (parsed != 0 || !(customFields ? cfRq.create(obj, verb) : rq.create(obj, verb)))
                    {
                        rs.getErrH().SetError((int)enumErrorNumber.eInvalidRequest, rqNode.LocalName);
                        continue;
                    }

                    // Response and request handlers are registered under the same key, and the
                    // request loads its node using the response's error handler, which is how
                    // request errors reach the reply.
                    controller.RsHandlers.addObj(rs, key);
                    if (customFields)
                    {
                        controller.RqHandlers.CustomFieldAddObj(cfRq, key);
                        cfRq.load(rqNode, rs.getErrH());
                    }
                    else
                    {
                        controller.RqHandlers.addObj(rq, key);
                        rq.load(rqNode, rs.getErrH());
                    }
                }

                // A message set with no element children gets an error status and is not
                // processed.
                if (responses.Count == 0)
                {
                    mbAPIGlobal.addStatusAttributes(msgsRs, enumErrorNumber.eNoMBXMLRequests, mbApiErrCodes.eStatusError);
                    continue;
                }

                // Processing continues past a failed request only when the onError attribute
                // equals exactly the continue value; any other value or a missing attribute stops
                // on error.
                bool continueOnError = mbAPIGlobal.getAttrValue(msgsRq, mbAPIConst.strMsgSetOnErrorAttrName) == mbAPIConst.strMsgSetOnErrorAttrContinueValue;
                if (customFields)
                {
                    controller.processCustomFieldMsgRqSet(msgID, continueOnError);
                }
                else
                {
                    controller.processMsgRqSet(msgID, continueOnError);
                }

                // Responses are appended after processing, in the order the requests appeared.
                foreach (mbAPIResponseHandler rs in responses)
                {
                    msgsRs.AppendChild(rs.getFormatedNode());
                }

                // Releases this message set's registered handlers before the next set is read.
                controller.clearRqSet(msgID);
                controller.clearRsSet(msgID);
            }

            // the custom fields just added join the field library
            if (customFields)
            {
                mbAPIGlobal.GetFldLib().InitCommon(controller.Session.Connection, controller.Session.company, true);
            }

            // The status here is always eSuccess, since failures returned earlier; the call only
            // disposes the session.
            Close(status);
            return rsDoc.OuterXml;
        }

        // Checks the envelope, then opens the company for its user.
        private enumErrorNumber OpenSession(string strRQXML, XmlDocument rqDoc, bool customFields)
        {
            // Checks run in a fixed order and the first failure is returned, so a caller sees one
            // status even when several things are wrong.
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
                // Only malformed XML is mapped to eInvalidXml.
                rqDoc.LoadXml(strRQXML);
            }
            catch (XmlException)
            {
                return enumErrorNumber.eInvalidXml;
            }

            XmlNode sessionRq = rqDoc.DocumentElement.SelectSingleNode(customFields ? mbAPIConst.CustomFieldMsgLoginTagName : mbAPIConst.strMsgLoginTagName);
            // A wrong root name and a missing session node under the root both give the same
            // status.
            if (rqDoc.DocumentElement.LocalName != (customFields ? mbAPIConst.CustomFieldRootName : mbAPIConst.strMBRootName) || sessionRq == null)
            {
                return enumErrorNumber.eMissingMBXMLSessionRqNode;
            }

            XmlNode companyNode = sessionRq.SelectSingleNode(mbAPIConst.strMsgCompanyTagName);
            if (companyNode == null)
            {
                return enumErrorNumber.eMissingCompanyNode;
            }

            // Text is trimmed, so a company element holding only whitespace gives eMissingCompany.
            // The user name below is checked the same way.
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
            // The password element is optional and is not trimmed; a missing one becomes an empty
            // string.
            string password = passwordNode == null ? string.Empty : passwordNode.InnerText;
            // At least one message set must be a direct child of the root before the company is
            // opened.
            if (rqDoc.DocumentElement.SelectSingleNode(customFields ? mbAPIConst.CustomFieldMsgRqTagName : mbAPIConst.strMsgRqTagName) == null)
            {
                return enumErrorNumber.eNoMBXMLRequests;
            }

            enumErrorNumber status = Open(company, user, password, customFields);
            // Custom-field envelopes also need a supervisor. For example, a successful open by a
            // non-supervisor becomes eCompanyAdministratorRequiredToAddCustomFields, and any other
            // status passes through unchanged.
            return status == enumErrorNumber.eSuccess && customFields && !Security.IsUserSupervisor(user) ? enumErrorNumber.eCompanyAdministratorRequiredToAddCustomFields : status;
        }

        // Opens the company for the user, as every call naming them does: the company must exist and be free of another's
        // exclusive access, the user must be on its user list; then the session and the field library are ready. With
        // exclusive, this instance takes exclusive access to the company until ReleaseExclusiveAccess.
        private static enumErrorNumber Open(string company, string user, string password, bool customFields = false, bool exclusive = false)
        {
            if (!mbAPIGlobal.IsAppInit)
            {
                return enumErrorNumber.eAPINotIntialized;
            }

            if (mbAPIGlobal.strDataSource.Length == 0)
            {
                return enumErrorNumber.eDataSourceNotSet;
            }

            // The company must match one of the server's company databases, compared without
            // regard to case.
            if (!MiddleMan.GetCompanyDatabases(DatabaseConnection.Server, false, 0, false, false, true).Exists(c => string.Equals(c, company, StringComparison.OrdinalIgnoreCase)))
            {
                return enumErrorNumber.eInvalidCompanyName;
            }

            mbAPIController controller = mbAPIGlobal.GetController();
            // When this instance already holds exclusive access, only that same company may be
            // opened, and no new attach is attempted.
            bool held = controller.aCompany.ThisInstanceHasExclusiveAccess;
            if (held && !string.Equals(company, controller.aCompany.name, StringComparison.OrdinalIgnoreCase))
            {
                return enumErrorNumber.eCompanyDifferentFromExclusiveAccessCompany;
            }

            Sage.S100C.SQL.Connection connection;
            string[] groups = new string[6];
            bool validUser;
            try
            {
                DatabaseConnection.Open(company, user);
                if (!held && !controller.aCompany.Attach())
                {
                    // A failed attach is reported as eCompanyExclusiveAccess.
                    return enumErrorNumber.eCompanyExclusiveAccess;
                }

                connection = DatabaseConnection.singleton.Database.CreateConnection();
                // The verify call returns -1 for a valid user, fills groups and may rewrite user
                // through ref, and the rewritten name is what the session receives.
                validUser = ModuleVfy.Dbs_Vfy_Usr_Internal(connection, ref user, groups) == -1;
            }
            catch (Exception ex)
            {
                Sage.Diagnostics.Log.Exception(ex);
                return enumErrorNumber.eSqlServerConnectionFailed;
            }

            if (!validUser)
            {
                // The new connection belongs to no session yet, so it is disposed here before
                // returning.
                connection.Dispose();
                return enumErrorNumber.eUserIsNotAMemberOfAPIGroup;
            }

            mbAPIGlobal.ResetRqAcceptState();
            controller.Session.Init(mbAPIGlobal.strDataSource, company, user, password, ref groups, mbAPIGlobal.GetFldLib());
            // From here the session owns the connection, and Close disposes it through
            // Session.Dispose.
            controller.Session.Connection = connection;
            mbAPIGlobal.UserSubjectToJobLevelSecurity = JobSecurity.UserSubjectToJobSecurity;
            mbAPIGlobal.UserSubjectToPayrollSecurity = PayrollSecurity.PayrollAdminExists && !PayrollSecurity.UserHasPayrollAdminRights;

            string message;
            // LoadCompanySpecific runs only when InitCommon succeeds. Either failure is reported
            // as eVersionMismatch, and the connection stays with the session for Close.
            if (!mbAPIGlobal.GetFldLib().InitCommon(connection, company, customFields) || !mbAPIGlobal.GetFldLib().LoadCompanySpecific(company, out message, false))
            {
                return enumErrorNumber.eVersionMismatch;
            }

            if (exclusive)
            {
                DatabaseConnection.singleton.ExclusiveAccess = true;
            }

            // Passing held or exclusive keeps exclusive ownership across later opens of the same
            // company.
            controller.aCompany.Init(company, held || exclusive);
            mbAPIdbs.setApiFldLib(mbAPIGlobal.GetFldLib());
            return enumErrorNumber.eSuccess;
        }

        // Closes the session's connection, if Open made one, and hands on the status.
        private static enumErrorNumber Close(enumErrorNumber status)
        {
            // The null-conditional calls let Close run even when no controller or session exists,
            // so it can follow any Open outcome.
            mbAPIGlobal.GetController()?.Session?.Dispose();
            return status;
        }
    }
}
