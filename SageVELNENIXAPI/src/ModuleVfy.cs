using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using Sage.VELNENIX;
using Sage.VELNENIX.DataAccess;
using Sage.VELNENIX.BusinessLogic;
using Sage.VELNENIX.PathUtilities;
using Sage.VELNENIX.StringUtilities;
using Log = Sage.Diagnostics.Log;

namespace Sage.VELNENIX.API
{
  internal class ModuleVfy
  {
    static ModuleVfy()
    {
      new mbAPIGlobal();
    }

    public static bool ProgramVersionsMatch()
    {
        int iMajor = 0;
        int iMinor = 0;
        iMajor = FileVersionInfo.GetVersionInfo(Path.Combine(PathHelper.ProgramsFolder, "Sage100Contractor.exe")).FileMajorPart;
        iMinor = FileVersionInfo.GetVersionInfo(Path.Combine(PathHelper.ProgramsFolder, "Sage100Contractor.exe")).FileMinorPart;
        if (iMajor == mbAPIGlobal.AppMajorVersion && iMinor == mbAPIGlobal.AppMinorVersion)
        {
            return true;
        }
        else
        {
            return false;
        }
    }


    /*-----------------------------------------------------------------------------------------------------------
    Description
      Reads a user's user list data
              Arguments :  Group - Returns group1 - group5 values for this user
                            CurUsr - trimmed, uppercase login name of user to check
    Calls     MiddleMan_Extensions.ReadData, MiddleMan.GetField, MBString.Str_Pad_Wrd, MBString.Str_Nxt_Str, Security.IsUserSupervisor
    Returns   -1 if user is in the user list, or login name is supervisor; 0 otherwise
    ------------------------------------------------------------------------------------------------------------*/
    public static int Dbs_Vfy_Usr_Internal(Sage.S100C.SQL.Connection connection, ref string CurUsr, string[] Group)
    {
      int intRetVal = 0;
      string[] strGroup = new string[2];
      string[] dGroup = new string[11];
      intRetVal = 0;

      string strCur_Usr = string.Empty;
      string strSavVoid = string.Empty;
      string strSearch = string.Empty;
      string strSEC_DATA = string.Empty;

      string strGroupNo = string.Empty;
      string strSavData = string.Empty;
      string strVoidData = string.Empty;
      string strPeriodData = string.Empty;
      string strChkData = string.Empty;

      int[] iGroup = new int[11];

      if (CurUsr.Length != 0)
      {
        strSavVoid = "Select group1,group2,group3,group4,group5 From Usrlst Where Ucase$(Usrlst.usrnme) = '" + MBString.Str_Pad_Wrd(CurUsr.ToUpper(), 128).Replace("'", "''") + " '";
        RowData table = MiddleMan_Extensions.ReadData(connection, strSavVoid, true, false);

        if (table.Count() > 0)
        {
          List<string> result = table.GetFieldData();
          strGroup = MBString.ConvertToStringArray(result[0]);

          for (int i = 1; i <= 5; i++)
          {
            if (strGroup[i].Length > 0)
            {
              strSEC_DATA = MiddleMan.GetField(connection, "grplst", "pmsave,pmvoid,chgprd,prtchk", strGroup[i].Trim(), "recnum");
              strGroupNo = strSavData = strVoidData = strPeriodData = strChkData = string.Empty;
              if (strSEC_DATA.Length > 0)
              {
                strGroupNo = strGroup[i].Trim();
                strSavData = MBString.Str_Nxt_Str(1, ref strSEC_DATA, "\t");
                strVoidData = MBString.Str_Nxt_Str(1, ref strSEC_DATA, "\t");
                strPeriodData = MBString.Str_Nxt_Str(1, ref strSEC_DATA, "\t");
                strChkData = MBString.Str_Nxt_Str(1, ref strSEC_DATA, "\t");
              }
              Group[i] = strGroupNo + "|" + strSavData + "|" + strVoidData + "|" + strPeriodData + "|" + strChkData;
            }
            else
            {
              Group[i] = "";
            }
          }
          intRetVal = -1;
        }
        else if (Security.IsUserSupervisor(CurUsr))
        {
          intRetVal = -1;
        }
      }
      return intRetVal;
    }


    /*-----------------------------------------------------------------------------------------------------------
    Description
      Returns whether the specified security modules are available to the current user's group(s)
              Arguments: Mnu1 - security module id to check
                        Mnu2 - second level security module id to check
                        Mnu3 - third level security module id to check
                        CurUsr - login name of the current user
                        Group(1) through Group(5) - group values of the current user
                        PmSave - Returns true if any of the current user's groups have the Allow option selected for save
                        PmVoid - Returns true if any of the current user's groups have the Allow option selected for Void
                        PmPrd - Returns true if any of the current user's have the Allow option selected for Change Period
                        PmChk - Returns true if any of the current user's have the Allow option selected for Print Checks
    Calls     Security.GetSecurityGroupsForMenu, Security.IsUserSupervisor, MBString.Str_Nxt_Str, MBString.Str_Num_Val
    Returns   true or false
    ------------------------------------------------------------------------------------------------------------*/
    public static bool Dbs_Vfy_Grp_Internal(int Mnu1, int Mnu2, int Mnu3, string CurUsr, string[] Group, ref bool PmSave, ref bool PmVoid, ref bool PmPrd, ref bool PmChk)
    {
      bool boolRetVal = false;

      string strGroupNo = string.Empty;
      string strData = string.Empty;
      string strTmpData = string.Empty;
      StringBuilder strSSGrp;
      string strVoidData, strPeriodData, strChkData;

      strSSGrp = new StringBuilder(string.Empty);
      strVoidData = "";
      strPeriodData = "";
      strChkData = "";
      int intGpNo = 0;

      List<int> Grps = Security.GetSecurityGroupsForMenu(mbAPIGlobal.GetController().Session.Connection, Mnu1, 0, 0);
      bool found = false;
      if (Grps.Count > 0 && !Security.IsUserSupervisor(CurUsr))
      {
        foreach (int i in Grps)
        {
          for (int j = 1; j <= 5; j++)
          {
            strData = Group[j];
            intGpNo = (int)MBString.Str_Num_Val(MBString.Str_Nxt_Str(1, ref strData, "|"));
            if (intGpNo == i)
            {
              found = true;
              strSSGrp.Append(MBString.Str_Nxt_Str(1, ref strData, "|") + "|");
              strVoidData += MBString.Str_Nxt_Str(1, ref strData, "|") + "|";
              strPeriodData += MBString.Str_Nxt_Str(1, ref strData, "|") + "|";
              strChkData += MBString.Str_Nxt_Str(1, ref strData, "|") + "|";
            }
          }
        }
        if (!found)
        {
          return false;
        }
        else
        {
          boolRetVal = true;
        }
      }
      else
      {
        boolRetVal = true;
      }

      if (Mnu2 != 0)
      {
        List<int> Grps2 = Security.GetSecurityGroupsForMenu(mbAPIGlobal.GetController().Session.Connection, Mnu1, Mnu2, 0);
        found = false;
        if (Grps2.Count > 0 && !Security.IsUserSupervisor(CurUsr))
        {
          strSSGrp = new StringBuilder("");
          strVoidData = ""; strPeriodData = ""; strChkData = "";
          foreach (int i in Grps2)
          {
            for (int j = 1; j <= 5; j++)
            {
              strData = Group[j];
              intGpNo = (int)MBString.Str_Num_Val(MBString.Str_Nxt_Str(1, ref strData, "|"));
              if (intGpNo == i)
              {
                found = true;
                strSSGrp.Append(MBString.Str_Nxt_Str(1, ref strData, "|") + "|");
                strVoidData += MBString.Str_Nxt_Str(1, ref strData, "|") + "|";
                strPeriodData += MBString.Str_Nxt_Str(1, ref strData, "|") + "|";
                strChkData += MBString.Str_Nxt_Str(1, ref strData, "|") + "|";
              }
            }
          }
          if (!found)
          {
            return false;
          }
          else
          {
            boolRetVal = true;
          }
        }
        else
        {
          boolRetVal = true;
        }
      }

      if (Mnu3 != 0)
      {
        List<int> Grps3 = Security.GetSecurityGroupsForMenu(mbAPIGlobal.GetController().Session.Connection, Mnu1, Mnu2, Mnu3);
        found = false;
        if (Grps3.Count > 0 && !Security.IsUserSupervisor(CurUsr))
        {
          strSSGrp = new StringBuilder("");
          strVoidData = ""; strPeriodData = ""; strChkData = "";
          foreach (int i in Grps3)
          {
            for (int j = 1; j <= 5; j++)
            {
              strData = Group[j];
              intGpNo = (int)MBString.Str_Num_Val(MBString.Str_Nxt_Str(1, ref strData, "|"));
              if (intGpNo == i)
              {
                found = true;
                strSSGrp.Append(MBString.Str_Nxt_Str(1, ref strData, "|") + "|");
                strVoidData += MBString.Str_Nxt_Str(1, ref strData, "|") + "|";
                strPeriodData += MBString.Str_Nxt_Str(1, ref strData, "|") + "|";
                strChkData += MBString.Str_Nxt_Str(1, ref strData, "|") + "|";
              }
            }
          }
          if (!found)
          {
            boolRetVal = false;
          }
          else
          {
            boolRetVal = true;
          }
        }
        else
        {
          boolRetVal = true;
        }
      }
      if (strSSGrp.ToString().Length == 0)
      {
        for (int i = 1; i <= 5; i++)
        {
          strData = Group[i];
          intGpNo = (int)MBString.Str_Num_Val(MBString.Str_Nxt_Str(1, ref strData, "|"));
          if (intGpNo > 0)
          {
            strSSGrp.Append(MBString.Str_Nxt_Str(1, ref strData, "|") + "|");
            strVoidData += MBString.Str_Nxt_Str(1, ref strData, "|") + "|";
            strPeriodData += MBString.Str_Nxt_Str(1, ref strData, "|") + "|";
            strChkData += MBString.Str_Nxt_Str(1, ref strData, "|") + "|";
          }
        }
      }
      PmSave = strSSGrp.ToString().IndexOf('Y') >= 0;
      PmVoid = strVoidData.IndexOf('Y') >= 0;
      PmPrd = strPeriodData.IndexOf('Y') >= 0;
      PmChk = strChkData.IndexOf('Y') >= 0;

      return boolRetVal;
    }


    /*------------------------------------------------------------------------------------------
    Description:
      Confirms the current user belongs to one of a series of security groups
              Arguments: Grps - security group numbers to check
                        Group - group numbers for current user
    Calls     Security.IsCurrentUserSupervisor, MBString.Str_Num_Val
    Returns   True if current user belongs to one of the groups in Grps, False otherwise
    ------------------------------------------------------------------------------------------*/
    public static bool Dbs_Scr_Lst_Modified(List<int> Grps, string[] Group)
    {
      bool boolRetVal = false;

      if (Grps.Count == 0)
      {
        return true;
      }
      if (Security.IsCurrentUserSupervisor)
      {
        return true;
      }
      foreach (int i in Grps)
      {
        for (int j = 1; j <= 5; j++)
        {
          if (Group[j].Length != 0)
          {
            if (i == (int)MBString.Str_Num_Val(Group[j].Substring(0, Math.Min(Group[j].Length, Group[j].IndexOf('|'))).ToUpper()))
            {
              boolRetVal = true;
              break;

            }
          }
        }
      }
      return boolRetVal;
    }

    public static List<int> GetFieldGroupSecurity(Sage.S100C.SQL.Connection connection, string strTableDotField)
    {
      List<int> objGroups = new List<int>();

      string strTable = strTableDotField.Substring(0, 6);
      string strField = strTableDotField.Substring(7);
      objGroups = Security.GetSecurityGroupsForField(connection, strTable, strField);

      return objGroups;
    }
  }
}
