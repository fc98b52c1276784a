/*
 * Defines the numeric codes the API shares: buffering and edit-state flags, handler kinds, add-key
 * rules, module numbers, product editions and error numbers. Several enums give one value two
 * names, so code that works from the value sees only one member. Enum.ToString on such a value may
 * return either name, and a switch cannot have case labels for both names of one value. Enums that
 * start at 1 have no member for 0, so a default or uninitialised value of those types matches none
 * of their named cases.
 */
using System;

namespace Sage.VELNENIX.API
{
  /// <summary>
  /// Buffering modes numbered 0 to 2. ReadBufferFlags below lists the same modes in the same order
  /// with the same values, so a cast between the two maps each member to its like-named
  /// counterpart.
  /// </summary>
  public enum enumReadBufferFlags
  {
    eNoBuffering = 0,
    eRecordsOnly,
    eRecordsMemos
  }
  public enum enumUsrEditState
  {
    eReadWrite = 0,
    eReadOnly,
    eAddOnly,
    /// <summary>
    /// eEditable is another name for eReadWrite and both equal 0, so a test against either name
    /// matches the same value.
    /// </summary>
    eEditable = eReadWrite
  }

    /// <summary>
    /// NoChange is 0, so a SetBuffer left at its default value asks for no change.
    /// </summary>
    public enum SetBuffer
  {
    NoChange,
    StartBuffer,
    EndBuffer
  }

  public enum ReadBufferFlags
  {
    NoBuffering,
    RecordsOnly,
    RecordsMemos
  }

  /// <summary>
  /// Starts at 1, so 0 is not a member. eInputNotProcessed in enumErrorNumber has the same value,
  /// 1, but comparing the two types needs an explicit cast.
  /// </summary>
  public enum enumInputProcessStatus
  {
    enumInputNotPrecessed = 1,
    enumInputProcessed
  }

  /// <summary>
  /// Numbered 1 to 4; 0 names no handler type.
  /// </summary>
  public enum enumMBHandlerType
  {
    eMBDataHandler = 1,
    eMBQryHandler,
    eMBListHandler,
    eMBGLHandler
  }

  /// <summary>
  /// Error numbers are grouped by range: 0 is success, 500 to 504 are deprecated-field notices, 999
  /// covers several warnings together, and 5005 and 5006 concern initialisation and the data
  /// source. 10000 to 10014 are session and connection failures, and the 10600s cover the request
  /// XML and its session and company nodes. The 12000s hold add, SQL and access errors, the 14050s
  /// field validation, the 14200s constraint checks, 14300 to 14403 invoice, inventory and ledger
  /// rules, and the 15000s licensing. Gaps such as 10011, 10012 and 14212 have no member.
  /// </summary>
  public enum enumErrorNumber
  {
    /// <summary>
    /// eSuccess.
    /// </summary>
    eSuccess = 0,

    eInputNotProcessed = 1,

    eJobContactFieldsDeprecated = 500,
    eClientContactFieldsDeprecated = 501,
    eVendorContactFieldsDeprecated = 502,
    eVendorPaymentAndActivityFieldsDeprecated = 503,
    eUseTaxRateFieldDeprecated = 504,

    eMultipleWarnings = 999,

    eAPINotIntialized = 5005,
    eDataSourceNotSet = 5006,
    eInternalError = 10000,
    eSqlServerConnectionFailed = 10001,
    eMissingUsername = 10002,
    eMissingUsernameNode = 10003,
    eUserIsSupervisor = 10004,
    eUserIsNotAMemberOfAPIGroup = 10005,
    eCompanyExclusiveAccess = 10006,
    eAPIIsNotAcceptingRequests = 10007,
    eSqlServerDoesNotMeetMinumumRequirements = 10008,
    eSqlServerDataUpdateError = 10009,
    eCompanyNeedsUpgradeScript = 10010,
    eCompanyDifferentFromExclusiveAccessCompany = 10013,
    eCompanyAdministratorRequiredToAddCustomFields = 10014,
    eInvalidXml = 10600,
    eSchemaFail = 10601,
    eVersionMismatch = 10602,
    eMissingMBXMLSessionRqNode = 10603,
    eMissingCompany = 10604,
    eMissingCompanyNode = 10605,
    eInvalidCompanyName = 10606,

    eNoMBXMLRequests = 10607,
    eDuplicateId = 11001,


    /// <summary>
    /// eCannotAddReservedObject (12001) can also be reached as eEmployeeNumberWithSnapShot in the
    /// name block further down.
    /// </summary>
    eCannotAddDuplicateObject = 12000,
    eCannotAddReservedObject = 12001,
    //xml errors
    eMissingSQLStatement = 12601,

    eMissingSelectStatementInSQL = 12602,
    eInvalidTableName = 12603,
    eSQLParseFailure = 12604,
    eInvalidColumnName = 12605,

    eInvalidRequest = 12800,

    eUserDoesNotHaveAccessTo = 12801,
    eInvalidObjectReference = 12802,
    eAccessFailedFor = 12803,
    eObjectIsLocked = 12804,
    eObjectLineNotFound = 12805,
    eSensitiveObjectNotOptedIn = 12806,
    eFieldIsLocked = 12850,

    /// <summary>
    /// 14050 to 14057 report failures on single fields: foreign keys, dependencies, budgets,
    /// required and inactive fields.
    /// </summary>
    eValidationFailedFor = 14050,
    eInvalidForeignKey = 14051,
    eInvalidField = 14052,
    eDependencyExists = 14053,
    ePOExceedsBudget = 14054,
    eSubcontractExceedsBudget = 14055,
    eMissingRequiredFieldFor = 14056,
    eInactiveFieldFor = 14057,

    //constraint processing errors
    eFailedConstraintRule = 14200,
    eFailedCodedConstraint = 14201,
    eFailedJobLevelSecurityAccess = 14202,
    eFailedWithFollowingWarnings = 14203,
    eFailedWarningMessagesMatch = 14204,
    eFailedPayrollSecurityAccess = 14205,
    eFailedRequirePayrollAccess = 14206,
    eFailedPayTypeMatch = 14207,
    eFailedDurationNotAllowed = 14208,
    eFailedSystemPayTypePayRate = 14209,
    eFailedPayRateRequired = 14210,
    eFailedSystemPayTypePieceRequired = 14211,
    /// <summary>
    /// 14212 is skipped, so eFailedDurationRequired is 14213 and the members after it are one
    /// higher than their position suggests.
    /// </summary>
    eFailedDurationRequired = 14213,
    eFailedPiecesRequiredForPiecePay = 14214,
    eFailedJobStatusMatch = 14215,

    //misc api error codes
    eInvoiceWithNoInvoiceTotal = 14300,
    eInvalidWorkOrderNumber = 14301,
    ePaidInvoiceWithCostEntered = 14302,
    eInvoiceDiscountRetentionToPayMustBeNegative = 14303,
    eInvoiceDiscountRetentionToPayOverInvoiceBalance = 14304,
    eAccountMissingRequiredCostType = 14305,
    ePeriodPriorToReferencedInvoicePeriod = 14306,
    ePostingYearNotInCurrentBooks = 14307,
    eLockedAccountingPeriod = 14308,
    eJobEntryRequiredForJobSecurity = 14309,
    ePartRequiredForInventoryPosting = 14310,
    ePartRequiredWithLocation = 14311,
    ePartRequiredWithSerialNumber = 14312,
    eVendorRequiresPurchaseOrder = 14313,
    eMissingRequiredInventoryLocation = 14314,
    eInventoryPostingToNonInventoryPart = 14315,
    eInvalidPartQuantityForSerializedPart = 14316,
    eMissingRequiredPartSerialNumber = 14317,
    eInventoryPostingMissingRequiredPrice = 14318,
    ePartSerialNumberNotUnique = 14319,
    eMissingInventoryOffsetAccount = 14320,
    eMissingRequiredJobCost = 14321,
    eJobCostNotEqualToLedger = 14322,
    eWIPPostingtNotEqualToJobCost = 14323,
    eJobCostByTypeNotEqualToLedger = 14324,
    eMissingRequiredEquipmentCost = 14325,
    eEquipmentCostNotEqualToLedger = 14326,
    eJobCostExceedBudget = 14327,

    /// <summary>
    /// 14328 to 14344 cover invoices tied to purchase orders and subcontracts. Most of them also
    /// have a second name in the block below; for example,
    /// eInvalidApInvoicePOAndSubcontractConnected equals 14328. 14334 and 14335 have no second
    /// name.
    /// </summary>
    eInvoiceHasBothPOAndSubcontract = 14328,
    ePurchaseOrderNotFound = 14329,
    eJobSecurityAccessViolationOnPOJob = 14330,
    eVendorMismatchWithPO = 14331,
    eJobMismatchWithPO = 14332,
    ePhaseMismatchWithPO = 14333,
    eLineQuantityExceedsPOBalance = 14334,
    eInvoiceTotalExceedsPOBalance = 14335,
    eJobSecurityAccessViolationOnSubcontractJob = 14336,
    eSubcontractHasRefusedStatus = 14337,
    eVendorMismatchWithSubcontract = 14338,
    eJobMismatchWithSubcontract = 14339,
    ePhaseMismatchWithSubcontract = 14340,
    eInvoiceMissingSubcontractLineRef = 14341,
    eInvoiceSubcontractLineRefNotFound = 14342,
    eInvalidInvoiceSubcontractLineQuantity = 14343,
    eInvoiceSubcontractRecordNotFound = 14344,
    eInvoiceDiscountRetentionToPayMustBePositive = 14345,
    eInvoiceWithNoUseTaxDistrict = 14346,
    eMissingUseTaxPostingAccount = 14347,
    eInvalidUseTaxPostingAccount = 14348,
    eVendorRequiresUseTax = 14349,
    eVendorRequiresSubcontract = 14350,
    eVendorRequiresPOOrSubcontract = 14351,
    eSecondaryPayeesExceedInvoiceTotal = 14352,
    eSecondaryPayeesExceedInvoiceBalance = 14353,
    eToPayExceedBalanceLessDiscountLessRetention = 14354,
    /// <summary>
    /// Each code from 14355 to 14367 also has a second name in the block below; for example,
    /// ePaymentVendorMismatch resolves to 14357.
    /// </summary>
    eAPInvoiceRecordNotFound = 14355,
    eAPInvoiceAlreadyPaid = 14356,
    eAPInvoiceVendorNotMatchingVendorPaid = 14357,
    eAPInvoiceDiscountTakenExceedsDiscountAvailable = 14358,
    eAPInvoicePayByCreditCardInvalidAccount = 14359,
    eAPInvoicePayByCreditCardMissingSubaccount = 14360,
    eAPInvoicePayNegativeTotal = 14361,
    eAPInvoicePaySubcontractHoldPayment = 14362,
    eAPInvoicePayAccountNotCashRange = 14363,
    eAPInvoicePayForInvoiceWithSetToPay = 14364,
    eAPinvoicePayExceedBalanceLessDiscountLessRetention = 14365,
    eAPinvoicePayExceedBalanceLessDiscount = 14366,
    eAPInvoicePayForVoidedInvoice = 14367,

    /// <summary>
    /// 14400 to 14403 are general-ledger checks, starting with the rule that debits must balance
    /// credits.
    /// </summary>
    eTotalDebitsNotEqualToTotalCredit = 14400,
    eGeneralLedgerJobCostMissingPayType = 14401,
    eGeneralLedgerZeroJobCostAmount = 14402,
    eGeneralLedgerLaborCostTypeNotAllowed = 14403,

    /// <summary>
    /// 15015 to 15036 report licensing and hosting conditions. The numbering has gaps, so a value
    /// such as 15016 matches no member.
    /// </summary>
    eDisconnectedNowMustReconnect = 15015,
    eAllLicensesInUse = 15017,
    eLicenseGroupDoesNotExist = 15019,
    eProdExpirationExpired = 15025,
    eLicenseManagementNetworkCommunicationError = 15032,
    eActivationTimePeriodExpired = 15033,
    eLicenseNotFound = 15034,
    eLicenseManagementServiceUnspecifiedError = 15035,
    eAPIDisabledInHostedEnvironment = 15036,

    //names the handlers use for the codes above
    eSQLExecuteError = eSqlServerDataUpdateError,
    eUnexpectedError = eInternalError,
    eUnknownRequest = eInvalidRequest,
    eEmployeeNumberWithSnapShot = eCannotAddReservedObject,
    eInvalidInvoiceUseTax = eUseTaxRateFieldDeprecated,
    eNoPermissionToGrantAdminRights = eFailedRequirePayrollAccess,
    eLedgerAccount = eFailedCodedConstraint,
    eWarned = eFailedWithFollowingWarnings,
    eProgram = eFailedWarningMessagesMatch,
    ePayTypeDoesntMatchSysType = eFailedPayTypeMatch,
    eAllowedHoursMustBeZero = eFailedDurationNotAllowed,
    eMustHaveValidPayTypeIfRateIsEntered = eFailedSystemPayTypePayRate,
    eMustHaveValidPayTypeForCertCost = eFailedSystemPayTypePieceRequired,
    /// <summary>
    /// ePeriodMissing and ePeriodLocked resolve to 14307 and 14308.
    /// </summary>
    ePeriodMissing = ePostingYearNotInCurrentBooks,
    ePeriodLocked = eLockedAccountingPeriod,
    eInvalidApInvoicePOAndSubcontractConnected = eInvoiceHasBothPOAndSubcontract,
    eInvalidNoApInvoicePOConnected = ePurchaseOrderNotFound,
    eInvalidApInvoiceNoAccessToJobRecord = eJobSecurityAccessViolationOnPOJob,
    eInvalidVendorNumberOnApInvoicePOConnected = eVendorMismatchWithPO,
    eInvalidJobNumberOnApInvoicePOConnected = eJobMismatchWithPO,
    eInvalidPhaseNumberOnApInvoicePOConnected = ePhaseMismatchWithPO,
    eInvalidApInvoiceNoAccessToSubcontractJob = eJobSecurityAccessViolationOnSubcontractJob,
    eInvalidStatusOnSubcontract = eSubcontractHasRefusedStatus,
    eInvalidVendorOnApInvoiceSubcontractConnected = eVendorMismatchWithSubcontract,
    eInvalidJobOnApInvoiceSubcontractConnected = eJobMismatchWithSubcontract,
    eInvalidPhaseOnApInvoiceSubcontractConnected = ePhaseMismatchWithSubcontract,
    eInvalidSubcontractLinenumField = eInvoiceMissingSubcontractLineRef,
    eInvalidSubcontractReferenceOnApInvoice = eInvoiceSubcontractLineRefNotFound,
    eInvalidSubcontractQuantityOnApInvoice = eInvalidInvoiceSubcontractLineQuantity,
    eInvalidSubconRecordLocator = eInvoiceSubcontractRecordNotFound,
    eInconsistentLines = eAPInvoiceRecordNotFound,
    ePaymentOnUnpostedInvoice = eAPInvoiceAlreadyPaid,
    ePaymentVendorMismatch = eAPInvoiceVendorNotMatchingVendorPaid,
    ePaymentGreaterDiscountAllowed = eAPInvoiceDiscountTakenExceedsDiscountAvailable,
    eNotCreditCardAccount = eAPInvoicePayByCreditCardInvalidAccount,
    eCreditCardPaymentMethodWithoutSubledgerAccount = eAPInvoicePayByCreditCardMissingSubaccount,
    eInvalidPayment = eAPInvoicePayNegativeTotal,
    eInvoicePaidForSubcontractWithPRFormWithoutContractor = eAPInvoicePaySubcontractHoldPayment,
    eCashOrBankAccountIsRequired = eAPInvoicePayAccountNotCashRange,
    eInvoicePaymentIsLocked = eAPInvoicePayForInvoiceWithSetToPay,
    ePaymentsAndDiscountsBlockedByRetention = eAPinvoicePayExceedBalanceLessDiscountLessRetention,
    /// <summary>
    /// The B name maps to 14366 and the plain name maps to 14365, so the two stay distinct values.
    /// </summary>
    ePaymentsAndDiscountsBlockedByRetentionB = eAPinvoicePayExceedBalanceLessDiscount,
    ePaymentOnCanceledInvoice = eAPInvoicePayForVoidedInvoice,

    }

  /// <summary>
  /// Has no access modifier, so it is internal to the assembly. US, Measure and BaseLine all equal
  /// 0, so only Canada (1) differs from the default value.
  /// </summary>
  enum ProductEdition
  {
    US = 0,
    Canada = 1,
    Measure = US,
    BaseLine = US
  }

  
  /// <summary>
  /// eInvalidInput is -1, outside the 0 to 2 range of the add rules. A default enumAddKey is
  /// eAddNotAllowed (0).
  /// </summary>
  public enum enumAddKey
  {
	  eInvalidInput = -1,
	  eAddNotAllowed = 0,
	  eAddKeyAutoGenerated = 1,
	  eAddKeyRequired = 2
	}

  /// <summary>
  /// Enum used in API to list module(s).
  /// </summary>
  public enum enumModules
  {
    /// <summary>
    /// Numbered from 1, so 0 names no module.
    /// </summary>
    eEstimating = 1,
    eService = 2,
    eInventory =3,
    eDocumentControl = 4,
    eEquipment=5
  }
}
