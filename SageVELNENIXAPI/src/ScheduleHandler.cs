/*
 * Handles schedule objects: it keeps one base data handler and one default handler, does no field
 * calculation, and before the default validation checks the compound foreign keys of modified rows
 * in the employee, subcontractor, equipment and date line tables. setbase and setdef must be
 * called before validateObj or validateFields, since both use these fields. publishData always
 * returns false.
 */
using System;
using System.Linq;
using Sage.VELNENIX.StringUtilities;
using MControls;

namespace Sage.VELNENIX.API
{
    // Object state handler for schedules.
    internal class ScheduleHandler : Sage.VELNENIX.API.MBObjStateHandler
    {
        private Sage.VELNENIX.API.mbAPIDataHandler baseDH;
        private Sage.VELNENIX.API.MBObjStateHandler defHandler;
        private mbAPIFieldLibrary mFldLib = mbAPIGlobal.GetFldLib();
        /// <summary>
        /// Only a call that finds the field still null assigns it, so later calls leave the first
        /// handler in place.
        /// </summary>
        public void setbase(Sage.VELNENIX.API.mbAPIDataHandler dh)
        {
            if (baseDH == null)
            {
                baseDH = dh;
            }
        }
        public void setdef(Sage.VELNENIX.API.MBObjStateHandler def)
        {
            if (defHandler == null)
            {
                defHandler = def;
            }
        }
        public int calculateFields(string verb, Sage.VELNENIX.API.mbAPIErrorHandler eh)
        {
            return 0;
        }

        public int validateObj(string strVerb, Sage.VELNENIX.API.mbAPIErrorHandler eh)
        {
            int line = 0;
            string[] valKeys = null;

            string[] objTables = Sage.VELNENIX.API.mbAPIGlobal.getObjTables(baseDH);       // 0-Span, 1-Prd,.....

            // read through linetables
            for (int i = 1; i <= objTables.GetUpperBound(0); i++)
            {
                // The loop starts at 1, so entry 0 of objTables is never checked, and the modified
                // flag is read at index i - 1 for the table named by objTables[i].
                if (baseDH.get_LinesModified(i - 1))
                {
                    string switchOn0 = objTables[i];
                    int r_line = 0;

                    switch (switchOn0)
                    {
                        // Period lines get no compound key check here.
                        case "schprd":
                            break;

                        case "schemp":
                        case "schsub":
                        case "scheqp":
                        case "schdte":
                            // r_line counts rows from zero, while CurrentLine below is set to
                            // r_line + 1.
                            for (r_line = 0; r_line <= baseDH.getLinesRowCount(objTables[i]) - 1; r_line++)
                            {
                                line = baseDH.findLineTable(objTables[i]);

                                if (baseDH.get_LinesRowModified(line, r_line))
                                {
                                    baseDH.CurrentLine = r_line + 1;
                                    valKeys = baseDH.getKeyVals(objTables[i]);
                                    // The keys are fitted into exactly four slots: three keys
                                    // leave the fourth null, and six keys keep only the first
                                    // four.
                                    string[] keys = new string[4];
                                    if (valKeys != null)
                                    {
                                        System.Array.Copy(valKeys, keys, Math.Min(valKeys.Length, keys.Length));
                                    }
                                    valKeys = keys;

                                    // test for compound FK's (schlin)
                                    if (!mbAPIGlobal.isValidCompoundFK("schlin", valKeys))
                                    {
                                        // The first failing row ends validation with error 14051
                                        // and the table name, and the default handler is not run.
                                        eh.SetError(14051, objTables[i]);
                                        return eh.GetErrorCode();
                                    }
                                }

                            }

                            break;
                    }


                }


            }

            // Reached only when every checked row passes.
            return defHandler.validateObj(strVerb, eh);
        }
        public int validateFields(string strVerb, Sage.VELNENIX.API.mbAPIErrorHandler eh)
        {
            // Perform all validations using default handler.
            return defHandler.validateFields(strVerb, eh);
        }

        public bool publishData()
        {
            return false;
        }

        static ScheduleHandler()
        { var g = new mbAPIGlobal(); }
    }
}
