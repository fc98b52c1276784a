/*
 * Routes one XML request to one of four handlers and drives it through load, validate and execute,
 * in that order. create records the object name and verb, then picks a handler: a GL handler for
 * GL objects, or otherwise a data, query (Run) or list (Get) handler chosen by verb. mHandlerType
 * holds that choice and steers every later call. load checks access rights before parsing the
 * request node. execute writes results into the response handler's node and saves data-handler
 * writes in a database transaction. Each method returns zero on success, or a nonzero code that is
 * also recorded in an error handler.
 */
using System;
using System.Xml;
using Sage.S100C.SQL;


namespace Sage.VELNENIX.API
{
internal class mbAPIRequestHandler
{
	/// <summary>
	/// Constructs an mbAPIGlobal before the class is first used; the instance is not kept, so only
	/// the side effects of its construction matter.
	/// </summary>
	static mbAPIRequestHandler()
	{	new mbAPIGlobal();
	}

	/// <summary>
	/// Returns false for a non-GL object with an unlisted verb, and then mHandlerType stays at its
	/// default, or with a data verb but no data handler; for GL objects the result is whatever
	/// mGLH.create returns.
	/// </summary>
	public bool create(string strObjName, string strVerb)
	{	bool fret = false;
		
		mStrVerb = strVerb; mStrObj = strObjName;
		// GL objects are tested before the verb switch, so every verb for them, including Add or
		// Qry, goes to the GL handler.
		if (mbAPIGlobal.isGLObj( strObjName)){
			mGLH = new mbGLObjHandler();
			mHandlerType = enumMBHandlerType.eMBGLHandler;
			fret = mGLH.create( strObjName, strVerb);
		} else {
			switch(strVerb)
			{	case "Add":
				case "Mod":
				case "Del":
				case "Qry":
				case "AddNext":
				case "AddWithTaxability":
				case "ModWithTaxability":
				case "AddWithCustomPayTypes":
				case "ModWithCustomPayTypes":
				case "AddWithCustomJobStatus":
				case "ModWithCustomJobStatus":
				case "QryWithCustomJobStatus":
				case "AddNextWithCustomJobStatus":
					// The factory gets both object and verb, so a variant verb can yield a handler
					// specific to that variant; a line object or an unknown one gets none.
					mDh = mbAPIGlobal.GetController().DHFactory.getInstance( strObjName, strVerb);
					mHandlerType = enumMBHandlerType.eMBDataHandler;
					fret = mDh != null;
					break;
				case "Run":
					mQH = new mbXMLSQLQryRequestHandler();
					mHandlerType = enumMBHandlerType.eMBQryHandler;
					fret = true;
					break;
				case "Get":
					mListH = new mbListRequestHandler();
					mHandlerType = enumMBHandlerType.eMBListHandler;
					fret = true;
					break;
				default:
					fret = false;
					break;
			}
		}
		return fret;
	}
	
	/// <summary>
	/// Returns 0 on success, 12801 when the session lacks access, 10000 for an unrecognised handler
	/// type, or otherwise the nested handler's code.
	/// </summary>
	public int load(System.Xml.XmlNode node, mbAPIErrorHandler eh)
	{	int cret = 0;
		mbXMLDataRequestHelper pxh = null;
		
		
		if (mHandlerType == enumMBHandlerType.eMBDataHandler){
			if (!mbAPIGlobal.hasObjAccess( mbAPIGlobal.GetSession(), mStrObj, mStrVerb)){
				cret = 12801;
			}

			if (cret == 0){
				pxh = new mbXMLDataRequestHelper();
				// mDh goes by ref, so processRqObj may replace the handler instance that validate
				// and execute later use.
				cret = pxh.processRqObj(node, mStrObj, mStrVerb, ref mDh, eh);
			}
		}
		else if (mHandlerType == enumMBHandlerType.eMBQryHandler){
			cret = mQH.load( node, eh);
		}
		else if (mHandlerType == enumMBHandlerType.eMBListHandler) {
			cret = mListH.load( node, eh);
		}
		else if (mHandlerType == enumMBHandlerType.eMBGLHandler){
			// Cash receipt objects skip the access check here, unlike other GL objects.
			if (!mbAPIGlobal.isCashReceiptObj( mStrObj) && !mbAPIGlobal.hasObjAccess( mbAPIGlobal.GetSession(), mStrObj, mStrVerb)){
				cret = 12801;
			}
			if (cret == 0){
				// mStrObj goes by ref, so the GL handler can change the object name used in later
				// messages.
				cret = mGLH.load( node, ref mStrObj, mStrVerb, eh);
			}
		}	
		else
		{	cret = 10000;
			eh.SetError(cret, "Error in load mbAPIRequestHandler mHandlerType not standard");
		}
		
		// Adds the generic "object verb" message only when no earlier step recorded an error, so a
		// more specific message is kept.
		if (cret != 0 && ! eh.IsError()){
			eh.SetError( cret, mStrObj + " " + mStrVerb);
		}
		
		return cret;
	}
	/// <summary>
	/// Only forwards to the handler chosen in create; data and GL handlers also receive the verb.
	/// </summary>
	public int validate(mbAPIErrorHandler eh)
	{	int cret = 0;
		
		if (mHandlerType == enumMBHandlerType.eMBDataHandler){
			cret = mDh.validateObject( mStrVerb, eh);
		}
		else if (mHandlerType == enumMBHandlerType.eMBQryHandler)
		{
			cret = mQH.validate( eh);
		}
		else if (mHandlerType == enumMBHandlerType.eMBListHandler)
		{
			cret = mListH.validate( eh);
		}
		else if (mHandlerType == enumMBHandlerType.eMBGLHandler){
			cret = mGLH.validate( mStrVerb, eh);
		}
		else
		{	mod_log.logMsg("Error in validate mbAPIRequestHandler mHandlerType not standard");
			cret = 10000;
			eh.SetError(cret, "Error in validate mbAPIRequestHandler mHandlerType not standard");
		}
		return cret;
	}

	public int execute(mbAPIResponseHandler rsh)
	{	if (rsh == null){
			mod_log.logMsg("Error in execute mbAPIRequestHandler response handler is null");
			return 10000;
		}
		System.Xml.XmlElement nodeResp = rsh.getNode();
		
		
		int			cret = 0;
		bool		bRes = false;
		mbXMLDataRequestHelper pxh = null;
		
		if (mHandlerType == enumMBHandlerType.eMBDataHandler){
			pxh = new mbXMLDataRequestHelper();
			switch (mStrVerb)
			{	case "Qry":
				case "QryWithCustomJobStatus":
				
					// Queries copy the handler's data into the response node, and the return code
					// is fixed at 0.
					pxh.getXMLFromDatahandler( mDh, nodeResp, mStrVerb);
					cret = 0;
					
					break;
				case "Del":
				{   string strResVal = string.Empty;
					// On failure, a non-empty strResVal becomes the message under 10009; an empty
					// one falls back to a generic 10000.
					bRes = mDh.deleteData( out strResVal);
					if (bRes){
						cret = 0;
					}
					else
					{	mod_log.logMsg("Error in execute mbAPIRequestHandler failure in delete request");
						
						if (strResVal.Length > 0)
						{	cret = 10009;
							rsh.getErrH().SetError( cret, strResVal);
						}
						else
						{	cret = 10000;
							rsh.getErrH().SetError(cret, "Error in execute mbAPIRequestHandler failure in delete request");
						}
					}

					break;
				}
				default:
				{	mbAPIErrorHandler eh = rsh.getErrH();
					string strRetVal = string.Empty;
					
					// All other data verbs, such as Add, Mod and their variants, compute derived
					// fields first; a nonzero result stops before any database work.
					cret = mDh.calculateFields( mStrVerb, eh);
					if (cret != 0){
						break;
					}
					

					using (S100C.SQL.Connection conn = Sage.VELNENIX.DataAccess.DatabaseConnection.singleton.Database.CreateConnection())
					{
						try
						{
                            using (S100C.SQL.Transaction tran = conn.BeginTransaction())
                            {
                                string strTableName = string.Empty;
                                // Commits only when SaveData reports more than zero; otherwise the
                                // transaction is disposed without Commit and bRes stays false.
                                if (mDh.SaveData(tran, mStrVerb, out strTableName) > 0)
                                {
                                    tran.Commit();
                                    // script was not generated for timecardpayroll during script job!! 2008-02 
                                    // this change is meant to re-generate script for employee, since this overrides the standard 
                                    // publish; we need to override it with the proper publish code, if the standard code
                                    // behavior has to be changed.
                                    if (mDh.HeaderTableName.ToLower() == "employ")
                                    {
                                        mDh.PublishData();
                                        Sage.VELNENIX.DataAccess.PayrollSecurity.PopulateRestrictedEmployeeList(mbAPIGlobal.GetController().Session.Connection);
                                    }
                                    else
                                    {
                                        mDh.PublishData();
                                    }

                                    bRes = true;
                                }
                            }
						}
						catch(S100C.SQL.Exceptions.SQLException e)
						{	Sage.Diagnostics.Log.Exception(e, "", "");
							// A non-empty strRetVal is also set here, so the generic 10000 below
							// does not replace this message.
							cret = 10009;
							rsh.getErrH().SetError( cret,  e.Message);
							strRetVal = e.Message;
						}
					}
					// The object reference goes into the response only after a committed save.
					if (bRes){  
						pxh.addObjRefResp( nodeResp, mDh);
					}
					else
					{	mod_log.logMsg("Error in execute mbAPIRequestHandler failure in write request ");
						// A zero result from SaveData without an exception leaves strRetVal empty,
						// so the code becomes 10000.
						if (strRetVal.Length == 0){
							cret = 10000;
							rsh.getErrH().SetError(cret, "Error in execute mbAPIRequestHandler failure in write request ");
						}
					}
					break;
				}
			}
		}
		else if (mHandlerType == enumMBHandlerType.eMBQryHandler)
		{
			cret = mQH.execute( nodeResp, rsh.getErrH());
		}
		else if (mHandlerType == enumMBHandlerType.eMBListHandler){
			cret = mListH.execute( ref nodeResp, rsh.getErrH());
		}
		else if (mHandlerType == enumMBHandlerType.eMBGLHandler){
			cret = mGLH.execute( nodeResp, rsh.getErrH());
		}
		else
		{	mod_log.logMsg("Error in execute mbAPIRequestHandler we should never get here wrong handler type");
			cret = 10000;
			rsh.getErrH().SetError( cret, "Error in execute mbAPIRequestHandler we should never get here wrong handler type");
		}

	
		return cret;
	}

	~mbAPIRequestHandler()
	{
	}
	
	///////////////////////////////////////////////////////////
	//
	//	private data and methods to class
	//
	///////////////////////////////////////////////////////////
	
	enumMBHandlerType	mHandlerType;
	/// <summary>
	/// Set in create; a GL load may rewrite mStrObj.
	/// </summary>
	string		mStrVerb = string.Empty;
	string		mStrObj = string.Empty;
	
	/// <summary>
	/// Only the field that matches mHandlerType is assigned; the others stay null.
	/// </summary>
	mbAPIDataHandler	mDh;
	mbXMLSQLQryRequestHandler		mQH;
	mbListRequestHandler		mListH;
	mbGLObjHandler		mGLH;
}
}
