/*
 * Static cache-timer calls: the active flag is never set true, CacheTimerFired returns 0, and
 * reset and stop do nothing.
 */
using ADODB;
using Sage.VELNENIX.FileUtilities;
using Sage.VELNENIX.PathUtilities;
using Sage.VELNENIX.SMBDBHandle;
using Sage.VELNENIX.StringUtilities;
using Sage.VELNENIX.DateUtilities;
using Sage.VELNENIX.Foundation;
using Sage.Diagnostics;

namespace Sage.VELNENIX.API
{
    class modTimer
    {
        const int mlngCACHE_TIMEOUT_SEC = 60;  //1 min.
 
        static bool mblnCacheTimerActive = false;

        /// <summary>
        /// Creates an mbAPIGlobal before the class is first used.
        /// </summary>
        static modTimer()
        {
            new mbAPIGlobal();
        }
         
        public static bool IsCacheTimerActive()
        {
            return mblnCacheTimerActive;
        }


        public static int CacheTimerFired()
        {
            return 0;
        }


        public static void CacheTimerReset()
        {
        }

        public static void CacheTimerStop()
        {
           
        }
    }
}
