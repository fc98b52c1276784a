/*
 * Request and response handlers sit in two mbObjMap collections found by message-set key.
 * processMsgRqSet pairs each request with the first error-free response handler under the same
 * item key, then validates and executes it. Init must run before the field library, the factories
 * or DeprecatedFields are used. clearSubmitState empties both maps and drops the session once a
 * submit is done. The custom-field path follows the same pairing with its own request type.
 */
using System.Collections.Generic;


namespace Sage.VELNENIX.API
{
    //This is the controller class, it does the following
    //    -> Keeps track of messages and their responses
    //    -> Controls calling functions
    //    -> higher level control
    //    -> Keeps objects around such as Company and data objects
    internal class mbAPIController 
    {

        /// <summary>
        /// Created in Init and null until then, as is theFieldLib.
        /// </summary>
        public mbAPICompany aCompany;
        public mbAPIFieldLibrary theFieldLib;

        const string OBJECT_NAME = "Controller";
        const int RC_NOTIMPLEMENTED = -666;

        /// <summary>
        /// Replaced with a fresh list each time LoadDeprecatedFields runs, so repeated Init calls
        /// do not duplicate entries.
        /// </summary>
        public System.Collections.Generic.List<string> DeprecatedFields = new List<string>();

        private mbAPISessionData mSession = new mbAPISessionData();
        /// <summary>
        /// Shared by the processing and clearing methods. A request and its responses share one
        /// item key, and all entries of a message set are found through the key built by
        /// mbAPIGlobal.fmtMsgIDKey.
        /// </summary>
        public mbObjMap RqHandlers = new mbObjMap();
        public mbObjMap RsHandlers = new mbObjMap();
        public DataHandlerFactory DHFactory;
        public CustomFieldDataHandlerFactory CustomFieldDHFactory;

        /// <summary>
        /// Always returns true.
        /// </summary>
        public bool Init()
        {
            aCompany = new mbAPICompany();
            theFieldLib = new mbAPIFieldLibrary();

            LoadDeprecatedFields();

            DHFactory = new DataHandlerFactory();
            CustomFieldDHFactory = new CustomFieldDataHandlerFactory();

            return true;
        }

        /// <summary>
        /// The three actrec entries are the same fields that JobHandler.validateObj blanks and
        /// flags with code 500.
        /// </summary>
        private void LoadDeprecatedFields()
        {
            DeprecatedFields = new List<string>();
            DeprecatedFields.Add("actpay.contct");
            DeprecatedFields.Add("actpay.phnnum");
            DeprecatedFields.Add("actpay.pagnum");
            DeprecatedFields.Add("actpay.faxnum");
            DeprecatedFields.Add("actpay.cllphn");
            DeprecatedFields.Add("actpay.homphn");
            DeprecatedFields.Add("actpay.e_mail");
            DeprecatedFields.Add("actpay.bal199");
            DeprecatedFields.Add("actpay.ytdact");
            DeprecatedFields.Add("actpay.lstact");

            DeprecatedFields.Add("reccln.contct");
            DeprecatedFields.Add("reccln.cntds1");
            DeprecatedFields.Add("reccln.phnnum");
            DeprecatedFields.Add("reccln.phnext");
            DeprecatedFields.Add("reccln.faxnum");
            DeprecatedFields.Add("reccln.cllphn");
            DeprecatedFields.Add("reccln.pagnum");
            DeprecatedFields.Add("reccln.e_mail");
            DeprecatedFields.Add("reccln.contc2");
            DeprecatedFields.Add("reccln.cntds2");
            DeprecatedFields.Add("reccln.phn002");
            DeprecatedFields.Add("reccln.phext2");
            DeprecatedFields.Add("reccln.fax002");
            DeprecatedFields.Add("reccln.cell02");
            DeprecatedFields.Add("reccln.pagr02");
            DeprecatedFields.Add("reccln.email2");
            DeprecatedFields.Add("reccln.contc3");
            DeprecatedFields.Add("reccln.cntds3");
            DeprecatedFields.Add("reccln.phn003");
            DeprecatedFields.Add("reccln.phext3");
            DeprecatedFields.Add("reccln.fax003");
            DeprecatedFields.Add("reccln.cell03");
            DeprecatedFields.Add("reccln.pagr03");
            DeprecatedFields.Add("reccln.email3");

            DeprecatedFields.Add("actrec.contct");
            DeprecatedFields.Add("actrec.phnnum");
            DeprecatedFields.Add("actrec.faxnum");

            DeprecatedFields.Add("acpinv.usetax");
            DeprecatedFields.Add("actpay.utxrte");
        }

        /// <summary>
        /// Returns -1 as soon as a request's item key has no response handler at all, and 0
        /// otherwise, whatever the individual requests returned.
        /// </summary>
        public int processMsgRqSet(string strMsgID, bool bContinue)
        {
            int rc = 0;
            rc = 0;
            int ret = 0;
            string strKey = string.Empty;
            int iObj = 0;
            
            mbAPIRequestHandler oRq = null;
            mbAPIResponseHandler oRs = null;
            string sKeyMsgID = mbAPIGlobal.fmtMsgIDKey(strMsgID);
            int element = RqHandlers.findObjInSet(sKeyMsgID);

            while (element >= 0)
            {
                oRq = RqHandlers.getRequestItem(element);
                strKey = RqHandlers.getItemKey(element);

                iObj = RsHandlers.findObj(strKey);

                if (iObj == -1) return - 1;

                oRs = RsHandlers.getItem(iObj); //getItem returns an object reference to mbAPIresponsehandler

                //Bypass responses with errors.
                while (oRs.getErrH().IsError() && iObj > -1)
                {
                    // Example: with responses for key K at 2 (already in error) and 5, findObj
                    // returns 2, the search resumes from 3 and settles on 5. If none is
                    // error-free, iObj becomes -1 and the request is neither validated nor
                    // executed.
                    iObj = RsHandlers.findNextObj(strKey, iObj + 1);
                    if (iObj > -1)
                    {
                        oRs = null;
                        oRs = RsHandlers.getItem(iObj);
                    }
                }

                if (iObj > -1)
                {
                    // Marked processed before validation, so it counts as processed even if
                    // validation then fails.
                    oRs.ProcessState = enumInputProcessStatus.enumInputProcessed;

                    mbAPIErrorHandler eh = oRs.getErrH();
                    // Validation errors go to the response's error handler. Execution proceeds
                    // when the code is 0 or one that mbAPIGlobal.IsWarningNoError accepts.
                    ret = oRq.validate(eh);

                    //Catch that only warnings could happen
                    if (ret == 0 || mbAPIGlobal.IsWarningNoError(ret))
                    {
                        //Execute request.
                        ret = oRq.execute(oRs);
                    }
                }

                // A non-zero code stops the set unless bContinue is true; otherwise scanning
                // resumes one past the current request element.
                if (ret != 0 && !bContinue)
                {
                    break;
                }
                element = RqHandlers.findNextObjInSet(sKeyMsgID, element + 1);
                
            }

            return rc;
        }

        /// <summary>
        /// Uses the same pairing and stop rules as processMsgRqSet, but requests come from
        /// GetCustomFieldRequestItem, and execution needs a validation code of exactly 0, so
        /// warnings block it.
        /// </summary>
        public int processCustomFieldMsgRqSet(string strMsgID, bool bContinue)
        {
            int rc = 0;
            rc = 0;
            int ret = 0;
            string strKey = string.Empty;
            int iObj = 0;

            CustomFieldAPIRequestHandler oRq = null;
            mbAPIResponseHandler oRs = null;
            string sKeyMsgID = mbAPIGlobal.fmtMsgIDKey(strMsgID);
            int element = RqHandlers.findObjInSet(sKeyMsgID);

            while (element >= 0)
            {
                oRq = RqHandlers.GetCustomFieldRequestItem(element);
                strKey = RqHandlers.getItemKey(element);

                iObj = RsHandlers.findObj(strKey);

                if (iObj == -1) return - 1;

                oRs = RsHandlers.getItem(iObj); //getItem returns an object reference to mbAPIresponsehandler

                //Bypass responses with errors.
                while (oRs.getErrH().IsError() && iObj > -1)
                {
                    iObj = RsHandlers.findNextObj(strKey, iObj + 1);
                    if (iObj > -1)
                    {
                        oRs = null;
                        oRs = RsHandlers.getItem(iObj);
                    }
                }

                if (iObj > -1)
                {
                    oRs.ProcessState = enumInputProcessStatus.enumInputProcessed;

                    mbAPIErrorHandler eh = oRs.getErrH();
                    ret = oRq.validate(eh);

                    if (ret == 0)
                    {
                        //Execute request.
                        ret = oRq.execute(oRs);
                    }
                }

                if (ret != 0 && !bContinue)
                {
                    break;
                }
                element = RqHandlers.findNextObjInSet(sKeyMsgID, element + 1);
                
            }

            return rc;
        }

        public void clearRqSet(string strMsgID)
        {
            clearMsgSet(strMsgID, RqHandlers);
        }

        public void clearRsSet(string strMsgID)
        {
            clearMsgSet(strMsgID, RsHandlers);
        }

        /// <summary>
        /// Removes each entry of the message set from the given map. After each removal, the next
        /// search starts at the index just removed rather than one past it.
        /// </summary>
        public void clearMsgSet(string strMsgID, mbObjMap objMap)
        {
            string sKeyMsgID = mbAPIGlobal.fmtMsgIDKey(strMsgID);
            int element = objMap.findObjInSet(sKeyMsgID);

            while (element >= 0)
            {
                objMap.removeObj(element, true);
                element = objMap.findNextObjInSet(sKeyMsgID, element);
            }
        }

        public mbAPIFieldLibrary mb7FieldLib
        {
            get
            {
                return theFieldLib;
            }
        }

        public mbAPISessionData Session
        {
            get
            {
                return mSession;
            }
            set
            {
                mSession = null;
                mSession = value;
            }
        }

        //Submit state holds things for the duration of the Submit operation, called
        //after each submit operation
        public void clearSubmitState()
        {
            
            // Both maps are emptied before the session is dropped. After this, Session returns
            // null until a new session is assigned.
            RqHandlers.clear();
            RsHandlers.clear();
            clearSession();
            
        }

        //Session holds things for the duration of the connection
        public void clearSession()
        {
           
            mSession=null;
            
        }



        /// <summary>
        /// Finalizer: drops the references and empties both maps when the garbage collector
        /// finalizes the controller.
        /// </summary>
        ~mbAPIController(){
        
            aCompany = null;
            theFieldLib = null;
            mSession = null;
            RqHandlers.clear();
            RsHandlers.clear();
        }

        /// <summary>
        /// Runs once on first use of the type and constructs an mbAPIGlobal that is not kept.
        /// </summary>
        static mbAPIController()
        {
            new mbAPIGlobal();
        }

    };
}
