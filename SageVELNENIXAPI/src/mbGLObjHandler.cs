using System;
using System.Xml;
using ADODB;
using Sage.VELNENIX.DataAccess;

namespace Sage.VELNENIX.API
{
	/// <summary>
	/// This class encapsulates all the methods for the GL and CR API Objects.
	/// </summary>
	internal class mbGLObjHandler
	{
		private string mStrObj = string.Empty;
		private string mStrVerb = string.Empty;

		private mbAPIDataHandler mDh = null;

		static mbGLObjHandler()
		{
			new mbAPIGlobal();
		}

		/// <summary>
		/// Step 1.
		/// Creates the data handler object from the respective verb and request type received.
		/// (ex. APVendorQueryRq -> Qry and APVendor will create an mbAPQueryHandler object.
		/// </summary>
		/// <param name="strObjName"></param>
		/// <param name="strVerb"></param>
		/// <returns></returns>
		public bool create(string strObjName, string strVerb)
		{
			mStrVerb = strVerb;
			mStrObj = strObjName;

			// get the right data handler from the factory
			mDh = mbAPIGlobal.GetController().DHFactory.getInstance(strObjName, strVerb);
			return true;
		}
		/// <summary>
		/// Step 2.
		/// Loads the data into the mbAPIQueryHandler object for sorting, filtering 
		/// and selecting columns.
		/// </summary>
		/// <param name="node"></param>
		/// <param name="strObj"></param>
		/// <param name="strVerb"></param>
		/// <returns></returns>
		public int load(XmlNode node, ref string strObj, string strVerb, mbAPIErrorHandler eh)
		{
			int returnValue = 0;
			mbXMLDataRequestHelper xh = null;

			xh = new mbXMLDataRequestHelper();
			returnValue = xh.processRqObj(node, strObj, strVerb, ref mDh, eh);

			return returnValue;
		}

		/// <summary>
		/// Method that validates the mbAPIDataHandler object's
		/// member values (error hooks)
		/// </summary>
		/// <returns></returns>
		public int validate(String strVerb, mbAPIErrorHandler eh)
		{
			return mDh.validateObject(strVerb, eh);
		}
		/// <summary>
		/// Method that executes the mbAPIDataHandler object's 
		/// (retrieving data from the database)
		/// </summary>
		/// <returns></returns>
		public int execute(XmlNode node, mbAPIErrorHandler eh)
		{
			int returnValue = 0;
			mbXMLDataRequestHelper xh = new mbXMLDataRequestHelper();

			if (mStrVerb == "Qry")
			{
				// get the query data from the document and add it to the response
				xh.getXMLFromDatahandler(mDh, (System.Xml.XmlElement)node, mStrVerb);
				return 0;
			}

			// get the new id
			decimal lRet = new decimal(0);

			// Calculate all the Meta fields
			returnValue = this.mDh.calculateFields(this.mStrVerb, eh);
			if (returnValue == 0)
			{
				// execute the query against the database
				using (Sage.S100C.SQL.Connection conn = DatabaseConnection.singleton.Database.CreateConnection())
				{
					try
					{
						using (Sage.S100C.SQL.Transaction transaction = conn.BeginTransaction())
						{
							decimal ledgerRecord = 0;
							string ledgerGUID = String.Empty;

							//PostTrans
							returnValue = (int)this.postTrans(transaction, this.mStrObj, this.mDh, out ledgerRecord, out ledgerGUID);

							// Save and Post
							bool bRollback = false;
							if (returnValue == 0)
							{
								if (mbAPIGlobal.isGLSourceObj(this.mStrObj))
								{
									this.mDh.SetGLSourceKeyValues(transaction, ledgerRecord);
									xh.addObjRefResp(node, mDh);
								}
								else
								{
									// get the next record no. for the order
									string parentGuid = String.Empty;
									lRet = this.mDh.SaveData(transaction, this.mStrVerb, out parentGuid);
									if(lRet > 0)
									{
										// Post the Calcs
										string errorMessage = String.Empty;
										returnValue = (int)this.postCalcs(transaction, this.mStrObj, this.mDh, parentGuid, ledgerRecord, ledgerGUID, out errorMessage);
										if (returnValue == 0)
										{
											xh.addObjRefResp(node, mDh);
										}
										else
										{
											bRollback = true;
											eh.SetError(returnValue, errorMessage);
											transaction.Rollback();
										}
									}
									else
									{
										bRollback = true;
										returnValue = (int)enumErrorNumber.eSQLExecuteError;
										eh.SetError(returnValue, "Unable to save data.");
										transaction.Rollback();
									}
								}

							} // Save and Post

							// commit the transaction
							if (!bRollback && returnValue == 0)
							{
								transaction.Commit();
							}
							else if (!bRollback)
							{
								transaction.Rollback();
							}
						}
					}
					catch (Sage.S100C.SQL.Exceptions.SQLException sqlEx)
					{
						Sage.Diagnostics.Log.Exception(sqlEx, "", "");
						returnValue = (int)enumErrorNumber.eSQLExecuteError;
						eh.SetError(returnValue, sqlEx.Message);
						return returnValue;
					}
					catch (Exception e)
					{
						Sage.Diagnostics.Log.Exception(e, "", "");
						returnValue = (int)enumErrorNumber.eUnexpectedError;
						string fixedMessage = mod_log.GetInternalErrorMessage(e);
						eh.SetError(returnValue, fixedMessage);
						return returnValue;
					}
				}
			}
			return returnValue;
		}

		public enumErrorNumber postTrans(Sage.S100C.SQL.Transaction transaction, string mStrObj, mbAPIDataHandler dh, out decimal ledgerRecord, out string ledgerGUID)
		{
			enumErrorNumber returnValue = enumErrorNumber.eSuccess;
			ledgerRecord = 0;
			ledgerGUID = String.Empty;

			if (mbAPIGlobal.isCashReceiptObj(mStrObj))
				return returnValue;

			if (dh != null)
			{
				returnValue = dh.postGLTrans(transaction, out ledgerRecord, out ledgerGUID);
			}

			return returnValue;
		}

		public enumErrorNumber postCalcs(Sage.S100C.SQL.Transaction transaction, string mStrObj, mbAPIDataHandler dh, string parentGuid, decimal ledgerRecord, string ledgerGUID, out string errorMessage)
		{
			enumErrorNumber returnValue = enumErrorNumber.eSuccess;
			errorMessage = String.Empty;
			if (mbAPIGlobal.isCashReceiptObj(mStrObj) || mbAPIGlobal.isGLSourceObj(mStrObj))
				return returnValue;

			if (dh != null)
			{
				returnValue = dh.postGLCalcs(transaction, parentGuid, ledgerRecord, ledgerGUID, out errorMessage);
			}

			return returnValue;
		}
		/// <summary>
		/// Retrieves the list of table prefixes should be sent to GL after posting a transaction.
		/// </summary>
		/// <returns></returns>
		public string GetGLTransTables(string strObj)
		{
			System.Text.StringBuilder strbTables = new System.Text.StringBuilder();
			strbTables.Append("");
			if (!mbAPIGlobal.isGLObj(strObj))
				return strbTables.ToString();

			string[] tableNames = null;
			if(this.mDh != null)
			{
				tableNames = mbAPIGlobal.getObjTables(this.mDh);
				foreach (string tbl in tableNames)
				{
					strbTables.Append(tbl + ",");
				}
			}

			strbTables.Append("lgract,lgrsub,lgrtrn,lgtnln");

			switch (mStrObj)
			{
				case (string)"ARInvoice":
					{
						strbTables.Append(",acrpmt,artxdt");
						break;
					}
				default:
					{
						break;
					}
			}
			return strbTables.ToString();
		}
	} // class mbGLObjHandler
}
