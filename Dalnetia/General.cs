/*
 * Holds small helpers for the Dalnetia namespace: a name/value pair, a WebClient with a settable
 * per-request timeout, and a Logger. The Logger writes timestamped messages and exception lines to
 * the console or a file, depending on Mode. In File mode, SetLogFile must succeed before Message
 * or Error write anything, because they reuse its open StreamWriter. CloseFile flushes and closes
 * that writer when logging is done.
 */
using System;
using Syncfusion.XlsIO;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Net.Mail;
using System.Net;
using CryptSharp;
using System.Threading;
using System.IO;

namespace Dalnetia
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class Parameter
    {
        public string Name { get; set; }

        public string Value { get; set; }

        public override string ToString()
        {
            // For example, Name "a" and Value "1" give "a=1"; a null part is treated as empty, so
            // two nulls give "=".
            return Name + "=" + Value;
        }
    }

    public class WebClientEx : WebClient
    {
        public int Timeout { get; set; } = 100000;
        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest request = base.GetWebRequest(address);
            // Timeout is in milliseconds (100 seconds unless set) and applies to every request
            // this client creates.
            request.Timeout = this.Timeout;
            return request;
        }
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public class Logger
    {
        /// <summary>
        /// Stays null until SetLogFile succeeds, and the ?. calls in Message, Error and CloseFile
        /// then skip writing.
        /// </summary>
        private StreamWriter LogFile = null;
        /// <summary>
        /// Selects the output that Message and Error write to.
        /// </summary>
        public string Mode = "File";

        public Logger()
        {

        }

        public Logger(string logfile, bool append)
        {
            this.SetLogFile(logfile, append);
        }

        public bool SetLogFile(string FileName, bool Append)
        {
            // If the folder cannot be created, the method returns false before touching LogFile,
            // so any log file opened earlier stays in use.
            try
            {
                // A file name without a folder is opened in the current folder.
                if (!string.IsNullOrEmpty(Path.GetDirectoryName(FileName)) && !Directory.Exists(Path.GetDirectoryName(FileName)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(FileName));
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("SetLogFile: " + ex.Message + "(" + ex.Source + ")");
                return false;
            }

            try
            {
                // A log file opened before is closed first. With Append false, an existing file is
                // overwritten.
                LogFile?.Close();
                // Cleared before the new writer is made, so a failing StreamWriter leaves LogFile
                // null and later writes are skipped rather than sent to the closed writer.
                LogFile = null;
                LogFile = new StreamWriter(FileName, Append);
                LogFile.WriteLine("Created Logfile @" + DateTime.Now.ToString());
                // Flushing after every line keeps the file current without waiting for CloseFile.
                LogFile.Flush();
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("SetLogFile: " + ex.Message + "(" + ex.Source + ")");
                return false;
            }
        }

        public void CloseFile()
        {
            // SetLogFile can be called afterwards to open another file.
            LogFile?.Flush();
            LogFile?.Close();
        }

        public bool Message(string Message)
        {
            // Mode is matched exactly against "Console" or "File"; any other value, or File mode
            // without an open log file, writes nothing, yet the method still returns true.
            if (this.Mode == "Console")
            {
                Console.WriteLine("@" + DateTime.Now.ToString() + ": (MESSAGE)   " + Message);
            }
            else if (this.Mode == "File")
            {
                LogFile?.WriteLine("@" + DateTime.Now.ToString() + ": (MESSAGE)   " + Message);
                LogFile?.Flush();
            }
            return true;
        }

        public bool Error(Exception ex, string Message)
        {
            if (this.Mode == "Console")
            {
                Console.WriteLine("@" + DateTime.Now.ToString() + ": (EXCEPTION) " + ex.Message + "(" + ex.Source + ") " + Message);
            }
            else if (this.Mode == "File")
            {
                LogFile?.WriteLine("@" + DateTime.Now.ToString() + ": (EXCEPTION) " + ex.Message + "(" + ex.Source + ") " + Message);
                LogFile?.Flush();
            }
            return true;
        }

        public bool Error(Exception ex)
        {
            if (this.Mode == "Console")
            {
                // Unlike the overload above, this adds the method the exception came from
                // (TargetSite) instead of a caller message.
                Console.WriteLine("@" + DateTime.Now.ToString() + ": (EXCEPTION) " + ex.Message + "(" + ex.Source + ") (" + ex.TargetSite + ")");
            }
            else if (this.Mode == "File")
            {
                LogFile?.WriteLine("@" + DateTime.Now.ToString() + ": (EXCEPTION) " + ex.Message + "(" + ex.Source + ") (" + ex.TargetSite + ")");
                LogFile?.Flush();
            }
            return true;
        }
    }
}
