/*
 * Counts the rows that a SQL query returns, running it through the current controller session's
 * connection.
 */
namespace Sage.VELNENIX.API
{
    using Sage.VELNENIX.DataAccess;
    using System;

    internal class QueryCount
    {
        static QueryCount()
        {
            new mbAPIGlobal();
        }

        public static int Dbs_Qry_Cnt(string connection, string SqlQry)
        {
            RowData rs = MiddleMan_Extensions.ReadData(mbAPIGlobal.GetController().Session.Connection, SqlQry, false, false);
            int i = rs.Count();
            return i;
        }
    }
}
