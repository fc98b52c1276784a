/*
 * Holds the company name for the API session and checks database access. Init stores the name,
 * sets the path helper's company share name from a server lookup, and applies the Canada date
 * format for that edition. Attach refuses while the database connection is held exclusively.
 */
using Sage.VELNENIX.DataAccess;

using Sage.VELNENIX.PathUtilities;

namespace Sage.VELNENIX.API
{
    internal class mbAPICompany 
    {

        string mvarName = "";
        string mvarPath = "";

        const string OBJECT_NAME = "Company";

        public string name
        {
            get
            {
                return mvarName;
            }
        }

        public string path
        {
            get
            {
                return mvarPath;
            }
        }

        public bool ThisInstanceHasExclusiveAccess { get; set; }

        /// <summary>
        /// Always returns true. The share name is set before the name and the exclusive-access flag
        /// are stored.
        /// </summary>
        public bool Init(string strCompanyName,bool thisInstanceHasExclusiveAccess)
        {
            bool rc;

            string companyPath = string.Empty;
            PathHelper.CompanyShareName = MiddleMan.GetCompanyShareName(DatabaseConnection.Server, strCompanyName);


            rc = false;
            mvarName = strCompanyName;
            mvarPath = companyPath;

            // Ensure that Canadian products companies always use the Canada
            // date format no matter what the user or machine time locale is.
            if (Mod_Gate.GetProductEdition() == ProductEdition.Canada)
            {
                Sage.VELNENIX.BusinessLogic.Date.SetCompanyCanadaDateFormat();
            }

            ThisInstanceHasExclusiveAccess = thisInstanceHasExclusiveAccess;

            rc = true;
            return rc;
        }

        public bool Attach()
        {
            bool rc;
            rc = false;

            // Returns false while the singleton connection reports exclusive access, and true
            // otherwise.
            if (DatabaseConnection.singleton.ExclusiveAccess)
                return false;

            rc = true;
            return rc;
        }

        /// <summary>
        /// Runs once on first use of the type and constructs an mbAPIGlobal that is not kept.
        /// </summary>
        static mbAPICompany()
        {
            new mbAPIGlobal();
        }
    }
}
