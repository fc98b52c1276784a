namespace Sage.VELNENIX.API
{
    //Description: error codes used by the custom field and client handlers; each is a code of enumErrorNumber
    public static class MBBUSINESS
    {
        public const int E_NoError = (int)enumErrorNumber.eSuccess;
        public const int E_NOGKACCESSFORFIELD = (int)enumErrorNumber.eAccessFailedFor;
        public const int iDH_E_DHVERB = (int)enumErrorNumber.eInvalidRequest;
        public const int E_Generic_Message = (int)enumErrorNumber.eFailedCodedConstraint;
        public const int E_XMLTAGExists = (int)enumErrorNumber.eCannotAddDuplicateObject;
        public const int E_RecordLocked = (int)enumErrorNumber.eCannotAddReservedObject;
        public const int E_MissingReq = (int)enumErrorNumber.eMissingRequiredFieldFor;
        public const int iDH_E_CANTSAVECLCLFIELDWITHDATA = (int)enumErrorNumber.eClientContactFieldsDeprecated;
    }
}
