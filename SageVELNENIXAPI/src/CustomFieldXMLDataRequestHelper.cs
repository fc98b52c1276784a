/*
 * Turns a custom-field Add request node into a call on the custom-field data handler, and writes
 * the new column's XmlTag back into a response. processRqObj is the entry point and acts only for
 * the Add verb. It passes the node to fmtObjNode2DataHandler, which resolves the target table,
 * checks table access, gathers the child element values and hands them to CreateCustomFieldObject
 * in one call. addObjRefResp then echoes the tag from that same handler, and
 * GetCustomFieldTableName maps an object name to a table name when the field library gives none.
 */
using System.Xml;
using static Sage.VELNENIX.API.MBBUSINESS;


namespace Sage.VELNENIX.API
{

    class CustomFieldXMLDataRequestHelper
    {

        /// <summary>
        /// Any verb other than Add leaves dh untouched and returns E_NoError, so the caller sees
        /// success with nothing handed to the data handler.
        /// </summary>
        public int processRqObj(XmlNode oNode, string strObj, string strVerb, ref CustomFieldAPIDataHandler dh, mbAPIErrorHandler errHandler)
        {

            int retCode = E_NoError;

            if (strVerb == "Add") {

                retCode = fmtObjNode2DataHandler(oNode, strObj, strVerb, ref dh, errHandler);

            }

            return retCode;

        }

        /// <summary>
        /// Returns E_NOGKACCESSFORFIELD when the resolved table fails the access check, after
        /// recording it on errHandler with strObj. Otherwise it returns E_NoError once
        /// CreateCustomFieldObject has been called, because no value read from the XML is checked
        /// here.
        /// </summary>
        public int fmtObjNode2DataHandler(XmlNode oNode, string strObj, string strVerb, ref CustomFieldAPIDataHandler dh, mbAPIErrorHandler errHandler)
        {

            int retCode = -1;
            mbAPIFieldLibrary fldLib = mbAPIGlobal.GetFldLib();

            string strFldVal = string.Empty;
            // The field library is asked first, and only a null or empty answer falls back to the
            // static map. An object name unknown to both yields an empty table name, which still
            // goes to the access check.
            string strTable = fldLib.Table(strObj);

            if (string.IsNullOrEmpty(strTable))
                strTable = GetCustomFieldTableName(strObj);

            // Access is checked before any child node is read, so a refused request leaves dh
            // unchanged.
            if (!mbAPIGlobal.HasGKTableAccess(strTable)) {

                retCode = E_NOGKACCESSFORFIELD;
                errHandler.SetError(retCode, strObj);
                return retCode;

            }

            XmlNode oChildNode = null;
            string strNode = string.Empty;
            string strDataType = string.Empty;

            string strValue = string.Empty;


            strDataType = "";
            // Only the direct children of oNode are walked; nested elements are read only under
            // ObjectRef.
            int wDataNodeSubCount = oNode.ChildNodes.Count;

            // These variables define the custom field properties            
            string xmlTag = string.Empty, fldnme = string.Empty, flddsc = string.Empty, fldtyp = string.Empty;
            string fldlen = string.Empty, flddec = string.Empty, hghval = string.Empty, lowval = string.Empty;
            string lckafter = string.Empty, entpmt = string.Empty, crtUsr = string.Empty;

            // Every property starts as an empty string, so a tag absent from the request reaches
            // CreateCustomFieldObject as empty. If a tag appears twice, the later value wins.
            for (int x = 0; x <= wDataNodeSubCount - 1; x++) {

                oChildNode = oNode.ChildNodes.Item(x);

                // Skip non-element nodes
                if (oChildNode.NodeType == XmlNodeType.Element) {

                    strNode = oChildNode.Name;

                    // Fetch the Group Node Identifier of the current element - if any
                    if (isRefNode(oChildNode, ref strDataType)) {

                        // isRefNode also writes the name without its Ref suffix into strDataType,
                        // so ObjectRef gives Object. Only ObjectRef on Add is read further, and
                        // its XmlTag child becomes strValue, the tag passed to
                        // CreateCustomFieldObject.
                        if (strNode == "ObjectRef" && strVerb == "Add") {

                            //-- Sample...
                            //--  <ObjectRef>
                            //--      <XmlTag> [ASI=xmlTag]</XmlTag>
                            //--  </ObjectRef>

                            XmlNodeList oChildNodes = oChildNode.ChildNodes;
                            foreach (XmlNode oChildElementNode in oChildNodes) {

                                if (oChildElementNode.NodeType == XmlNodeType.Element) {

                                    // strNode is reused here, so after this loop it holds the last
                                    // child element name under ObjectRef, and that name is what
                                    // the switch below compares.
                                    strNode = oChildElementNode.Name;

                                    if (strNode == "XmlTag")
                                        strValue = oChildElementNode.InnerText;

                                }

                            }

                        }

                    }

                    // Pick out the Add/Get parameters associated with Tag
                    switch (strNode) {

                        //--<FieldName>
                        case "FieldName":
                            // Only the field name is lowercased. Tag names in this switch are
                            // matched case-sensitively.
                            fldnme = oChildNode.InnerText.ToLower();
                            break;

                        //--<FieldDescription>
                        case "FieldDescription":
                            flddsc = oChildNode.InnerText;
                            break;

                        //--<FieldType>
                        case "FieldType":
                            fldtyp = oChildNode.InnerText;
                            break;

                        //--<CharacterLength>
                        case "CharacterLength":
                            fldlen = oChildNode.InnerText;
                            break;

                        //--<DecimalPlaces>
                        case "DecimalPlaces":
                            flddec = oChildNode.InnerText;
                            break;

                        //--<MaximumValue>
                        case "MaximumValue":
                            hghval = oChildNode.InnerText;
                            break;

                        //--<MinimumValue>
                        case "MinimumValue":
                            lowval = oChildNode.InnerText;
                            break;

                        //--<LockAfterAdd>
                        case "LockAfterAdd":
                            lckafter = oChildNode.InnerText;
                            break;

                        //--<EntryPrompt>
                        case "EntryPrompt":
                            entpmt = oChildNode.InnerText;
                            break;

                        //--<CreatedBy>
                        case "CreatedBy":
                            crtUsr = oChildNode.InnerText;
                            break;

                    }

                }


            }

            // All collected values are passed as strings, including length, decimals and limits,
            // while strTable comes from the lookup above rather than from the XML.
            dh.CreateCustomFieldObject(strTable, strValue, fldnme, flddsc, fldtyp, fldlen, flddec, hghval, lowval, lckafter, entpmt, crtUsr);

            retCode = E_NoError;
            return retCode;

        }



        /// <summary>
        /// Reports whether the node name ends with Ref and, if so, returns the name without those
        /// three characters through strObj, so CustomerRef gives Customer. strObj is reset first,
        /// so a non-Ref node leaves it empty, and the suffix test is case-sensitive.
        /// </summary>
        public bool isRefNode(XmlNode aNode, ref string strObj)
        {

            bool retCode = false;
            strObj = "";
            string strName = aNode.Name;

            if (strName.EndsWith("Ref")) {

                retCode = true;
                strObj = strName.Substring(0, strName.Length - 3);

            }

            return retCode;

        }

        /// <summary>
        /// Appends an ObjectRef element holding one XmlTag element to rNode, the same shape the Add
        /// request uses, filled from dh.GetNewColumnXmlTag. A null rNode adds nothing, and the new
        /// nodes are created from rNode's own document so they can be appended to it.
        /// </summary>
        public void addObjRefResp(System.Xml.XmlNode rNode, CustomFieldAPIDataHandler dh)
        {

            if (rNode == null)
                return;

            XmlDocument doc = rNode.OwnerDocument;
            XmlNode newNode = doc.CreateNode(XmlNodeType.Element, "ObjectRef", "");
            XmlNode aNode = null;

            aNode = newNode.OwnerDocument.CreateNode(XmlNodeType.Element, "XmlTag", "");
            aNode.InnerText = dh.GetNewColumnXmlTag();

            newNode.AppendChild(aNode);

            rNode.AppendChild(newNode);

        }

        //
        // This function will map the custom field object name to it's corresponding custom field table
        // Used when we don't have a DataHandler to get the CF table name

        internal static string GetCustomFieldTableName(string customFieldObjectName)
        {

            string returnName = string.Empty;

            // Matching is exact and case-sensitive; any object name not listed returns an empty
            // string.
            switch (customFieldObjectName) {

                case "ARInvoiceCF":
                    returnName = "acri_u";
                    break;

                case "JobCF":
                    returnName = "actr_u";
                    break;

                case "ClientCF":
                    returnName = "recc_u";
                    break;

                case "ProgressBillingCF":
                    returnName = "aiaf_u";
                    break;

                case "LoanDrawCF":
                    returnName = "lonf_u";
                    break;

                case "UnitaryBillingCF":
                    returnName = "untb_u";
                    break;

                case "APInvoiceCF":
                    returnName = "acpi_u";
                    break;

                case "VendorCF":
                    returnName = "actp_u";
                    break;

                case "EmployeeCF":
                    returnName = "empl_u";
                    break;

                case "PayrollRecordCF":
                    returnName = "payr_u";
                    break;

                case "PayrollCalculationCF":
                    returnName = "payd_u";
                    break;

                case "BudgetCF":
                    returnName = "budg_u";
                    break;

                case "ChangeOrderCF":
                    returnName = "prmc_u";
                    break;

                case "PurchaseOrderCF":
                    returnName = "pcho_u";
                    break;

                case "SubcontractCF":
                    returnName = "subc_u";
                    break;

                case "ProposalCF":
                    returnName = "prop_u";
                    break;

                case "UnitaryProposalCF":
                    returnName = "untp_u";
                    break;

                case "RequestForProposalCF":
                    returnName = "reqp_u";
                    break;

                case "RequestForInformationCF":
                    returnName = "reqi_u";
                    break;

                case "TransmittalCF":
                    returnName = "trnm_u";
                    break;

                case "SubmittalCF":
                    returnName = "subm_u";
                    break;

                case "PlanRecordCF":
                    returnName = "plnr_u";
                    break;

                case "DailyFieldReportCF":
                    returnName = "fldr_u";
                    break;

                case "PunchListCF":
                    returnName = "pchl_u";
                    break;

                case "CorespondenceCF":
                    returnName = "core_u";
                    break;

                case "EquipmentCF":
                    returnName = "eqpm_u";
                    break;

                case "PartCF":
                    returnName = "tkfp_u";
                    break;

                case "AssemblyCF":
                    returnName = "asse_u";
                    break;

                case "TakeoffCF":
                    returnName = "ptot_u";
                    break;

                case "ScheduleCF":
                    returnName = "sche_u";
                    break;

                case "WorkOrderCF":
                    returnName = "srvi_u";
                    break;

                case "InventoryCF":
                    returnName = "inva_u";
                    break;

            }

            return returnName;

        }

    }


}
