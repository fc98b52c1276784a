/*
 * Holds per-session details: company, user name and password, up to five group names, a field
 * library and a database connection. Init stores them in one step, logging and absorbing any
 * exception, so a failure partway leaves the fields already assigned in place. Group names live in
 * slots 1 to 5 of a six-slot array. Dispose releases the connection.
 */
using Sage.VELNENIX.DataAccess;
using System;
using System.Data.Odbc;

using Sage.S100C.SQL;

namespace Sage.VELNENIX.API
{
    //=============================================================================================
    //Session Specific Information Class
    //=============================================================================================
    internal class mbAPISessionData : IDisposable
    {
        /// <summary>
        /// Group slots are numbered 1 to 5; setGroupData never writes slot 0, and only the
        /// constructor sets it.
        /// </summary>
        private const int nMaxGroups = 5;
        
        private string mStrUserName = "";
        private string mStrUserPassword = "";
        private string[] mUserGroups = new string[nMaxGroups + 1];
        private string mStrCurrCompany = "";

        private mbAPIFieldLibrary mObjCurrFieldLibrary = null;

        static mbAPISessionData()
        {
            new mbAPIGlobal();
        }

        public void Init(string dataSource, string strCompanyName, string strUserName, string strPassword, ref string[] strUsergroups, mbAPIFieldLibrary currFldLib)
        {
            try
            {

                mStrCurrCompany = strCompanyName;
                mStrUserName = strUserName;
                mStrUserPassword = strPassword;

                mObjCurrFieldLibrary = null;

                mObjCurrFieldLibrary = currFldLib;
                // A null group array throws in setGroupData; the catch logs it after company, user
                // and library are already stored.
                setGroupData(ref strUsergroups);
                
            }
            catch (Exception excep)
            {
                Sage.Diagnostics.Log.Exception(excep, "", "");
            }
        }

        public string userPassword
        {
            get
            {
                return mStrUserPassword;
            }
            set
            {
                mStrUserPassword = value;
            }
        }

        public string userName
        {
            get
            {
                return mStrUserName;
            }
            set
            {
                mStrUserName = value;
            }
        }

        public Sage.S100C.SQL.Connection Connection { get; set; }

        public mbAPIFieldLibrary FieldLibrary
        {
            get
            {
                return mObjCurrFieldLibrary;
            }
            set
            {

                
                mObjCurrFieldLibrary = null;
                mObjCurrFieldLibrary = value;
            }
        }

        public string company
        {
            get
            {
                return mStrCurrCompany;
            }
            set
            {
                mStrCurrCompany = value;
            }
        }
        
        public int maxGroups
        {
            get
            {
                return nMaxGroups;
            }
        }

        public string[] userGroups
        {
            get
            {
                // Hands out a copy, so callers changing the returned array do not alter the
                // session's groups.
                string[] userGroups_1 = new string[mUserGroups.Length];
                mUserGroups.CopyTo(userGroups_1, 0);
                return userGroups_1;
            }
            set
            {
                setGroupData(ref value);
            }
        }

        /// <summary>
        /// Copies elements 1 to the smaller of the upper bound and 5, then blanks the rest. A
        /// three-element array fills slots 1 and 2 and blanks 3 to 5; the caller's element 0 is
        /// ignored and anything past index 5 is dropped.
        /// </summary>
        private void setGroupData(ref string[] groups)
        {
            int upperBound = groups.GetUpperBound(0);

            if (upperBound > nMaxGroups)
            {
                upperBound = nMaxGroups;
            }

            for (int i = 1; i <= upperBound; i++)
            {
                mUserGroups[i] = groups[i];
            }

            for (int i = upperBound + 1; i <= nMaxGroups; i++)
            {
                mUserGroups[i] = "";
            }
        }

        public mbAPISessionData()
        {
            mUserGroups = new string[nMaxGroups + 1];
            for (int i = 0; i <= nMaxGroups; i++)
            {
                mUserGroups[i] = "";
            }
        }

        public void Dispose()
        {
            if ((object)Connection != null)
            {
                // Nulling the connection after disposing it makes a second Dispose call do
                // nothing.
                Connection.Dispose();
                Connection = null;
            }
        }

        /// <summary>
        /// Clears only the library reference and the group names; the connection is released only
        /// through Dispose.
        /// </summary>
        ~mbAPISessionData()
        {
            mObjCurrFieldLibrary = null;
            for (int i = 0; i <= nMaxGroups; i++)
            {
                mUserGroups[i] = "";
            }
        }
    }

}
