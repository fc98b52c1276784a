/*
 * Answers company-list requests by writing database names into the response XML. load reads the
 * request element's name and records which of two lists to build, and execute then dispatches on
 * that recorded choice, so load must run first. Both list methods call
 * MiddleMan.GetCompanyDatabases and differ only in its fourth argument.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Xml;
using Sage.VELNENIX.DataAccess;

#endregion

namespace Sage.VELNENIX.API
{
    /// <summary>
    /// This class encapsulates all the methods to retrieve lists. the lists are embedded in the xml
    /// so conveying the lists back to the client is as simple as retrieving the XML and returning it.
    /// </summary>
    internal class mbListRequestHandler
    {
        private enum enumOperation
        {
            eGetCompanies = 1,
            eGetArchiveCompanies = 2,
        }
        /// <summary>
        /// Zero matches no enum member, so execute returns -1 until load has recognised a request
        /// name.
        /// </summary>
        private enumOperation mOp = 0;

        static mbListRequestHandler()
        {
            new mbAPIGlobal();
        }

        public int validate(mbAPIErrorHandler errHandler)
        {
            return 0;
        }

        /// <summary>
        /// Step 2.
        /// Loads the data into the Object.
        /// </summary>
        /// <param name="xmlNode"></param>
        /// <returns></returns>
        public int load(XmlNode xmlNode, mbAPIErrorHandler errHandler)
        {
            int rc = 0;

            // Any name other than the two exact, case-sensitive matches returns eUnknownRequest
            // and leaves mOp unchanged.
            rc = (int)enumErrorNumber.eUnknownRequest;
            if (xmlNode.Name == "CompanyNamesGetRq")
            {
                this.mOp = enumOperation.eGetCompanies;
                rc = 0;
            }
            else if(xmlNode.Name == "ArchiveCompanyNamesGetRq")
            {
                this.mOp = enumOperation.eGetArchiveCompanies;
                rc = 0;
            }
            return rc;
        }

        /// <summary>
        /// nodeResp is passed by reference, but neither branch replaces it; children are only
        /// appended to it.
        /// </summary>
        public int execute(ref XmlElement nodeResp, mbAPIErrorHandler errHandler)
        {
            if (this.mOp == enumOperation.eGetCompanies)
            {
                return this.getCompanyNames(nodeResp);
            }
            else if (this.mOp == enumOperation.eGetArchiveCompanies)
            {
                return this.getArchiveCompanyNames(nodeResp);
            }
            return -1;
        }

        public int getCompanyNames(XmlElement nodeResp)
        {
            XmlElement nodeName = null;
            // The fourth argument is false here and true in getArchiveCompanyNames, which is the
            // only difference between the two methods.
            List<String> companyDatabases = MiddleMan.GetCompanyDatabases(DatabaseConnection.Server, false, 0, false, false, true);
            XmlDocument xDoc = nodeResp.OwnerDocument;

            foreach (string companyDatabase in companyDatabases)
            {
                // Elements are created from the response's own document, since XmlNode.AppendChild
                // rejects nodes created by a different document.
                nodeName = xDoc.CreateElement("Company");
                nodeName.InnerText = companyDatabase;
                nodeResp.AppendChild(nodeName);
            }
            xDoc = null;
            nodeName = null;

            // An empty database list adds no children and still returns 0.
            return 0;
        }

        public int getArchiveCompanyNames(XmlElement nodeResp)
        {
            XmlElement nodeName = null;
            List<String> companyDatabases = MiddleMan.GetCompanyDatabases(DatabaseConnection.Server, false, 0, true, false, true);
            XmlDocument xDoc = nodeResp.OwnerDocument;

            foreach (string companyDatabase in companyDatabases)
            {
                nodeName = xDoc.CreateElement("Company");
                nodeName.InnerText = companyDatabase;
                nodeResp.AppendChild(nodeName);
            }
            xDoc = null;
            nodeName = null;

            return 0;
        }
    }
}
