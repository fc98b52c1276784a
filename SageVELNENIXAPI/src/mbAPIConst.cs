/*
 * Gathers the fixed strings and codes of the XML API in one place. These cover the success code
 * and status words, and the root, request, response and session tag names for both the MBXML
 * message family and the CFXML custom-field family. They also cover the custom-field request tags,
 * the request verbs, message-set and error attribute names, and the namespace values used when
 * building XML schemas. The class holds no state, and its only code is its static constructor.
 */
namespace Sage.VELNENIX.API
{
    //Description: This file contains all public constants required by the MBAAPI
    internal class mbAPIConst
    {

        public const int nMBAPI_OK = 0; //its 0 if successful
        public const string strMsgError = "Error";
        public const string strMsgOK = "OK";
        public const string strSuperUserAcctName = "SUPERVISOR";

        //----------------------------------------------------------------------
        //Constants below define verbs, actions, messages etc: meanings can be found in the XML API spec.
        public const string strMBRootName = "MBXML";
        /// <summary>
        /// Request and response wrapper tags differ only in the Rq/Rs suffix. The CFXML tags below
        /// mirror them for custom-field messages.
        /// </summary>
        public const string strMsgRqTagName = "MBXMLMsgsRq";
        public const string strMsgRsTagName = "MBXMLMsgsRs";
        public const string CustomFieldRootName = "CFXML";
        public const string CustomFieldMsgRqTagName = "CFXMLMsgsRq";
        public const string CustomFieldMsgRsTagName = "CFXMLMsgsRs";

        /// <summary>
        /// Session request and response tags, paired with the same Rq/Rs suffixes as the message
        /// tags.
        /// </summary>
        public const string strMsgLoginTagName = "MBXMLSessionRq";
        public const string strMsgRsLoginTagName = "MBXMLSessionRs";

        public const string CustomFieldMsgLoginTagName = "CFXMLSessionRq";
        public const string CustomFieldMsgRsLoginTagName = "CFXMLSessionRs";
        
        public const string strMsgCompanyTagName = "Company";
        public const string strMsgUserTagName = "User";
        public const string strMsgPasswordTagName = "Password";
        public const string strMsgSQLRun = "SQLRun";
        public const string strMsgSQLRunRq = "SQLRunRq";
        public const string strMsgSQLTagName = "SQL";
        public const string strMsgCompanyNamesGet = "CompanyNamesGet";
        public const string strMsgCompanyNamesGetRq = "CompanyNamesGetRq";
        public const string strMsgArchiveCompanyNamesGetRq = "ArchiveCompanyNamesGetRq";

        public const string strMBXMLRefIDTag = "ObjectID";
        public const string strMBXMLObjRefTag = "ObjectRef";

        //--------------------------------------------------------
        //CustomField Request Tags
        public const string strCustomFieldXMLObjTag = "XmlTag";
        /// <summary>
        /// Element names that describe a custom field, covering its name, type, limits and entry
        /// options.
        /// </summary>
        public const string strCustomFieldName = "FieldName";
        public const string strCustomFieldDescription = "FieldDescription";
        public const string strCustomFieldType = "FieldType";
        public const string strCustomFieldCharacterLength = "CharacterLength";
        public const string strCustomFieldDecimalPlaces = "DecimalPlaces";
        public const string strCustomFieldMaximumValue = "MaximumValue";
        public const string strCustomFieldMinimumValue = "MinimumValue";
        public const string strCustomFieldLockAfterAdd = "LockAfterAdd";
        public const string strCustomFieldEntryPrompt = "EntryPrompt";
        public const string strCustomFieldCreatedBy = "CreatedBy";

        //-------------------------------------------------------- 
        public const string strRqVerbAdd = "Add";
        /// <summary>
        /// JobHandler compares Add, AddNext, Mod and the CustomJobStatus verbs as literal strings
        /// rather than through these constants, so changing a value here does not change those
        /// checks.
        /// </summary>
        public const string strRqVerbAddNext = "AddNext";
        public const string strRqVerbAddWithWarning = "AddWithWarning";
        public const string strRqVerbAddWithTaxability = "AddWithTaxability";
        public const string strRqVerbAddWithCustomPayTypes = "AddWithCustomPayTypes";
        public const string strRqVerbAddWithCustomJobStatus = "AddWithCustomJobStatus";
        public const string strRqVerbAddNextWithCustomJobStatus = "AddNextWithCustomJobStatus";
        public const string strRqVerbMod = "Mod";
        public const string strRqVerbModWithTaxability = "ModWithTaxability";
        public const string strRqVerbModWithCustomPayTypes = "ModWithCustomPayTypes";
        public const string strRqVerbModWithCustomJobStatus = "ModWithCustomJobStatus";
        public const string strRqVerbDel = "Del";
        public const string strRqVerbQry = "Qry";
        public const string strRqVerbQryWithCustomJobStatus = "QryWithCustomJobStatus";
        public const string strRqVerbRun = "Run";
        public const string strRqVerbGet = "Get";

        /// <summary>
        /// Attribute names for a message set and its requests, with continueOnError as the named
        /// value of the onError attribute.
        /// </summary>
        public const string strMsgSetAttrName = "messageSetID";
        public const string strRqIDAttrName = "requestID";
        public const string strMsgSetOnErrorAttrName = "onError";
        public const string strMsgSetOnErrorAttrContinueValue = "continueOnError";

        /// <summary>
        /// The error element, plus the attribute names that carry a status's code, severity and
        /// message.
        /// </summary>
        public const string strMsgErrorTagName = "Error";
        public const string strStatusCodeAttrName = "statusCode";
        public const string strStatusSeverityAttrName = "statusSeverity";
        public const string strStatusMessageAttrName = "statusMessage";

        //Used for building xml
        public const string strAttrXmlns = "xmlns:xs";
        /// <summary>
        /// strAttrXmlnsValue is the standard W3C XML Schema namespace bound to the xs prefix; the
        /// api prefix pairs with the target namespace value.
        /// </summary>
        public const string strAttrXmlnsApi = "xmlns:api";
        public const string strAttrTargetNameSpace = "targetNamespace";
        public const string strAttrXmlnsValue = "http://www.w3.org/2001/XMLSchema";
        public const string strAttrTargetNameSpaceValue = "http://xmlapi.example/api";
        public const string strPrefixApinms = "api";

        /// <summary>
        /// Object names for the invoice, payment, cash receipt and general ledger transaction
        /// types.
        /// </summary>
        public const string strARInvoiceName = "ARInvoice";
        public const string strAPInvoiceName = "APInvoice";
        public const string strAPInvoicePaymentName = "APInvoicePay";
        public const string strCashReceiptName = "CashReceipt";
        public const string strGLSourceTransactioneName = "GeneralLedger";
        public const string strGLSourceLaborTransactioneName = "GeneralLedgerPayroll";


        /// <summary>
        /// Custom-field counterparts of the target namespace and api prefix above.
        /// </summary>
        public const string cfAttrTargetNameSpaceValue = "http://xmlapi.example/cfapi";
        public const string cfPrefixApinms = "cfapi";

        /// <summary>
        /// Runs once on first use of the type and constructs an mbAPIGlobal that is not kept.
        /// </summary>
        static mbAPIConst()
        {
            new mbAPIGlobal();
        }
    }
}
