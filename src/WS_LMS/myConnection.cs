/*
 * Hands out open SqlConnections built from the "connection" configuration entry and appends error
 * messages to a daily text file under C:\Logs. Because sqlcon is ThreadStatic, each thread keeps
 * its own reference. GetLMR replaces it with a new opened connection on every call, and
 * GetLMRClose closes the one most recently handed out on the same thread, so the two calls should
 * be paired on one thread.
 */
using System.Data.SqlClient;
using System;
using System.Configuration;
using System.Web;
using System.IO;

namespace WS_LMS
{
    public class myConnection
    {
        static string strConn = ConfigurationManager.ConnectionStrings["connection"].ToString();
        /// <summary>
        /// The field initializer runs only once, so on other threads sqlcon stays null until GetLMR
        /// assigns it, which is the case the null check in GetLMRClose covers.
        /// </summary>
        [ThreadStatic]
        static SqlConnection sqlcon = new SqlConnection(ConfigurationManager.ConnectionStrings["connection"].ConnectionString);

        public static SqlConnection GetLMR()
        {
            sqlcon = new SqlConnection(ConfigurationManager.ConnectionStrings["connection"].ConnectionString);

            try
            {
                // A newly created connection is Closed, so this branch opens it on every call.
                if (sqlcon.State == System.Data.ConnectionState.Closed || sqlcon.State == System.Data.ConnectionState.Broken)
                {
                    sqlcon.Open();
                }
            }
            catch (Exception ex)
            {
                WriteLog(ex.Message);
                // Rethrows after logging, so callers still see the original exception.
                throw;
            }

            return sqlcon;
        }
        public static SqlConnection GetLMRClose()
        {
            if (sqlcon != null && sqlcon.State == System.Data.ConnectionState.Open)
            {
                try
                {
                    sqlcon.Close();
                    sqlcon.Dispose();
                }
                catch (Exception ex)
                {
                    WriteLog(ex.Message);
                }

            }
            // Returns the same reference after closing, so the caller receives a disposed
            // connection or null.
            return sqlcon;
        }
        public static void WriteLog(string strLog)
        {
            // The MM-dd-yyyy date in the name gives one log file per day.
            string logFilePath = "C:\\Logs\\" + "Log-" + System.DateTime.Today.ToString("MM-dd-yyyy") + "." + "txt";
            FileInfo logFileInfo = new FileInfo(logFilePath);
            DirectoryInfo logDirInfo = new DirectoryInfo(logFileInfo.DirectoryName);
            if (!logDirInfo.Exists)
                logDirInfo.Create();
            // Append creates the file if it is absent and writes at its end.
            using (FileStream fileStream = new FileStream(logFilePath, FileMode.Append))
            {
                using (StreamWriter log = new StreamWriter(fileStream))
                {
                    log.WriteLine(strLog);
                }
            }
        }
    }
}
