/*
 * Splits "table.field" strings at the first dot, and offers a ReplaceFields that returns false for
 * any input without reading its arguments.
 */
using System;

namespace Sage.VELNENIX.API
{
    internal class mbAPIString
    {
        static mbAPIString()
        {
            new mbAPIGlobal();
        }

        /// <summary>
        /// Takes the part before the first dot, e.g. "job.name" gives "job" and "a.b.c" gives "a";
        /// with no dot the result is "".
        /// </summary>
        public static string GetTable(string strTableDotField)
        {
            string strTmp = string.Empty;

            strTmp = "";
            int lngSplitPos = strTableDotField.IndexOf(".") + 1;
            if (lngSplitPos > 0)
            {
                strTmp = strTableDotField.Substring(0, lngSplitPos - 1);
            }

            return strTmp;
        }

        /// <summary>
        /// Takes the part after the first dot, e.g. "a.b.c" gives "b.c"; with no dot the result is
        /// "".
        /// </summary>
        public static string GetField(string strTableDotField)
        {
            string strTmp = string.Empty;

            strTmp = "";
            int lngSplitPos = strTableDotField.IndexOf(".") + 1;
            if (lngSplitPos > 0)
            {
                strTmp = strTableDotField.Substring(lngSplitPos);
            }

            return strTmp;
        }

        public static bool ReplaceFields(string strEquation, mbAPIDataHandler dhRec)
        {
            return false;
        }
    }

}
