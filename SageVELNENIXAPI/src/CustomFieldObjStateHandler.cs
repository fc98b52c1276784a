/*
 * Contract for custom-field state objects: bind a data handler and a default, then validate by
 * verb.
 */
using System;

namespace Sage.VELNENIX.API
{
  interface CustomFieldObjStateHandler
  {
    void setbase(CustomFieldAPIDataHandler dh);
    void setdef(CustomFieldObjStateHandler def);
    Int32 validateObj(string strVerb, mbAPIErrorHandler eh);
  }
}
