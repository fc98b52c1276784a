/*
 * Contract for object state handlers: bind a data handler and a default, calculate and validate
 * fields and the object per verb, then publish.
 */
using System;

namespace Sage.VELNENIX.API
{
  interface MBObjStateHandler
  {
    void setbase(mbAPIDataHandler dh);
    void setdef(MBObjStateHandler def);
    Int32 calculateFields(string verb, mbAPIErrorHandler errHandler);
    Int32 validateObj( string strVerb, mbAPIErrorHandler eh);
    Int32 validateFields( string strVerb, mbAPIErrorHandler eh);
    bool publishData();
  }
}
