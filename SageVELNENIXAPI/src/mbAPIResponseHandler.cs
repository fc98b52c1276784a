/*
 * Holds the XML response element for one request, together with an error handler, and writes the
 * error state into that element. Init binds the element once and stamps it with requestID. Each
 * SetRespCode overload records a code and reformats at once, and getFormatedNode adds a default
 * code when the input was never processed.
 */
using System.Xml;

namespace Sage.VELNENIX.API
{
internal class mbAPIResponseHandler
{	static mbAPIResponseHandler()
	{	new mbAPIGlobal();
	}

	public enumInputProcessStatus	ProcessState
	{	set { mCurrStatus = value; }
		get  { return mCurrStatus; }
	}
	/// <summary>
	/// A second call changes nothing, because mNodeResp is already set.
	/// </summary>
	public bool Init(string strObjName, string strVerb, string strRqID, System.Xml.XmlElement rNode)
	{	if (mNodeResp != null)
		{	return false;
		}
		mStrObj = strObjName;
		mStrVerb = strVerb;
		
		mNodeResp = rNode;
		rNode.SetAttribute("requestID", strRqID);
		return true;
	}
	
	public int getRespCode()
	{	return mErrH.GetErrorCode();
	}
	
	public void SetRespCode(int rc, ref string strMsg, ref bool bLoadRes)
	{	mErrH.SetError( rc, strMsg, bLoadRes, "");
		fmtRespCode();
	}

	/// <summary>
	/// These overloads default bLoadRes to true; the code-only form also passes an empty message.
	/// </summary>
	public void SetRespCode(int rc, ref string strMsg)
	{	bool b = true;
		SetRespCode(rc, ref strMsg, ref b);
	}

	public void SetRespCode(int rc)
	{	string strNoMsg = "";
		bool bLoadResource = true;
		SetRespCode(rc, ref strNoMsg, ref bLoadResource);
	}

	public void	fmtRespCode()
	{	mbAPIGlobal.errHandlerToXml( mErrH, mNodeResp, mStrVerb);
	}
	public System.Xml.XmlElement getFormatedNode()
	{	
		// If ProcessState never left enumInputNotPrecessed and no error was set, code 1 is
		// recorded, so an unprocessed request still carries a code.
		if (mCurrStatus == enumInputProcessStatus.enumInputNotPrecessed && !mErrH.IsError())
		{	mErrH.SetError(1);
		}
        
		fmtRespCode();
		return mNodeResp;
	}
	public System.Xml.XmlElement getNode()
	{	return mNodeResp;
	} 
	public mbAPIErrorHandler getErrH()
	{	return mErrH;
	}

	~mbAPIResponseHandler()
	{
	}
	
	private string		mStrVerb = string.Empty;
	private string		mStrObj = string.Empty;
	private mbAPIErrorHandler	mErrH = new mbAPIErrorHandler();
	/// <summary>
	/// Assigned only by Init; before that, fmtRespCode is given null.
	/// </summary>
	private XmlElement	mNodeResp;
	private enumInputProcessStatus	mCurrStatus = enumInputProcessStatus.enumInputNotPrecessed;
}
}
