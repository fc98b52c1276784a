// Stand-in for the unavailable Sage.VELNENIX.FileUtilities library (MBFile, PathUtils). Only what
// SageVELNENIXAPI calls.
using System;
using System.IO;
using Sage.VELNENIX.PathUtilities;

namespace Sage.VELNENIX.FileUtilities
{
  public static class MBFile
  {
    /// <summary>True when f names an existing file.</summary>
    public static bool Exist(string f)
    {
      return !string.IsNullOrWhiteSpace(f) && File.Exists(f);
    }

    /// <summary>
    /// Full path of a file that does not exist yet in the temporary folder, with the extension ext (given
    /// with or without its dot). The file itself is not created.
    /// </summary>
    public static string CreateUniqueFileNameInTempfile(string ext)
    {
      string extension = (ext ?? string.Empty).Trim().TrimStart('.');
      string path;
      do
      {
        string name = Guid.NewGuid().ToString("N");
        path = Path.Combine(Path.GetTempPath(), extension.Length > 0 ? name + "." + extension : name);
      }
      while (File.Exists(path) || Directory.Exists(path));
      return path;
    }
  }

  public static class PathUtils
  {
    /// <summary>
    /// The full path of an attachment. A network path (\\server\share\..., //server/share/...) or an absolute
    /// path is kept; a relative path, as attachments are stored relative to the company data folder, is placed
    /// under PathHelper.CompanyDataFolderUNC. isNetworkPath tells whether the result is such a shared path.
    /// </summary>
    public static string ConvertAttachmentPathToUNC(string p, ref bool isNetworkPath)
    {
      string path = (p ?? string.Empty).Trim();
      if (path.Length == 0)
      {
        isNetworkPath = false;
        return path;
      }
      if (path.StartsWith(@"\\") || path.StartsWith("//"))
      {
        isNetworkPath = true;
        return path;
      }
      if (Path.IsPathRooted(path))
      {
        isNetworkPath = false;
        return path;
      }
      isNetworkPath = true;
      if (Path.DirectorySeparatorChar != '\\')
      {
        path = path.Replace('\\', Path.DirectorySeparatorChar);
      }
      return PathHelper.CompanyDataFolderUNC + path.TrimStart(Path.DirectorySeparatorChar);
    }

    /// <summary>True for a full path whose folder and file name are well formed.</summary>
    public static bool IsValidPathAndFileName(string p)
    {
      if (string.IsNullOrWhiteSpace(p) || p.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
      {
        return false;
      }
      try
      {
        string name = Path.GetFileName(p);
        return Path.IsPathRooted(p) && !string.IsNullOrWhiteSpace(name)
          && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && !string.IsNullOrEmpty(Path.GetDirectoryName(p));
      }
      catch (ArgumentException)
      {
        return false;
      }
    }
  }
}
