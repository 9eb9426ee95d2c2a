/*
 * Holds one SqlConnection plus command, reader, adapter, dataset and table fields for callers to
 * share, and opens that connection from the "connection" entry of the configuration's connection
 * strings. Callers open it with openConnection and release it with CloseCon or closeConnection,
 * both of which dispose the connection object.
 */
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Configuration;

namespace WS_LMS
{
    public class dbConn
    {
        public SqlConnection connection = new SqlConnection();
        public SqlCommand command = new SqlCommand();
        public SqlDataReader datareader;
        public SqlDataAdapter dataAdapter;
        public DataSet dtaSet;
        public DataTable dtaTable = new DataTable();
        public string msgConnection;

        /// <summary>
        /// Closes only when the state is Open, but disposes whenever the connection is non-null.
        /// </summary>
        public void CloseCon()
        {
            if (connection != null)
            {
                if (connection.State == ConnectionState.Open)
                {
                    connection.Close();
                }
                connection.Dispose();
            }
        }

        public string openConnection()
        {
            string serverName = ConfigurationManager.ConnectionStrings["connection"].ConnectionString;
            connection.ConnectionString = serverName;
            // Exceptions from Open are not caught here and reach the caller.
            connection.Open();
            return "Connection open";
        }

        public string closeConnection()
        {
            connection.Dispose();
            connection.Close();
            return "Connection close";
        }

    }

}
