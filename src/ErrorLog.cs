/*
 * Shows exception details in message boxes and saves the stack trace to a log file in the
 * temporary folder. Each CatchMessage overload formats details for its exception type, shows them,
 * then calls WriteToLogFile. For general exceptions the user can choose to debug: under the
 * development host, a debugging helper is started with a line number and execution breaks into the
 * debugger. CurrentMethodName reads the call stack to name the method that caught an IOException.
 */
using System;
using System.Linq;
using System.Text;
using System.Transactions;
using System.Windows;
using System.Diagnostics;
using System.IO;
using System.Data.SqlClient;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Diagnostics.CodeAnalysis;


namespace SmErrorLib
{
    public class ErrorLog
    {
        public static void CatchMessage(System.Data.SqlClient.SqlException sqlEx)
        {

            // One block is appended per entry in Errors, so several server errors from one command
            // appear together in a single dialog.
            StringBuilder errorMessages = new StringBuilder();
            for (int i = 0; i < sqlEx.Errors.Count; i++)
            {
                errorMessages.Append("Index #" + i + "\n" + "Message: " + sqlEx.Errors[i].Message + "\n" + "LineNumber: " + sqlEx.Errors[i].LineNumber + "\n" + "Source: " + sqlEx.Errors[i].Source + "\n" + "Procedure: " + sqlEx.Errors[i].Procedure + "\n");
            }

            MessageBox.Show(errorMessages.ToString());
            WriteToLogFile(string.Empty, sqlEx.StackTrace);
        }

        public static void CatchMessage(System.IO.IOException ioEx)
        {
            // CurrentMethodName reports the frame two levels above itself, which is the method
            // that called this overload, so the dialog names where the IOException was caught.
            string ErrorMessage = string.Format("Method : {0} \n {1}", CurrentMethodName(), ioEx.Message);
            MessageBox.Show(ErrorMessage);
            WriteToLogFile(string.Empty, ioEx.StackTrace);
        }

        public static void CatchMessage(Exception Ex)
        {
            // The trace is split into one frame per line, innermost frame first.
            string[] arrTrace = System.Text.RegularExpressions.Regex.Split(Ex.StackTrace, "\r\n");
            string strMethod = "";
            string strFile = "";
            string strLineNo = "";

            for (int i = 0; i < arrTrace.Length; i++)
            {
                // Only frames that carry source information contain ":line", so the first such
                // frame is the innermost one with a known file and line.
                if (arrTrace[i].Contains(":line"))
                {
                    strMethod = arrTrace[i].Substring(6, arrTrace[i].IndexOf(" in ") - 6);
                    strFile = arrTrace[i].Substring(arrTrace[i].IndexOf(" in ") + 4, arrTrace[i].IndexOf(":line ") - arrTrace[i].IndexOf(" in ") - 4);
                    strLineNo = arrTrace[i].Substring((arrTrace[i].IndexOf(":line")) + 6);
                    break;
                }
            }

            string ErrorMessage = string.Format("Method : {0} \n File: {1} \n Line : {2} \n Message : {3}", strMethod, strFile, strLineNo, Ex.Message);

            // No is the default button, so pressing Enter only logs the trace.
            if (MessageBox.Show(ErrorMessage, "Debug", MessageBoxButton.YesNo, MessageBoxImage.Information, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                // Debugging is offered only when the process name shows it runs under the
                // development host.
                if (Process.GetCurrentProcess().ProcessName.Contains("vshost"))
                {
                    string strExePath = Assembly.GetExecutingAssembly().Location;
                    // Keeps the assembly's folder including its trailing backslash, so the helper
                    // executable is expected beside this assembly.
                    strExePath = strExePath.Substring(0, strExePath.LastIndexOf("\\") + 1);
                    Process process = new Process();
                    process.StartInfo.FileName = strExePath + "SmDebug.exe";
                    // The argument is the line number from the last trace line, the outermost
                    // frame.
                    process.StartInfo.Arguments = arrTrace[arrTrace.Length - 1].Substring((arrTrace[arrTrace.Length - 1].IndexOf(":line")) + 6);
                    process.Start();
                    Debugger.Break();
                }
            }

            WriteToLogFile(string.Empty, Ex.StackTrace);
        }

        public static void CatchMessage(System.Data.SqlClient.SqlException sqlEx, ErrorInfo exInfo)
        {
            CatchMessage(sqlEx);
            WriteToLogFile(string.Empty, sqlEx.StackTrace);
        }

        /// <summary>
        /// Unlike the single-argument overload, this shows only the message, without the catching
        /// method's name.
        /// </summary>
        public static void CatchMessage(System.IO.IOException ioEx, ErrorInfo exInfo)
        {
            MessageBox.Show(ioEx.Message);
            WriteToLogFile(string.Empty, ioEx.StackTrace);
        }

        public static void CatchMessage(Exception Ex, ErrorInfo exInfo)
        {
            MessageBox.Show(Ex.Message);
            WriteToLogFile(string.Empty, Ex.StackTrace);
        }


        /// <summary>
        /// The StreamWriter overwrites ErrorLog.txt on each call, so the file holds only the most
        /// recent trace.
        /// </summary>
        public static void WriteToLogFile(string Module, string ErrorMessage)
        {
            string TempPath = System.Environment.GetEnvironmentVariable("TEMP");
            using (StreamWriter errLogWriter = new StreamWriter(TempPath + "\\ErrorLog.txt"))
            {
                errLogWriter.Write(ErrorMessage);
            }
        }

        public static string CurrentMethodName()
        {
            StackTrace st = new StackTrace();
            string CallStack = "";
            StackFrame[] stackFrames = st.GetFrames();
            // The loop visits only index 2: frame 0 is this method, frame 1 its caller, and frame
            // 2 that caller's caller, written as "Type::Method,Module".
            for (int i = 2; i <= 2; i++)
            {
                StackFrame sf = stackFrames[i];
                if (sf.GetMethod().Name.Equals("CurrentMethodName"))
                {
                    continue;
                }
                CallStack += string.Format("{0}::{1},{2}\n",
                    (sf.GetMethod().ReflectedType != null ? sf.GetMethod().ReflectedType.Name : string.Empty),
                    sf.GetMethod().Name, sf.GetMethod().Module.Name);
            }
            return CallStack;
        }
    }

    /// <summary>
    /// Has no members; passing an instance selects the two-argument CatchMessage overloads.
    /// </summary>
    public class ErrorInfo
    {
        public ErrorInfo()
        {
        }
    }

}
