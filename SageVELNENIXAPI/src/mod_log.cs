/*
 * Records API failures and progress as timestamped lines in two files under the common application
 * data folder. GetInternalErrorMessage gathers an exception's message chain and up to ten caller
 * frames. It sends that text to the Windows event log and the error file, then returns it
 * flattened to one line. logMsg appends free text to the same error file, logProgress appends to a
 * separate progress file, and RemoveProgressLog deletes that progress file. Every write failure is
 * caught and passed to Sage.Diagnostics.Log.Exception instead of being thrown.
 */
namespace Sage.VELNENIX.API
{
    using Sage.VELNENIX;
    using Sage.VELNENIX.PathUtilities;
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Reflection;
    using System.Text;

    internal class mod_log
    {
        /// <summary>
        /// Runs once, before any static member of this class is first used, and creates an
        /// mbAPIGlobal instance.
        /// </summary>
        static mod_log()
        {
            new mbAPIGlobal();
        }

        /// <summary>
        /// Builds the text, writes it to both sinks and returns it; for a null exception nothing is
        /// written and an empty string is returned.
        /// </summary>
        public static string GetInternalErrorMessage(Exception x)
        {
            string msg;
            string my_Err_Msg = string.Empty;
            if (x != null)
            {
                StringBuilder log_msg = new StringBuilder();
                Exception x2 = x;
                // Walks the InnerException chain from outermost to innermost, writing one message
                // per line and skipping empty messages.
                while (x2 != null)
                {
                    if (!string.IsNullOrEmpty(x2.Message))
                    {
                        log_msg.AppendFormat(CultureInfo.CurrentCulture, "{0}{1}", x2.Message, Environment.NewLine);
                    }
                    x2 = x2.InnerException;
                }
                try
                {
                    StackTrace st = new StackTrace(true);
                    if (st != null)
                    {
                        log_msg.AppendFormat("Stack Trace: ", new object[0]);
                        // Frame 0 is this method itself, so the loop starts at 1 and lists at most
                        // ten frames.
                        int fc = Math.Min(10, st.FrameCount - 1);
                        for (int i = 1; i <= fc; i++)
                        {
                            StackFrame sf = st.GetFrame(i);
                            MethodBase mb = sf.GetMethod();
                            string type_name = string.Empty;
                            if (mb.DeclaringType != null)
                            {
                                type_name = sf.GetMethod().DeclaringType.FullName;
                            }
                            string mb2 = sf.GetMethod().ToString();
                            if (!string.IsNullOrEmpty(mb2))
                            {
                                // MethodBase.ToString gives the return type and then the
                                // signature, e.g. "Void Save(System.String)"; cutting after the
                                // first space leaves "Save(System.String)". With no space, IndexOf
                                // gives -1, so Substring(0) keeps the whole string.
                                mb2 = mb2.Substring(mb2.IndexOf(' ') + 1);
                            }
                            string formatString = "{0}.{1} at line {2}{3}";
                            // GetFileLineNumber yields 0 when no symbol information is available
                            // for the frame.
                            object[] args = new object[] { type_name, mb2, sf.GetFileLineNumber(), Environment.NewLine };
                            log_msg.AppendFormat(formatString, args);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Sage.Diagnostics.Log.Exception(ex, "", "");
                }
                string log_str = log_msg.ToString();
                my_Err_Msg = log_str.ToString();
                // Each sink has its own try block, so a failure writing the event log still lets
                // the file write run.
                try
                {
                    EventLog.WriteEntry("Sage 100 Contractor API", log_str, EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    Sage.Diagnostics.Log.Exception(ex, "", "");
                }
                try
                {
                    string text1 = PathHelper.CommonApplicationDataFolderSQL;
                    string file_path = Path.Combine(text1, "Sage100ContractorAPIError.log");
                    string date_time_string = DateTime.Now.ToString();
                    msg = string.Format("{0}: {1}{2}", date_time_string, log_str, Environment.NewLine);
                    File.AppendAllText(file_path, msg);
                }
                catch (Exception ex)
                {
                    Sage.Diagnostics.Log.Exception(ex, "", "");
                }
            }
            // Newlines become spaces so the caller gets a single-line message.
            return my_Err_Msg.Replace(Environment.NewLine, " ");
        }

        /// <summary>
        /// Appends one timestamped line to the same error file that GetInternalErrorMessage writes.
        /// </summary>
        public static void logMsg(string Msg)
        {
            try
            {
                string text1 = PathHelper.CommonApplicationDataFolderSQL;
                string file_path = Path.Combine(text1, "Sage100ContractorAPIError.log");
                string date_time_string = DateTime.Now.ToString();
                File.AppendAllText(file_path, string.Format("{0}: {1}{2}", date_time_string, Msg, Environment.NewLine));
            }
            catch (Exception ex)
            {
                Sage.Diagnostics.Log.Exception(ex, "", "");
            }
        }

        /// <summary>
        /// Writes to a file separate from the error log; the file only grows until
        /// RemoveProgressLog deletes it.
        /// </summary>
        public static void logProgress(string Msg)
        {
            try
            {
                string text1 = PathHelper.CommonApplicationDataFolderSQL;
                string file_path = Path.Combine(text1, "Sage100ContractorAPIProgress.log");
                string date_time_string = DateTime.Now.ToString();
                File.AppendAllText(file_path, string.Format("{0}: {1}{2}", date_time_string, Msg, Environment.NewLine));
            }
            catch (Exception ex)
            {
                Sage.Diagnostics.Log.Exception(ex, "", "");
            }
        }

        public static void RemoveProgressLog()
        {
            try
            {
                string text1 = PathHelper.CommonApplicationDataFolderSQL;
                string file_path = Path.Combine(text1, "Sage100ContractorAPIProgress.log");
                // File.Delete does not throw when the file is absent, so a missing progress log
                // needs no check.
                File.Delete(file_path);
            }
            catch (Exception ex)
            {
                Sage.Diagnostics.Log.Exception(ex, "", "");
            }
        }
    }
}
