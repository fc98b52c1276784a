/*
 * Builds the data handler for an API object name and verb. It first reports usage, then returns
 * null for names the field library does not know or that are line-table objects. Otherwise it
 * initializes a new mbAPIDataHandler and chooses a specialized state handler by exact object name.
 * Some objects reset shared globals first, either always or only for certain verbs through
 * ResetGLGlobals. A specialized handler gets a generic MBObjStateHandler_CoClass, bound to the
 * same data handler, as its default to delegate to. Unlisted names use that generic class
 * directly. The chosen handler and the data handler are then linked.
 */
using System.Collections.Generic;
using Sage.ApplicationTelemetry;
using Sage.ApplicationTelemetry.Datum;
using Sage.VELNENIX.DataAccess;

namespace Sage.VELNENIX.API
{
    internal class DataHandlerFactory
    {
        static DataHandlerFactory()
        {
            new mbAPIGlobal();
        }

        /// <summary>
        /// Callers must handle a null result, which is returned for unknown or line-table objects.
        /// </summary>
        public mbAPIDataHandler getInstance(string strObjName, string strVerb)
        {
            // Usage is reported before the name is checked, so rejected names are reported too.
            ReportUsage(strObjName, strVerb);

            mbAPIDataHandler dh = null;

            mbAPIFieldLibrary fdlib = mbAPIGlobal.GetFldLib();

            // Object name must not be blank or a linetable object
            if (fdlib.getObjIndex(strObjName) == 0 || fdlib.isLineTblObj(strObjName))
            {
                return dh;
            }

            dh = new mbAPIDataHandler();
            dh.Init(strObjName);

            // Create ObjStateHandler
            MBObjStateHandler handler = null;
            // Matching is exact and case-sensitive; any name not listed leaves handler null and
            // falls back to the generic class below.
            switch (strObjName)
            {
                case "APInvoice":
                    // These objects reset the globals for every verb, unlike the ones that go
                    // through ResetGLGlobals.
                    mbGlobals.mbGlobalReset();
                    handler = new APInvoiceHandler();
                    break;

                case "APInvoicePay":
                    mbGlobals.mbGlobalReset();
                    handler = new APInvoicePaymentHandler();
                    break;

                case "ARInvoice":
                    mbGlobals.mbGlobalReset();
                    handler = new ARInvoiceHandler();
                    break;

                case "Assembly":
                    handler = new AssemblyHandler();
                    break;

                case "Budget":
                    handler = new BudgetHandler();
                    break;

                case "ChangeOrder":
                    // Here the reset depends on the verb; see ResetGLGlobals.
                    ResetGLGlobals(strVerb);
                    handler = new ChangeOrderHandler();
                    break;

                case "Client":
                    handler = new ClientHandler();
                    break;

                case "ClientArea":
                    handler = new ClientAreaHandler();
                    break;

                case "DailyPayroll":
                    handler = new DailyPayrollHandler();
                    break;

                case "DailyFieldReport":
                    handler = new DailyFieldReport();
                    break;

                case "Employee":
                    handler = new EmployeeHandler();
                    break;

                case "GeneralLedger":
                    mbGlobals.mbGlobalReset();
                    handler = new GLTransactionHandler();
                    break;

                // This name shares the same handler type as GeneralLedger.
                case "GeneralLedgerPayroll":
                    mbGlobals.mbGlobalReset();
                    handler = new GLTransactionHandler();
                    break;

                case "Job":
                    handler = new JobHandler();
                    break;

                case "Proposal":
                    handler = new ProposalHandler();
                    break;

                case "PurchaseOrder":
                    handler = new PurchaseOrderhandler();
                    break;

                case "RequestForProposal":
                    ResetGLGlobals(strVerb);
                    handler = new RequestForProposalHandler();
                    break;

                case "Schedule":
                    handler = new ScheduleHandler();
                    break;

                case "Subcontract":
                    handler = new SubContractHandler();
                    break;

                case "Takeoff":
                    ResetGLGlobals(strVerb);
                    handler = new TakeoffHandler();
                    break;

                case "UnitaryProposal":
                    handler = new UnitaryProposalHandler();
                    break;

                case "Vendor":
                    handler = new VendorHandler();
                    break;

                case "WorkOrder":
                    ResetGLGlobals(strVerb);
                    handler = new WorkOrderHandler();
                    break;
            }

            MBObjStateHandler def = null;
            if (handler == null)
            {
                // Create the coclass if we don't have a specialized handler, no need to set base, they have no individual variables
                handler = new MBObjStateHandler_CoClass();
            }
            else
            {
                // The default is given the same data handler so that delegated validation reads
                // the same record.
                def = new MBObjStateHandler_CoClass();
                def.setbase(dh);
                handler.setdef(def);
            }

            // setbase and setdef ignore repeat calls in the handlers shown, so this wiring relies
            // on a freshly created handler.
            handler.setbase(dh);
            dh.setObjStateHandler(handler);

            return dh;
        }

        /// <summary>
        /// Resets the globals only for the eleven listed add and modify verbs. For example, "Add"
        /// breaks out of the switch and reaches mbGlobalReset, while any verb not listed returns
        /// without resetting.
        /// </summary>
        private static void ResetGLGlobals(string strVerb)
        {
            switch (strVerb)
            {
                case "Add":
                    break;

                case "Mod":
                    break;

                case "AddNext":
                    break;

                case "AddWithWarning":
                    break;

                case "AddWithTaxability":
                    break;

                case "ModWithTaxability":
                    break;

                case "AddWithCustomPayTypes":
                    break;

                case "ModWithCustomPayTypes":
                    break;

                case "AddWithCustomJobStatus":
                    break;

                case "ModWithCustomJobStatus":
                    break;

                case "AddNextWithCustomJobStatus":
                    break;

                default:
                    return;
            }

            mbGlobals.mbGlobalReset();
        }

        // Report telemetry for API calls.  Don't send any data from the call, just report the usage.
        private static void ReportUsage(string obj, string verb)
        {
            // Any failure while building or sending the event is swallowed, so telemetry can never
            // stop a handler from being created.
            try
            {
                Dictionary<string, object> data = new Dictionary<string, object>();
                data.Add("Object", obj);
                data.Add("Verb", verb);
                AppTel.Event(ScopeType.Party, "XMLAPI", data);
            }
            catch
            {
                // don't ever throw an exception.
            }
        }
    }
}
