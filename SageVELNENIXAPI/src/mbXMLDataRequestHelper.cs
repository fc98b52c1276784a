/*
 * Translates between XML request and response elements and an mbAPIDataHandler record buffer.
 * Going out, getXMLFromDatahandler walks the handler's header fields and then each line table's
 * rows. It maps each field position to an XML tag through the field library, drops fields the
 * session cannot query, and converts dates and times. Coming in, processRqObj first loads an
 * existing record from the request's ObjectRef for modify, delete and query verbs;
 * fmtObjNode2DataHandler then writes each child element into the handler. Line elements go to
 * fmtLineNode2DH, which adds, locates or deletes a row, makes it the handler's CurrentLine and
 * then writes that row's fields the same way. Key arrays exchanged with the handler are read and
 * written here from index 1.
 */
using System;
using System.Xml;
using System.Reflection;
using ts = Sage.VELNENIX.API;
using Sage.Diagnostics;
using Sage.VELNENIX.StringUtilities;
using Sage.VELNENIX.DataAccess;
using ADODB;

namespace Sage.VELNENIX.API
{
    /// <summary>
    /// The class declares no fields; shared state comes from mbAPIGlobal (field library, session,
    /// controller) and from the data handler passed to each method.
    /// </summary>
    class mbXMLDataRequestHelper
    {
        /// <summary>
        /// Runs once before this type is first used, so mbAPIGlobal's constructor has executed
        /// before any method here calls its static helpers; the created instance is not kept.
        /// </summary>
        static mbXMLDataRequestHelper()
        {
            new mbAPIGlobal();
        }

        #region XML generation

        /// <param name="xmlCurrElem">Existing node in Xml doc</param>
        public System.Xml.XmlElement getXMLFromDatahandler(mbAPIDataHandler dh, XmlElement xmlCurrElem, string verb)
        {
            // The result is xmlCurrElem itself once everything has been appended, because
            // grandparentNode is assigned only at the end of the try block. Two flags record the
            // phase: fErrorSection1Field is true while a single field element is being built, and
            // fErrorSection2Index is true otherwise. The catch block uses them to choose between
            // rethrowing and returning.
            XmlElement grandparentNode = null;
            bool fErrorSection1Field = false;
            bool fErrorSection2Index = false;
            string tmpVal = string.Empty;
            bool skipLine = false;
            try
            {
                // Start in the index phase; each field build flips to the field phase and back
                // again.
                fErrorSection2Index = true;
                fErrorSection1Field = false;
                XmlElement lineElement, fldElement, keyElement;
                mbAPIFieldLibrary aFL;
                int fldNum;
                string xmlFldName = string.Empty;
                XmlDocument doc;

                tmpVal = string.Empty;

                skipLine = false;

                //Build Header Object Reference
                XmlElement objRefElem;
                XmlElement lineObjRefElem = null;
                bool hasAccess = false;
                
                // New elements are created from the owning document so they can be appended under
                // xmlCurrElem.
                doc = xmlCurrElem.OwnerDocument;
                objRefElem = (XmlElement)doc.CreateElement("ObjectRef");
                xmlCurrElem.AppendChild(objRefElem);
                // The header ObjectRef is filled from the handler's header key values and kept in
                // objRefElem, so each line's ObjectRef can later be compared against it.
                mbAPIGlobal.fmtObjRefNode(objRefElem, dh.getKeyVals(), (string)dh.HeaderTableName);

                //Build object attributes as Xml elements.
                aFL = mbAPIGlobal.GetFldLib();
                // The code treats a table's field library entries as consecutive, so header field
                // i uses entry fldNum + i; e.g. if the header table starts at entry 40, header
                // field 3 takes the XML tag and type of entry 43.
                fldNum = aFL.GetFirstTableIndex((string)dh.HeaderTableName);

                // Header fields are read by index from 0, and the same index offsets the library
                // entry.
                for (int i = 0; i <= dh.HeaderFieldCount - 1; i++)
                {
                    tmpVal = dh.get_HeaderData(i);
                    // Empty values produce no element at all, so blank fields are absent from the
                    // output rather than written as empty tags.
                    if (tmpVal != "")
                    {
                        // Tags are trimmed so that a padded but otherwise blank library entry
                        // counts as having no tag.
                        xmlFldName = aFL.XmlTag("", (fldNum + i)).Trim();
                        // Fields with no XML tag in the field library are not exposed and are
                        // skipped.
                        if (xmlFldName != "")
                        {
                            // Access is checked against the query permission on the table.field
                            // name whatever the verb, so a field the session cannot read is left
                            // out silently.
                            hasAccess = mbAPIGlobal.hasFldAccessWithDotName(mbAPIGlobal.GetSession(), dh.get_HeaderTableDotFieldName(i), "Qry");
                            if (hasAccess)
                            {
                                // Date and time values are converted from the stored format to XML
                                // format; a field gets at most one of the two conversions.
                                if (aFL.isDateType("", (fldNum + i)))
                                {
                                    tmpVal = mbAPIGlobal.fmtMBDate2XMLDate(tmpVal);
                                }
                                else if (aFL.isTimeType("", (fldNum + i)))
                                {
                                    tmpVal = mbAPIGlobal.fmtMBTime2XMLTime(tmpVal);
                                }

                                // Only for the query verb, the actrec status column is emitted
                                // under the tag JobStatus instead of its library tag; on the way
                                // in, fmtObjNode2DataHandler maps a JobStatus element on actrec to
                                // the JobStatusRef field.
                                if (dh.get_HeaderTableDotFieldName(i).ToLower() == "actrec.status" && verb == mbAPIGlobal.enum_VELNENIX_VERB.Qry)
                                {
                                    xmlFldName = "JobStatus";
                                }

                                fldElement = (XmlElement)doc.CreateElement(xmlFldName);
                                fErrorSection1Field = true;
                                fErrorSection2Index = false;
                                skipLine = false;

                                // A tag ending in Ref is written as a reference, with the value in
                                // an ObjectID child, e.g.
                                // <CustomerRef><ObjectID>value</ObjectID></CustomerRef>.
                                if (xmlFldName.EndsWith("Ref"))
                                {
                                    keyElement = (XmlElement)doc.CreateElement("ObjectID");
                                    keyElement.InnerText = tmpVal;
                                    fldElement.AppendChild(keyElement);
                                }
                                else
                                {
                                    if (xmlFldName == "JobStatus")
                                    {
                                        // For JobStatus, the stored status value is used as a
                                        // sysjob recnum; the jobsts column of that row is fetched
                                        // through the controller's connection and converted to a
                                        // number before it is written.
                                        tmpVal = Sage.VELNENIX.StringUtilities.MBString.Str_Num_Val(Sage.VELNENIX.DataAccess.MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection, "jobsts", "sysjob", tmpVal.ToString(), "recnum")).ToString();
                                    }

                                    fldElement.InnerText = tmpVal;
                                }

                                // Back to the index phase once the element is built; the append
                                // below runs outside the field phase.
                                fErrorSection2Index = true;
                                fErrorSection1Field = false;
                                xmlCurrElem.AppendChild(fldElement);
                            }
                        }
                    }
                }

                // Runs after every header field has been appended, so it sees the complete header
                // element before any line elements are added.
                mbAPIGlobal.removeKeyFieldFromXml(xmlCurrElem);
                string strObjName = string.Empty;
                string strVerb = string.Empty;

                //Build Lines
                for (int i = 0; i <= dh.LinesTableCount - 1; i++)
                {
                    // The line table name drives key lookup and field mapping, while the line
                    // object name becomes the element name of each row.
                    strObjName = dh.get_LinesTableName(i);
                    strVerb = dh.get_LinesObjectName(i);

                    // One element is written per row, in the handler's row order.
                    for (int j = 0; j <= dh.get_LinesRowCount(i) - 1; j++)
                    {
                        lineElement = (XmlElement)doc.CreateElement(strVerb);
                        xmlCurrElem.AppendChild(lineElement);
                        
                            // CurrentLine is 1-based, so row j is selected as j + 1 before
                            // getKeyVals(strObjName) reads that row's key.
                            dh.CurrentLine = j + 1;

                        //add object reference to line
                        if (!MiddleMan.IsUDFTableName(strObjName))
                        {
                            lineObjRefElem = (XmlElement)doc.CreateElement("ObjectRef");
                            lineElement.AppendChild(lineObjRefElem);
                            mbAPIGlobal.fmtObjRefNode(lineObjRefElem, dh.getKeyVals(strObjName), (string)strObjName);
                        }

                        //Build object attributes as Xml elements.
                        fldNum = aFL.GetFirstTableIndex(strObjName);

                        //Build object attributes as Xml elements.
                        for (int k = 0; k <= dh.get_LinesFieldCount(i) - 1; k++)
                        {
                            // get_LinesData addresses the value directly by table i, row j and
                            // field k, independent of CurrentLine.
                            tmpVal = dh.get_LinesData(i, j, k);
                            if (tmpVal != "")
                            {
                                xmlFldName = aFL.XmlTag("", (fldNum + k)).Trim();
                                if (xmlFldName != "")
                                {
                                    // Same query-permission filter as the header, applied to the
                                    // line table's table.field name.
                                    hasAccess = mbAPIGlobal.hasFldAccessWithDotName(mbAPIGlobal.GetSession(), dh.get_LinesTableDotFieldName(i, k), "Qry");
                                    if (hasAccess)
                                    {
                                        if (aFL.isDateType("", (fldNum + k)))
                                        {
                                            tmpVal = mbAPIGlobal.fmtMBDate2XMLDate(tmpVal);
                                        }
                                        else if (aFL.isTimeType("", (fldNum + k)))
                                        {
                                            tmpVal = mbAPIGlobal.fmtMBTime2XMLTime(tmpVal);
                                        }

                                        fldElement = (XmlElement)doc.CreateElement(xmlFldName);
                                        fErrorSection1Field = true;
                                        fErrorSection2Index = false;
                                        skipLine = false;

                                        //ref fields
                                        if (xmlFldName.EndsWith("Ref"))
                                        {
                                            keyElement = (XmlElement)doc.CreateElement("ObjectID");
                                            keyElement.InnerText = tmpVal;
                                            fldElement.AppendChild(keyElement);
                                        }
                                        else
                                        {
                                            fldElement.InnerText = tmpVal;
                                        }

                                        fErrorSection2Index = true;
                                        fErrorSection1Field = false;
                                        lineElement.AppendChild(fldElement);
                                    }
                                }
                            }
                        }

                        // Runs per row after that row's fields are appended, as it does for the
                        // header.
                        mbAPIGlobal.removeKeyFieldFromXml(lineElement);

                        //if line table is Attdtl or UDF, keep the parent key fld which is the Hdr ref
                        if (strObjName.ToLower() != "attdtl" && !MiddleMan.IsUDFTableName(strObjName))
                        {
                            // Both ObjectRef elements are complete at this point, which is why
                            // this runs after the line's reference and fields have been built.
                            mbAPIGlobal.removeHeaderKeyFromLineXml(objRefElem, lineObjRefElem);
                        }
                    }
                }

                aFL = null;

                grandparentNode = xmlCurrElem;
            }
            catch (System.Exception ex)
            {
                Sage.Diagnostics.Log.Exception(ex);

                // Apart from the rethrow, every outcome of this block ends with the method
                // returning null, because grandparentNode has not been assigned.
                if (!fErrorSection1Field && !fErrorSection2Index)
                {
                    throw ex;
                }
                else if (fErrorSection2Index)
                {
                    // An exception outside a field build abandons the whole element and returns
                    // null to the caller.
                    grandparentNode = null;
                    return grandparentNode;
                }
                else if (fErrorSection1Field | fErrorSection2Index)
                {
                    // An exception during a field build adjusts tmpVal and sets skipLine, then
                    // falls through to return grandparentNode, which is still null.
                    if (skipLine)
                    {
                        tmpVal = "";
                    }
                    else
                    {
                        tmpVal = mbAPIGlobal.fixStringData(tmpVal);
                    }

                    skipLine = true;
                }
            }

            return grandparentNode;
        }

        #endregion

        #region XmlReqNode -> DataHandler

        /// <summary>
        /// Parses oNode. Sets values in dh.  This fx should handle all xmlRqstNode to Datahandler translations.
        /// </summary>
        /// <param name="oNode"></param>
        /// <param name="strObj"></param>
        /// <param name="dh"></param>
        public int processRqObj(XmlNode oNode,
                                string strObj,
                                string strVerb,
                                ref mbAPIDataHandler dh,
                                mbAPIErrorHandler errHandler)
        {
            // Returns 0 on success or an error code that is also recorded in errHandler; verbs not
            // listed below return 0 and change dh only through the ObjectRef read.
            int retVal = 0;
            XmlNode objNode;

            #region Read ObjectRef node
            // For these verbs the request may name an existing record; reading it into dh first
            // means that any fields written afterwards land on that record's values.
            if (strVerb == mbAPIGlobal.enum_VELNENIX_VERB.Mod
                || strVerb == mbAPIGlobal.enum_VELNENIX_VERB.ModWithTaxability
                || strVerb == mbAPIGlobal.enum_VELNENIX_VERB.ModWithCustomPayTypes
                || strVerb == mbAPIGlobal.enum_VELNENIX_VERB.ModWithCustomJobStatus
                || strVerb == mbAPIGlobal.enum_VELNENIX_VERB.Del
                || strVerb == mbAPIGlobal.enum_VELNENIX_VERB.Qry
                || strVerb == mbAPIGlobal.enum_VELNENIX_VERB.QryWithCustomJobStatus)
            {
                objNode = oNode.SelectSingleNode("./ObjectRef");
                // A missing ObjectRef is not an error here; processing continues with dh as passed
                // in.
                if (objNode != null)
                {
                    if (!readDHFromObjRefNode(objNode, dh, strObj))
                    {
                        // 12802 is returned when the ObjectRef does not fit the object or when the
                        // read through it fails.
                        retVal = 12802;
                        errHandler.SetError(retVal);
                        return retVal;
                    }
                }
            }
            #endregion

            // Del and Qry end after the ObjectRef read; only the add and modify variants write
            // request fields into dh.
            switch (strVerb)
            {
                case mbAPIGlobal.enum_VELNENIX_VERB.Add:
                case mbAPIGlobal.enum_VELNENIX_VERB.Mod:
                case mbAPIGlobal.enum_VELNENIX_VERB.AddNext:
                case mbAPIGlobal.enum_VELNENIX_VERB.AddWithWarning:
                case mbAPIGlobal.enum_VELNENIX_VERB.AddWithTaxability:
                case mbAPIGlobal.enum_VELNENIX_VERB.ModWithTaxability:
                case mbAPIGlobal.enum_VELNENIX_VERB.AddWithCustomPayTypes:
                case mbAPIGlobal.enum_VELNENIX_VERB.ModWithCustomPayTypes:
                case mbAPIGlobal.enum_VELNENIX_VERB.AddWithCustomJobStatus:
                case mbAPIGlobal.enum_VELNENIX_VERB.ModWithCustomJobStatus:
                case mbAPIGlobal.enum_VELNENIX_VERB.AddNextWithCustomJobStatus:

                    {
                        // dh is passed by ref all the way down, because fmtLineNode2DH and the key
                        // helpers take it by ref too.
                        retVal = fmtObjNode2DataHandler(oNode,
                                                        strObj,
                                                        strVerb,
                                                        ref dh,
                                                        errHandler);
                        break;
                    }

            }
            return retVal;
        }


        /// <summary>
        /// Formats an Xml Object node into a Sage DataHandler object.  
        /// </summary>
        /// <param name="oNode">Xml node containing fields/values for an object.  Generally this has come from an XML
        /// request.</param>
        /// <param name="strObj">Xml object name for which we are formatting a Datahandler object. (e.g. "Customer" )</param>
        /// <param name="strVerb">API verb for which this Datahandler object will be used.</param>
        /// <param name="dh">Output param.  The datahandler object.</param>
        /// <param name="errHandler">Tracks errors in Xml node.</param>
        public int fmtObjNode2DataHandler(XmlNode oNode,
                                          string strObj,
                                          string strVerb,
                                          ref mbAPIDataHandler dh,
                                          mbAPIErrorHandler errHandler)
        {
            // Walks the direct element children of oNode once, in document order; text, comment
            // and other node types are skipped. The first failing line node or access check stops
            // the walk and returns its code; otherwise the result is 0.
            int iRetVal = -1;
            mbAPIFieldLibrary aFL = mbAPIGlobal.GetFldLib();
            string fldKey = string.Empty;
            // tableName is the database table for the XML object, and every element name below is
            // resolved against it.
            string tableName = aFL.Table(strObj);
            XmlNode cNode = null;
            string cNodeName = string.Empty;
            string cTbl_FldKey = string.Empty;
            string cFldVal = string.Empty;
            bool fAccess = false;
            // The count is taken once, since the walk does not change oNode's children.
            int i_childNodeCount = oNode.ChildNodes.Count;
            string lineVerb = string.Empty;
            string lineObj = string.Empty;
            XmlNode objRefNode = null;
            for (int i = 0; i <= i_childNodeCount - 1; i++)
            {
                cNode = oNode.ChildNodes.Item(i);
                if (cNode.NodeType == System.Xml.XmlNodeType.Element)
                {
                    bool flagPaytype = false;
                    bool flagJobPayType = false;

                    cNodeName = cNode.Name;

                    // A PayType element on fdrpln or dlypyr, or a JobStatus element on actrec,
                    // holds a plain value but is stored in a reference field. These flags route it
                    // to PayTypeRef or JobStatusRef, and stop PayType from being read as a line
                    // node.
                    if (cNodeName == "PayType")
                    {
                        if (tableName == "fdrpln" || tableName == "dlypyr")
                        {
                            flagPaytype = true;
                        }
                    }

                    if (cNodeName == "JobStatus" && tableName == "actrec")
                    {
                        flagJobPayType = true;
                    }
                    // Is this a Line ?
                    if (isLineNode(cNode, ref lineObj, ref lineVerb) && flagPaytype == false)
                    {
                        iRetVal = fmtLineNode2DH(cNode,
                                                 lineObj,
                                                 lineVerb,
                                                 ref dh,
                                                 errHandler);
                        // A line failure is recorded with the line object's name and skips the
                        // rest of the parent node.
                        if (iRetVal != 0)
                        {
                            errHandler.SetError(iRetVal, lineObj);
                            return iRetVal;
                        }
                    }
                    else
                    {
                        //Can the user read/write this line?
                        fAccess = mbAPIGlobal.hasFldAccess(mbAPIGlobal.GetSession(), strObj, cNodeName, strVerb);
                        // The check uses the request verb, so an element the session may read but
                        // not write under this verb fails with 12803, naming both object and
                        // element.
                        if (!fAccess)
                        {
                            iRetVal = 12803;
                            errHandler.SetError(iRetVal, (strObj + " " + cNodeName));
                            return iRetVal;
                        }

                        // Example: a PayType element on fdrpln is stored in whatever field the
                        // library maps PayTypeRef to, not in a field looked up as PayType.
                        if (flagPaytype)
                        {
                            cTbl_FldKey = aFL.field("PayTypeRef", tableName);
                        }
                        else if (flagJobPayType)
                        {
                            cTbl_FldKey = aFL.field("JobStatusRef", tableName);
                        }
                        else
                        {
                            cTbl_FldKey = aFL.field(cNodeName, tableName);
                        }

                        // The non-short-circuit OR evaluates isRefNode in every case, which
                        // overwrites cFldVal with the name before Ref; the value actually stored
                        // is set further down.
                        if (isRefNode(cNode, ref cFldVal) | flagPaytype | flagJobPayType)
                        {
                            //ObjectRef nodes should be read from the datahandler file, if the dh file has keys available
                            if (cNodeName == "ObjectRef")
                            {
                                switch (strVerb)
                                {
                                    case mbAPIGlobal.enum_VELNENIX_VERB.Add:
                                    case mbAPIGlobal.enum_VELNENIX_VERB.AddNext:
                                    case mbAPIGlobal.enum_VELNENIX_VERB.AddWithWarning:
                                    case mbAPIGlobal.enum_VELNENIX_VERB.AddWithTaxability:
                                    case mbAPIGlobal.enum_VELNENIX_VERB.AddWithCustomPayTypes:
                                    case mbAPIGlobal.enum_VELNENIX_VERB.AddWithCustomJobStatus:
                                    case mbAPIGlobal.enum_VELNENIX_VERB.AddNextWithCustomJobStatus:

                                        this.putObjRef2DH(cNode, tableName, ref dh);
                                        break;
                                    default:
                                        break;
                                }
                            }
                            else
                            {
                                // Reference elements whose name has no field in this table are
                                // dropped without error.
                                if (cTbl_FldKey.Trim().Length > 0)
                                {
                                    if (flagPaytype || flagJobPayType)
                                    {
                                            cFldVal = cNode.InnerText;
                                            // PayType and JobStatus values are taken from the
                                            // element's own text, with no ObjectID wrapper.
                                            mbAPIGlobal.putDHField(tableName, cTbl_FldKey, cFldVal, dh);
                                    }
                                    else
                                    {
                                        // Ordinary references carry their value in an ObjectID
                                        // child; a reference without one leaves the field
                                        // untouched.
                                        objRefNode = cNode.SelectSingleNode("ObjectID");
                                        if (objRefNode != null)
                                        {
                                            cFldVal = objRefNode.InnerText;
                                            mbAPIGlobal.putDHField(tableName, cTbl_FldKey, cFldVal, dh);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Color-type fields ignore the request value and are set to the fixed
                            // value Blue.
                            if (!(aFL.isColorType((tableName + "." + cTbl_FldKey))))
                            {
                                // All other elements store their inner text unchanged at this
                                // level.
                                cFldVal = cNode.InnerText;
                                mbAPIGlobal.putDHField(tableName, cTbl_FldKey, cFldVal, dh);
                            }
                            else
                            {
                                cFldVal = "Blue";
                                mbAPIGlobal.putDHField(tableName, cTbl_FldKey, cFldVal, dh);
                            }
                        }
                    }
                }
            }
            iRetVal = 0;
            return iRetVal;
        }

        /// <summary>
        /// Formats an Xml LineObject node into the Sage Datahandler format.  
        /// </summary>
        /// <param name="node">Xml node containing the object node to be parsed.</param>
        /// <param name="strLineObj">Line Object name as defined in fieldlibrary.lib (e.g. "SalesInvoiceLine", 
        /// not "SalesInvoice.SalesInvoiceLine"</param>
        /// <param name="strLineVerb">For the Xml node being formatted, this is the function to be performed on it.
        /// e.g. Add For XmlRqst of "InvoiceLine" means to Add that line during a Save action</param>
        /// <param name="dh">Resulting datahandler object.</param>
        /// <param name="errHandler">Error Collector</param>
        public int fmtLineNode2DH(XmlNode node, string strLineObj, string strLineVerb,
            ref mbAPIDataHandler dh, mbAPIErrorHandler errHandler)
        {
            // Add creates a new row and fills its implied keys before its fields; Mod,
            // ModWithCustomPayTypes and Del locate an existing row by the keys in the line's
            // ObjectRef. The result is 12805 when that row cannot be found, and otherwise the
            // result of formatting the node's fields. Any other line verb does nothing and returns
            // 0.
            string[] impliedKeys;
            int iRetVal = 0;
            string[] impliedKeyDefs = new string[0];
            string tbl = mbAPIGlobal.GetFldLib().Table(strLineObj);
            int ss, kt;
            int newLine = 0;
            XmlNode refNode;
            int row = 0;

            if (strLineVerb == mbAPIGlobal.enum_VELNENIX_VERB.Add)
            {
                //Need to create a new line in Datahandler and fill the implied keys, since they're not 
                //directly accessible in the object.
                while (true)
                {
                    // The loop runs once for most tables. For attdtl it runs twice: first it adds
                    // and fills an attdtl row, then it switches tbl to atchmt and adds a row
                    // there, so the same node is written into both tables.
                    dh.AddLines(tbl, 1, true);
                    // The new row is the last one, so the row count is its 1-based number; it
                    // becomes CurrentLine for the key and field writes that follow.
                    newLine = dh.getLinesRowCount(tbl);
                    dh.CurrentLine = newLine;
                    impliedKeys = dh.getKeyVals(tbl);
                    if (string.Compare(tbl.ToLower(), "routin") == 0)
                    {
                        // Routing puts the header's first field value in slot 1, then shortens the
                        // array by one; e.g. a four-element key array (indexes 0 to 3) is copied
                        // into three elements, keeping indexes 0 to 2 and dropping 3.
                        impliedKeys[1] = dh.get_HeaderData(0);
                        string[] arr1 = new string[impliedKeys.GetUpperBound(0)];   //For routing
                        if (impliedKeys != null)
                        {
                            System.Array.Copy(impliedKeys, arr1, Math.Min(impliedKeys.Length, arr1.Length));
                        }
                        impliedKeys = arr1;
                    }
                    else
                    {
                        // Other tables get their implied key values from the handler, which
                        // receives the array by ref and so may replace it.
                        dh.bldImplicitLinesKeys(tbl, ref impliedKeys);          //Implied keys
                    }

                    // There is an exception here for attdtl.  In addition to its explicit keys, it has 3 implicit keys, which are really UDT values set in Atchmt
                    if (tbl != "attdtl")
                    {
                        break;
                    }

                    // For attdtl, keys and fields are written while the attdtl row is current,
                    // before tbl switches to atchmt.
                    putImplictLinesKeys2DH(tbl, ref dh, impliedKeys);
                    iRetVal = fmtObjNode2DataHandler(node, strLineObj, strLineVerb, ref dh, errHandler);
                    tbl = "atchmt";
                }


                // Applies to the final table: the original one, or atchmt when the request line
                // was attdtl.
                putImplictLinesKeys2DH(tbl, ref dh, impliedKeys);
                iRetVal = fmtObjNode2DataHandler(node, strLineObj, strLineVerb, ref dh, errHandler);
                impliedKeyDefs = new string[1];
                // These are the query key definitions for the new row; an upper bound above 0
                // means there is at least one definition past slot 0.
                impliedKeyDefs = dh.bldLinesQryKeys(tbl);

                if (impliedKeyDefs.GetUpperBound(0) > 0)
                {
                    kt = dh.findLineTable(tbl);
                    // A findKeyset result of 0 means no matching keyset exists yet, so a new one
                    // is added; otherwise the existing keyset's count is raised, so a repeated
                    // keyset is counted rather than stored twice.
                    ss = dh.findKeyset(tbl, ref impliedKeyDefs);
                    if (ss == 0)
                    {
                        dh.addKeyset(kt, impliedKeyDefs);
                    }
                    else
                    {
                        dh.incrementKeysetCount(kt, ss);
                    }
                }
            }
            else if (strLineVerb == mbAPIGlobal.enum_VELNENIX_VERB.Mod || strLineVerb == mbAPIGlobal.enum_VELNENIX_VERB.ModWithCustomPayTypes || strLineVerb == mbAPIGlobal.enum_VELNENIX_VERB.Del)
            {
                // UDF line tables are not located by key; their fields go to whatever row is
                // current in dh.
                if (!MiddleMan.IsUDFTableName(tbl))
                {
                    refNode = node.SelectSingleNode("ObjectRef");
                    // Keys come from the line's own ObjectRef element; objRefNode2Keys yields null
                    // when there is none.
                    impliedKeys = objRefNode2Keys(refNode, tbl);
                    if (string.Compare(tbl.ToLower(), "routin") == 0)
                    {
                        // A routing line needs an ObjectRef; without one it cannot be matched, and
                        // 12805 is returned.
                        if (impliedKeys == null)
                        {
                            return 12805;
                        }
                        impliedKeys[1] = dh.get_HeaderData(0);
                        string[] arr1 = new string[impliedKeys.GetUpperBound(0)];   //For routing
                        if (impliedKeys != null)
                        {
                            System.Array.Copy(impliedKeys, arr1, Math.Min(impliedKeys.Length, arr1.Length));
                        }
                        impliedKeys = arr1;
                    }
                    else
                    {
                        dh.bldImplicitLinesKeys(tbl, ref impliedKeys);          //Implied keys
                    }

                    // Row numbers are 1-based, so 0 means no row has these key values.
                    row = dh.findLinesRowByKeyVals(tbl, impliedKeys);
                    if (row == 0)
                    {
                        return 12805;
                    }

                    // Delete only marks the row in the line table; the request's fields are not
                    // applied.
                    if (strLineVerb == mbAPIGlobal.enum_VELNENIX_VERB.Del)
                    {
                        dh.setRowDeleted(dh.findLineTable(tbl), row);
                        return 0;
                    }
                    // Makes the found row current so that the field writes below modify it.
                    dh.CurrentLine = row;
                }
                iRetVal = fmtObjNode2DataHandler(node, strLineObj, strLineVerb, ref dh, errHandler);
            }

            return iRetVal;
        }

        /// <summary>
        /// Writes an ObjectRef element's key values into the handler's key fields for strTbl and
        /// marks each written field as modified. Slots run from 1 to the smaller of the two arrays'
        /// upper bounds, and null or empty values are skipped, so a partial ObjectRef sets only the
        /// keys it names. Returns 0, or -3 at the first field putDHField rejects; keys written
        /// before that stay written.
        /// </summary>
        public int putObjRef2DH(XmlNode node,
            string strTbl,
            ref mbAPIDataHandler dh)
        {
            int iRetVal = 0;
            string[] tblRef = new string[1];
            tblRef = objRefNode2Keys(node, strTbl);
            string[] tblDefs = new string[1];
            tblDefs = Sage.VELNENIX.API.mbAPIGlobal.GetFldLib().KeyFieldDef(strTbl);
            int j_max = tblRef.GetUpperBound(0);
            // Example: request keys with upper bound 3 against a definition with upper bound 2
            // write only slots 1 and 2.
            if (j_max > tblDefs.GetUpperBound(0))
            {
                j_max = tblDefs.GetUpperBound(0);
            }
            for (int j = 1; j <= j_max; j++)
            {
                if (tblRef[j] != null)
                {
                    if (tblRef[j].Length > 0)
                    {
                        if (!mbAPIGlobal.putDHField(strTbl, tblDefs[j], tblRef[j], dh, false, true))
                        {
                            iRetVal = -3;
                            break;
                        }
                        // The modified flag is keyed by the table and field names joined with a
                        // dot.
                        dh.setFieldModified((strTbl + ("." + tblDefs[j])));
                    }
                }
            }

            return iRetVal;
        }

        /// <summary>
        /// Reads the objRef part of an Xml object node and formats it into a string array for populating a 
        /// Datahandler.
        /// </summary>
        /// <param name="tnode">The objRef node itself.</param>
        /// <param name="strTbl">The table of the object, whose key fields are read.</param>
        public string[] objRefNode2Keys(XmlNode tnode, string strTbl)
        {
            // Returns an array shaped like the table's key definition. Slot i holds the text of
            // the child element whose library field equals key i; child order does not matter,
            // unmatched children are ignored, and keys with no matching child stay null. Returns
            // null when the node is missing or is not an ObjectRef.
            string[] tAr = new string[1];
            string s1;
            string s2;

            if (tnode == null)
            {
                return null;
            }
            if (tnode.Name != "ObjectRef")
            {
                return null;
            }
            string[] keys = mbAPIGlobal.GetFldLib().KeyFieldDef(strTbl);
            tAr = new string[(keys.GetUpperBound(0) + 1)];
            s1 = string.Empty;
            s2 = string.Empty;
            XmlNodeList childNodes = tnode.ChildNodes;
            foreach (XmlNode cn in childNodes)
            {
                if (cn.NodeType == System.Xml.XmlNodeType.Element)
                {
                    s1 = cn.Name;
                    s2 = Sage.VELNENIX.API.mbAPIGlobal.GetFldLib().field(s1, strTbl);

                    //Get value of keyfield, if any, and set it to the tAr value
                    if (s2.Length > 0)
                    {
                        // Slot 0 of the key definition is never matched; the search starts at 1
                        // and stops at the first key that matches.
                        for (int i = 1; i <= keys.GetUpperBound(0); i++)
                        {
                            if (keys[i] == s2)
                            {
                                // Date keys are converted from XML to the stored format; all other
                                // values, including times, are copied as sent.
                                if (mbAPIGlobal.GetFldLib().isDateType(strTbl + "." + s2))
                                {
                                    tAr[i] = mbAPIGlobal.fmtXMLDate2MBDate(cn.InnerText);
                                    break;
                                }
                                else
                                {
                                    tAr[i] = cn.InnerText;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            return tAr;
        }

        /// <summary>
        /// Reads an Object reference node to see if refers to an object with a datahandler memory file.  If so 
        /// reads that into dh.
        /// </summary>
        /// <param name="tnode">The objRef node itself.</param>
        /// <param name="strObj">The object type to be read, e.g. "Customer"</param>
        /// <returns>True if dh read is possible/successful.</returns>
        public bool readDHFromObjRefNode(XmlNode tnode,
                                         mbAPIDataHandler dh,
                                         string strObj)
        {
            // Unlike objRefNode2Keys, the children here must follow key order: the nth element
            // child must map to key n, or the method returns false. Reading stops at the first
            // blank value or once the key count is reached, and the collected keys go to
            // ReadByObjRef, whose result is returned.
            bool retVal = false;
            string[] tAr;
            string s1;
            string s2;
            string s3;
            

            //If this is the wrong object type, don't bother to read the node.
            if (tnode.ParentNode.Name.Substring(0, Math.Min(tnode.ParentNode.Name.Length, strObj.Length)) != strObj)
            {
                return retVal;
            }
            if (tnode.Name != "ObjectRef")
            {
                return retVal;
            }

            int i_childNodeCount = tnode.ChildNodes.Count;
            // An empty ObjectRef reads nothing and returns false.
            if (i_childNodeCount < 1)
            {
                return retVal;
            }
            string tbl = mbAPIGlobal.GetFldLib().Table(strObj);
            string[] keys = mbAPIGlobal.GetFldLib().KeyFieldDef(tbl);
            // The array is sized by child count rather than key count; index 0 stays empty and i
            // counts only element children.
            tAr = new string[(i_childNodeCount + 1)];
            s1 = string.Empty;
            s2 = string.Empty;
            s3 = string.Empty;
            int i = 0;
            XmlNodeList childNodes = tnode.ChildNodes;
            foreach (XmlNode cn in childNodes)
            {
                if (cn.NodeType == System.Xml.XmlNodeType.Element)
                {
                    i = (i + 1);
                    // Element children beyond the number of defined keys are ignored.
                    if (i > keys.GetUpperBound(0))
                    {
                        break;
                    }
                    s1 = cn.Name;
                    s2 = Sage.VELNENIX.API.mbAPIGlobal.GetFldLib().field(s1, tbl);
                    if (s2 != keys[i])
                    {
                        return retVal;
                    }
                    s3 = cn.InnerText;
                    // A blank key ends the list; the remaining slots stay null and the read uses
                    // the keys gathered so far.
                    if (s3.Trim().Length == 0)
                    {
                        break;
                    }
                    if (mbAPIGlobal.GetFldLib().isDateType((tbl + ("." + s2))))
                    {
                        s3 = mbAPIGlobal.fmtXMLDate2MBDate(s3);
                    }
                    else if (mbAPIGlobal.GetFldLib().isTimeType((tbl + ("." + s2))))
                    {
                        s3 = mbAPIGlobal.fmtXMLTime2MBTime(s3);
                    }

                    //Put quotes around ASCII type fields.
                    s3 = mbAPIGlobal.fmtSqlValue(s3, tbl, s2);
                    tAr[i] = s3;
                }
            }

            // ReadByObjRef receives the array by ref, and its boolean result becomes the return
            // value.
            retVal = dh.ReadByObjRef(ref tAr);

            return retVal;
        }

        /// <summary>
        /// This function completes the values array for line objects which don't have their keys in the 
        /// XML request blocks.  Returns true if items were filled.
        /// </summary>
        /// <param name="strLineTbl"></param>
        /// <param name="dh"></param>
        /// <param name="strVals"></param>
        public bool putImplictLinesKeys2DH(string strLineTbl, ref mbAPIDataHandler dh, string[] strVals)
        {
            // Returns false without writing anything when dh is null or strVals has no slot past
            // 0. Otherwise it writes slots 1 up to the smaller upper bound and returns true, even
            // when there are fewer definitions than values.
            if (dh == null)
            {
                return false;
            }
            if (strVals.GetUpperBound(0) < 1)
            {
                return false;
            }

            string[] strDefs = dh.bldImplicitLinesDefs(strLineTbl);
            int j_max = strVals.GetUpperBound(0);
            if (j_max > strDefs.GetUpperBound(0))
            {
                j_max = strDefs.GetUpperBound(0);
            }
            for (int j = 1; j <= j_max; j++)
            {
                    // Each value is written with putDHField's default arguments, and its result is
                    // not checked, unlike in putObjRef2DH.
                    mbAPIGlobal.putDHField(strLineTbl,strDefs[j], strVals[j], dh);
            }
            return true;
        }

        /// <summary>
        /// Returns true if the node is a reference node, e.g. Customer (vs. Customer Ref)
        /// </summary>
        /// <param name="aNode"></param>
        /// <param name="strObj">whatever precedes the "Ref" (e.g. "Item" in "ItemRef") </param>
        public bool isRefNode(XmlNode aNode, ref string strObj)
        {
            // Example: ItemRef returns true with strObj set to Item, while Item returns false with
            // strObj empty; strObj is cleared first, so callers do not see a value left over from
            // an earlier call.
            bool retval = false;
            strObj = "";
            string sNdName = aNode.Name;
            if (sNdName.EndsWith("Ref"))
            {
                retval = true;
                strObj = sNdName.Substring(0, (sNdName.Length - 3));
            }

            return retval;
        }

        /// <summary>
        /// Determines if node is a line object.  Ref will be True if it is.  strObj will be set to the Xml object name
        /// whose name is associated with that node. (e.g. if aNode represents an InvoiceLine node then strObj = "InvoiceLine") 
        /// and strVerb will be set to the appropriate token (e.g. if aNode = <"BillItemAdd">  then strVerb will be set to "add"
        /// i.e. "BillItem" is the Xml Object, "Add" is the verb.
        /// </summary>
        /// <param name="aNode"></param>
        /// <param name="strObj"></param>
        /// <param name="strVerb"></param>
        /// <returns>True if aNode is name is found in the list of fieldLibrary.lib:XMLTags and ends 
        /// with "Add", "Mod"</returns>
        public bool isLineNode(XmlNode aNode, ref string strObj, ref string strVerb)
        {
            // Reference elements are not lines. The verb is the AddNext suffix if present,
            // otherwise the last three characters, and the rest of the name must be a line object
            // in the field library. E.g. SalesInvoiceLineAdd gives Add and SalesInvoiceLine when
            // that is a line object. A name shorter than three characters becomes the verb
            // entirely, leaving an empty object name.
            bool retval = false;
            strObj = "";
            strVerb = "";

            if (aNode == null)
                return retval;
            if (isRefNode(aNode, ref strObj))
                return retval;

            string sNdName = aNode.Name;

            //Must be an AddNext for attdtl
            if (sNdName.EndsWith(mbAPIGlobal.enum_VELNENIX_VERB.AddNext))
            {
                strVerb = mbAPIGlobal.enum_VELNENIX_VERB.AddNext;
                sNdName = sNdName.Substring(0, (sNdName.Length - 7));
            }
            else
            {
                strVerb = sNdName.Substring((sNdName.Length - Math.Min(sNdName.Length, 3)));
                sNdName = sNdName.Substring(0, (sNdName.Length - Math.Min(sNdName.Length, 3)));
            }

            // When the suffix is not a handler verb, strVerb is cleared, so the caller gets both
            // outputs empty.
            if (!mbAPIGlobal.isDHVerb(strVerb))
            {
                strVerb = "";
                return retval;
            }

            // strObj is set only for a recognized line object; otherwise false is returned while
            // strVerb still holds the verb.
            if (mbAPIGlobal.GetFldLib().isLineTblObj(sNdName))
            {
                retval = true;
                strObj = sNdName;
            }

            return retval;
        }

        public void addObjRefResp(XmlNode rNode, mbAPIDataHandler dh)
        {
            // Adds an ObjectRef to a response node from dh.getObjVals() and the header table name;
            // a null response node is ignored.
            if (rNode == null)
            {
                return;
            }
            XmlDocument oxDoc = rNode.OwnerDocument;
            // Created through rNode's owner document, with an empty namespace, so that it can be
            // appended under rNode.
            XmlNode newNode = oxDoc.CreateNode(XmlNodeType.Element, "ObjectRef", "");
            mbAPIGlobal.fmtObjRefNode(newNode, dh.getObjVals(), dh.HeaderTableName);
            rNode.AppendChild(newNode);
        }
        #endregion
    }
}
