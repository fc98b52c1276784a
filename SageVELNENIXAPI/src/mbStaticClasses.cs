/*
 * Holds status label constants and an error handler that keeps one current error code and message
 * plus a growing list of warning texts. All SetError overloads funnel into one method, which loads
 * a message for the code, appends a translated parameter and replaces any earlier error.
 * SetWarning instead empties the message, stores the warning code and adds to the list. ClearError
 * resets the code to 0 but leaves the warnings, and IsError treats 500-999 as non-errors.
 */
using System.Collections.Generic;

namespace Sage.VELNENIX.API
{
    internal class mbApiErrCodes
    {
        public const string eStatusInfo = "Info";
        public const string eStatusWarning = "Warning";
        public const string eStatusError = "Error";

        static mbApiErrCodes()
        {
            new mbAPIGlobal();
        }
    }

    internal class mbAPIErrorHandler
    {
        private const string OBJECT_NAME = "Error Handler";
        private int mvarErrorCode;
        private string mvarErrorMsg = string.Empty;
        private List<string> warningMessages = new List<string>();

        /// <summary>
        /// When bLoadRes is false the message starts empty, and an empty strParam adds nothing, so
        /// the code can be set with an empty message.
        /// </summary>
        public void SetError(int nErrCode, string strParam, bool bLoadRes, string headerObjTableName = "")
        {
            string tmpMsg = "";
            if (bLoadRes)
            {
                tmpMsg = mbAPIGlobal.loadErrorString(nErrCode);
            }

            if (strParam.Length > 0)
            {
                if (headerObjTableName.Length > 0)
                {
                    tmpMsg = tmpMsg + " " + translateMsg(nErrCode, strParam, headerObjTableName);
                }
                else
                {
                    tmpMsg = tmpMsg + " " + translateMsg(nErrCode, strParam);
                }
            }

            ClearError();
            mvarErrorMsg = tmpMsg;
            mvarErrorCode = nErrCode;
        }

        public void SetError(int nErrCode, string strParam)
        {
            SetError(nErrCode, strParam, true);
        }

        public void SetError(int nErrCode, string strParam, string headerObjTableName)
        {
            SetError(nErrCode, strParam, true, headerObjTableName);
        }

        public void SetError(int nErrCode)
        {
            SetError(nErrCode, "");
        }

        /// <summary>
        /// The list keeps every warning since the handler was created; neither ClearError nor
        /// SetError empties it.
        /// </summary>
        public void SetWarning(int warningCode, string warningMessage)
        {
            ClearError();
            mvarErrorMsg = string.Empty;
            mvarErrorCode = warningCode;
            warningMessages.Add(warningMessage);
        }

        private string translateMsg(int nErrCode, string inpMsg, string headerObjTableName = "")
        {
            System.Text.StringBuilder s = new System.Text.StringBuilder();
            s.Append(string.Empty);
            string[] tMsg = null;
            string cmdStrMsg = string.Empty;
            // Only codes whose last two digits are 50-99 get word-by-word translation: 1052 (52)
            // does, while 1012 (12) passes inpMsg through. Each space-separated word is replaced
            // by its translateContextStringToXml result unless that is empty. Every word gets a
            // trailing space.
            if (nErrCode % 100 > 49)
            {
                tMsg = inpMsg.Split(' ');
                s = new System.Text.StringBuilder("");
                for (int i = 0; i <= tMsg.GetUpperBound(0); i++)
                {
                    cmdStrMsg = mbAPIGlobal.translateContextStringToXml(tMsg[i], headerObjTableName);
                    if (cmdStrMsg != "")
                    {
                        tMsg[i] = cmdStrMsg;
                    }
                    s.Append(tMsg[i] + " ");
                }
            }
            else
            {
                s = new System.Text.StringBuilder(inpMsg);
            }
            return s.ToString();
        }

        /// <summary>
        /// Does nothing when there is no current message, such as right after SetWarning.
        /// </summary>
        public void appendMsgs(string[] strParams)
        {
            if (mvarErrorMsg != "")
            {
                foreach (string param in strParams)
                {
                    mvarErrorMsg = mvarErrorMsg + " " + param;
                }
            }
        }

        public void setErrorWithMsgs(int nErrCode, ref string[] strParams)
        {
            SetError(nErrCode);
            appendMsgs(strParams);
        }

        public int GetErrorCode()
        {
            return mvarErrorCode;
        }

        public string GetErrorMsg()
        {
            return mvarErrorMsg;
        }

        /// <summary>
        /// Returns the handler's own list, so changes made by a caller show up in later calls and
        /// formatting.
        /// </summary>
        public List<string> GetWarningMessages()
        {
            return warningMessages;
        }

        /// <summary>
        /// Joins warnings as '(# ' + first + '(#) ' + each later one + ' #)'. So 'A' and 'B' give
        /// '(# A(#) B #)', and no warnings gives an empty string.
        /// </summary>
        public string GetFormattedWarningMessage()
        {
            string result = string.Empty;
            string interim = string.Empty;
            if(warningMessages.Count > 0)
            {
                result = "(# ";
                foreach(string msg in warningMessages)
                {
                    result = result + interim + msg;
                    interim = "(#) ";
                }
                result = result + " #)";
            }
            return result;
        }

        public bool IsError()
        {
            bool result = false;
            if (mvarErrorCode > 0)
            {
                // Codes 1-499 and 1000 upward count as errors; 0, negatives and 500-999 do not.
                if ((mvarErrorCode < 500) || (mvarErrorCode >= 1000))
                {
                    result = true;
                }
            }

            return result;
        }

        public void ClearError()
        {
            mvarErrorCode = 0;
            // The message for code 0 comes from loadErrorString rather than being set empty.
            mvarErrorMsg = mbAPIGlobal.loadErrorString(mvarErrorCode);
        }

        public mbAPIErrorHandler()
        {
            ClearError();
        }

        static mbAPIErrorHandler()
        {
            new mbAPIGlobal();
        }
    }
}
