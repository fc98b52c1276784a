// Stand-in for the unavailable Sage.VELNENIX.PathUtilities library (PathHelper, FileAttachmentSettings). Only what
// SageVELNENIXAPI calls. The folders are settings: each comes from an environment variable when it is set,
// otherwise from the folder of this assembly.
using System;
using System.IO;

namespace Sage.VELNENIX.PathUtilities
{
  public static class FileAttachmentSettings
  {
    /// <summary>
    /// Whether attachments may be copied into the company folder and whether they may be linked where they are.
    /// Both are allowed unless VELNENIX_ATTACHMENT_COPY or VELNENIX_ATTACHMENT_LINK is set to 0, false or no.
    /// The settings are the same for every table.
    /// </summary>
    public static void IsAllowedToCopyOrLinkFiles(string table, out bool copy, out bool link)
    {
      copy = IsAllowed("VELNENIX_ATTACHMENT_COPY");
      link = IsAllowed("VELNENIX_ATTACHMENT_LINK");
    }

    private static bool IsAllowed(string variable)
    {
      string value = (Environment.GetEnvironmentVariable(variable) ?? string.Empty).Trim().ToLowerInvariant();
      return value != "0" && value != "false" && value != "no";
    }
  }

  public static class PathHelper
  {
    /// <summary>Folder of the program files (VELNENIX_PROGRAMS_FOLDER, else this assembly's folder), ending in a separator.</summary>
    public static string ProgramsFolder
    {
      get { return Folder("VELNENIX_PROGRAMS_FOLDER", Path.GetDirectoryName(typeof(PathHelper).Assembly.Location)); }
    }

    /// <summary>Folder of the shared application data such as the logs (VELNENIX_DATA_FOLDER, else ProgramsFolder).</summary>
    public static string CommonApplicationDataFolderSQL
    {
      get { return Folder("VELNENIX_DATA_FOLDER", ProgramsFolder); }
    }

    /// <summary>Name of the shared folder of the open company; set when the company is opened.</summary>
    public static string CompanyShareName { get; set; }

    /// <summary>
    /// Data folder of the open company, ending in a separator: the folder named CompanyShareName (a full path is
    /// taken as it is) under VELNENIX_COMPANIES_FOLDER, else under the Companies folder of CommonApplicationDataFolderSQL.
    /// </summary>
    public static string CompanyDataFolderUNC
    {
      get
      {
        string root = Folder("VELNENIX_COMPANIES_FOLDER", CommonApplicationDataFolderSQL + "Companies");
        string share = (CompanyShareName ?? string.Empty).Trim();
        return share.Length == 0 ? root : WithSeparator(Path.Combine(root, share));
      }
    }

    /// <summary>Full path of the gatekeeper file, in ProgramsFolder.</summary>
    public static string GatekeeperFile
    {
      get { return ProgramsFolder + GatekeeperFileName; }
    }

    public static string GatekeeperFileName
    {
      get { return "Gatekeeper.kpr"; }
    }

    /// <summary>
    /// Shortens a file name to at most len characters by cutting the end of its name part, so that the
    /// extension stays.
    /// </summary>
    public static string TruncateFileName(string f, int len)
    {
      f = f ?? string.Empty;
      if (f.Length <= len)
      {
        return f;
      }
      string extension = Path.GetExtension(f);
      if (extension.Length >= len)
      {
        return f.Substring(0, Math.Max(len, 0));
      }
      return Path.GetFileNameWithoutExtension(f).Substring(0, len - extension.Length) + extension;
    }

    private static string Folder(string variable, string fallback)
    {
      string folder = Environment.GetEnvironmentVariable(variable);
      return WithSeparator(string.IsNullOrWhiteSpace(folder) ? fallback : folder.Trim());
    }

    private static string WithSeparator(string folder)
    {
      folder = folder ?? string.Empty;
      if (folder.Length > 0 && folder[folder.Length - 1] != Path.DirectorySeparatorChar
        && folder[folder.Length - 1] != Path.AltDirectorySeparatorChar)
      {
        folder += Path.DirectorySeparatorChar;
      }
      return folder;
    }
  }
}
