using System.IO;

using Sage.VELNENIX;
using Sage.VELNENIX.FileUtilities;
using Log = Sage.Diagnostics.Log; 

namespace Sage.VELNENIX.API
{
 internal class Mod_fil
  {
    static Mod_fil()
    {
      new mbAPIGlobal();
    }

    /*------------------------------------------------------------------------------------------
    Description
      Reports whether a physical file or directory exists
              Arguments: fileName - path and name of file to check
    Calls     MBFile.Exist, Directory.Exists
    Returns   true if file or directory exists, false otherwise
    ------------------------------------------------------------------------------------------*/
    public static bool Exist(string fileName)
    {
      if (MBFile.Exist(fileName) || Directory.Exists(fileName))
      {
        return true;
      }
      else
      {
        return false;
      }
    }


    /*------------------------------------------------------------------------------------------
    Description
      Creates a unique file name in the Temp directory
              Arguments: fileExt - extension to add to the file name
    Calls     MBFile.CreateUniqueFileNameInTempfile
    Returns   Full path and file name
    ------------------------------------------------------------------------------------------*/
    public static string CreateUniqueFileNameInTempfile(string fileExt)
    {
      return MBFile.CreateUniqueFileNameInTempfile(fileExt);
    }
  }
}
