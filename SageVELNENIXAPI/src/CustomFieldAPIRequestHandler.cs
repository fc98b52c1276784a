/*
 * Runs one custom-field API request through create, load, validate and execute, in that order.
 * create accepts only the "Add" verb for custom-field objects and gets a data handler from the
 * factory at the bottom, which initialises the handler and links it with a state handler. load
 * lets the XML helper fill the handler from the request node, validate hands off to the handler,
 * and execute does the write and adds the object reference to the response. Errors come back as
 * numeric codes and are also recorded in the error handler.
 */
using System;
using System.Xml;
using Sage.S100C.SQL;
using Sage.VELNENIX.StringUtilities;
using Sage.VELNENIX.DataAccess;
using Sage.VELNENIX.DateUtilities;

namespace Sage.VELNENIX.API
{
	//
	//-------------------------------------------------------------------------
	//
	internal class CustomFieldAPIRequestHandler
	{
		private enumMBHandlerType mHandlerType;
		private string mStrVerb = "";
		private string mStrObj = "";
        private CustomFieldAPIDataHandler mDh = null;

        static CustomFieldAPIRequestHandler()
        {
            new mbAPIGlobal();
        }

        ~CustomFieldAPIRequestHandler()
        {
        }
		//
		//-------------------------------------------------------------------------
		//
        public Boolean create(string strObjName, string strVerb)
		{
            
			// Returns false for non-custom-field objects and for any verb except "Add"; in those
			// cases no data handler is created.
			bool retVal = false;
			mStrVerb = strVerb;
			mStrObj = strObjName;
            if (mbAPIGlobal.IsCustomFieldAPIRequest(strObjName))
			{
				if( strVerb == "Add" )
				{
                    mDh = mbAPIGlobal.GetController().CustomFieldDHFactory.getInstance(strObjName, strVerb);
                    mHandlerType = enumMBHandlerType.eMBDataHandler;
					retVal = true;
				}
				else
				{
					retVal = false;
				}
			}
			return retVal;
		}
		//
		//-------------------------------------------------------------------------
		//
		public int load(XmlNode node, mbAPIErrorHandler eh)
		{
			int nRetVal = 0;
			CustomFieldXMLDataRequestHelper xmlhelper = null;
			// The handler type is set only by a successful create; any other value is logged and
			// reported as 10000.
			if( mHandlerType == enumMBHandlerType.eMBDataHandler )
			{
				xmlhelper = new CustomFieldXMLDataRequestHelper();
				// The data handler is passed by ref, so the helper can replace the one used by the
				// later steps.
				nRetVal = xmlhelper.processRqObj(node,mStrObj,mStrVerb,ref mDh,eh);
			}
			else
			{
				mod_log.logMsg("Error in load mbAPIRequestHandler mHandlerType not standard");
				nRetVal = 10000;
				eh.SetError( nRetVal, "Error in load CustomFieldAPIRequestHandler mHandlerType not standard" );
			}
			// Ensures a non-zero code always leaves an error in the handler, using the object and
			// verb as the message when the helper set none.
			if( nRetVal != 0 && !eh.IsError() )
			{
				eh.SetError( nRetVal, mStrObj + " " + mStrVerb );
			}
			return nRetVal;
		}
		//
		//-------------------------------------------------------------------------
		//
		public int validate(	mbAPIErrorHandler eh )
		{
			int nRetVal = 0;
			if( mHandlerType == enumMBHandlerType.eMBDataHandler )
			{
				nRetVal = mDh.validateObject( this.mStrVerb, eh );
			}
			else
			{
				mod_log.logMsg("Error in validate mbAPIRequestHandler mHandlerType not standard");
				nRetVal = 10000;
				eh.SetError( nRetVal, "Error in validate CustomFieldAPIRequestHandler mHandlerType not standard" );
			}
			return nRetVal;
		}
		//
		//-------------------------------------------------------------------------
		//
		public int execute(mbAPIResponseHandler rsh)
		{
			// With no response handler there is nowhere to record an error, so only a log line and
			// code 10000 result.
			if( rsh == null )
			{
				mod_log.logMsg("Error in execute mbAPIRequestHandler response handler is null");
				return 10000;
			}
			XmlElement mElement = rsh.getNode();
			int nRetVal = 0;
			bool nTrans = false;
			CustomFieldXMLDataRequestHelper xmlhelper = null;
			if( mHandlerType == enumMBHandlerType.eMBDataHandler )
			{
				xmlhelper = new CustomFieldXMLDataRequestHelper();
				mbAPIErrorHandler errH = rsh.getErrH();
                string sqlMsg = string.Empty;
				if( nRetVal == 0 )						// no error from set
				{
                    using (Sage.S100C.SQL.Connection connection = DatabaseConnection.singleton.Database.CreateConnection())
                    {
                        try
                        {
                            // The steps depend on each other. Numbering and naming come first
                            // because PrepareUpdate reads fldnum and fldnme, and AddCustomField
                            // uses the same generated name. The column is created on the
                            // connection before the transaction opens; only SaveData's record
                            // writes run inside it.
                            mDh.SetGeneratedFieldProperties(connection, mStrVerb);
                            string udfDefFldLst = string.Empty;
                            string udfDefDtaLst = string.Empty;
                            string usrFldFldLst = string.Empty;
                            string usrFldDtaLst = string.Empty;
                            string udfTableName = string.Empty;
                            string xmlTag = string.Empty;
                            string fieldName = string.Empty;

                            mDh.PrepareUpdate(connection, mStrVerb, out udfTableName, out fieldName, out xmlTag, out udfDefFldLst, out udfDefDtaLst, out usrFldFldLst, out usrFldDtaLst);

                            mDh.AddCustomField(connection, mStrVerb);

                            using (Sage.S100C.SQL.Transaction transaction = connection.BeginTransaction())
                            {
                                mDh.SaveData(transaction, mStrVerb, udfTableName, fieldName, xmlTag, udfDefFldLst, udfDefDtaLst, usrFldFldLst, usrFldDtaLst);
                                transaction.Commit();
                                // nTrans is set only after Commit returns, so it marks that the
                                // definition records were written.
                                nTrans = true;
                            }

                            // The order is: field-library caches cleared first, then column
                            // properties reloaded through the connection, then field properties
                            // reloaded from the database.
                            if (nTrans && mStrVerb == "Add")
                            {
                                // Clear lookup dictionaries so that they get refreshed.
                                MiddleMan.ClearFieldLibraryCache(true);

                                // Refresh our In-Memory Column Properties cache if successfully added a CustomField.
                                MiddleMan.LoadStaticColumnProperties(connection );

                                // Refresh our In-Memory Field Properties cache if successfully added a CustomField.
                                MiddleMan.LoadStaticFieldProperties(DatabaseConnection.singleton.Database);

                            }
                        }
                        // something is wrong - like a dup code
                        catch (Sage.S100C.SQL.Exceptions.SQLException ex)
                        {
                            // Only SQL exceptions are caught and mapped to 10009 with their
                            // message; any other exception leaves this method.
                            Sage.Diagnostics.Log.Exception(ex, "", "");
                            nRetVal = 10009;
                            rsh.getErrH().SetError(nRetVal, ex.Message);
                            sqlMsg = ex.Message;
                        }
                    }
                }
				if( nTrans )
				{
					xmlhelper.addObjRefResp(mElement,mDh);
				}
                else
                {
                    mod_log.logMsg("Error in execute CustomFieldAPIRequestHandler failure in write request ");  
                    // A SQL failure has already set its own error, so the generic 10000 is set
                    // only when no SQL message was captured.
                    if (sqlMsg.Length == 0)
                    {
                        nRetVal = 10000;
                        rsh.getErrH().SetError(nRetVal, "Error in execute CustomFieldAPIRequestHandler failure in write request ");
                    }
                }
			}
			else
			{
				mod_log.logMsg("Error in execute CustomFieldAPIRequestHandler we should never get here wrong handler type");
				nRetVal = 10000;
				rsh.getErrH().SetError( nRetVal, "Error in execute CustomFieldAPIRequestHandler we should never get here wrong handler type" );
			}
			return nRetVal;
		}
	}
	//
	//-------------------------------------------------------------------------
	//
	internal class CustomFieldDataHandlerFactory
	{
        static CustomFieldDataHandlerFactory()
        {
            new mbAPIGlobal();
        }

		/// <summary>
		/// Builds a handler ready for the later steps. Init loads the table's existing fields. A
		/// new state handler then gets the data handler as its base and is attached back to it,
		/// which validateObject relies on.
		/// </summary>
		public CustomFieldAPIDataHandler getInstance( string strObjName, string strVerb )
		{
			mbAPIFieldLibrary mFldLib = mbAPIGlobal.GetFldLib();
            CustomFieldAPIDataHandler dh = new CustomFieldAPIDataHandler();
            dh.Init(strObjName);
			CustomFieldObjStateHandler mStateHandler = null;
            mStateHandler = new CustomFieldObjStateHandler_CoClass();
			mStateHandler.setbase(dh); 
			dh.setObjStateHandler( mStateHandler );
			return dh;
		}
	}
}
