/*
 * Contract for ledger posting: postTrans posts a transaction and outputs a ledger record number
 * and GUID, and postCalcs takes those same values as inputs.
 */
using System;
using Sage.S100C.SQL;

namespace Sage.VELNENIX.API
{
  interface GLObjStateHandler
  {
    void setbase(mbAPIDataHandler dh);
    Int32 postTrans(Transaction transaction, out decimal ledgerRecord, out string ledgerGUID);
    enumErrorNumber postCalcs(Transaction transaction, string parentGuid, decimal ledgerRecord, string ledgerGUID,
      out string errorMessage);
  }
}
