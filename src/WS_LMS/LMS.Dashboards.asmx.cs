/*
 * Exposes SOAP web methods over SQL Server for document types, vehicle-entry documents, dashboard
 * views, SMS and integration logs, and invoice details. It also defines ZATCA_EInvoice, which
 * packs five invoice fields into Base64 tag-length-value text and a QR bitmap. Read methods fill a
 * DataSet from a text query or stored procedure and print any exception message to the console.
 * They return whatever DataSet they hold, which is empty or partly filled after a failure. Write
 * methods return the affected row count from ExecuteNonQuery and let exceptions reach the caller.
 * Apart from INSERT_INTEGRATION_LOG, each call opens and disposes its own connection from strConn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Data.SqlClient;
using System.Data;
using System.Configuration;
using System.Text;
using System.Drawing;



using ZXing;
using ZXing.QrCode;


namespace WS_LMS
{
    public partial class LMS : System.Web.Services.WebService
    {
        dbConn dbCon = new dbConn();
        /// <summary>
        /// Read once when the class is first used. A missing "connection" entry makes the indexer
        /// return null, so ToString throws during type initialization and every method of the class
        /// fails.
        /// </summary>
        public static string strConn = System.Configuration.ConfigurationManager.ConnectionStrings["connection"].ToString();


        /// <summary>
        /// Returns one row per document type, including types with no document for this entry. The
        /// entry_no filter sits in the RIGHT JOIN's ON clause, so unmatched types keep their NAME
        /// while their Entry_Documents columns are null. Moving that filter into a WHERE clause
        /// would drop those rows.
        /// </summary>
        [WebMethod(Description = "GET_VEHICLE_ENTRY_DOCUMENTS_STATUS")]
        public DataSet GET_VEHICLE_ENTRY_DOCUMENTS_STATUS(string entry_no)
        {
            DataSet DS = new DataSet();
            try
            {
                string querystring = @"SELECT  ED.Id, ED.Type_Id,  ED.File_name, ED.Description,  ED.Status,  ED.Entry_no, ED.Create_Date, ED.Create_By, 
                DT.NAME  FROM Entry_Documents ED 
                RIGHT JOIN Document_Types DT ON DT.ID=ED.Type_Id  AND entry_no=@entry_no";

                using (SqlConnection Con = new SqlConnection(strConn))
                {
                    Con.Open();
                    using (SqlCommand cmd = new SqlCommand(querystring, Con))
                    {
                        cmd.CommandType = CommandType.Text;
                        SqlDataAdapter sda = new SqlDataAdapter(cmd);
                        // The adapter keeps a reference to cmd, so a parameter added after the
                        // adapter is created still takes effect when Fill runs.
                        cmd.Parameters.AddWithValue("@entry_no", entry_no);
                        DS = new DataSet();
                        sda.Fill(DS);
                        sda.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only written to the console, so a failed query reaches the caller
                // looking like one that found no rows.
                Console.WriteLine(ex.Message);
            }
            finally
            {
                myConnection.GetLMRClose();
            }
            return DS;
        }


        /// <summary>
        /// Fetches the Entry_Documents row with this Id; the DataSet holds an empty table when
        /// nothing matches.
        /// </summary>
        [WebMethod(Description = "GET_VEHICLE_ENTRY_DOCUMENTS")]
        public DataSet GET_VEHICLE_ENTRY_DOCUMENTS_BY_ID(string Id)
        {
            DataSet DS = new DataSet();
            try
            {
                string querystring = @"SELECT  Id,Type_Id, File_name,Description, Status, Entry_no,Create_Date,Create_By FROM Entry_Documents WHERE Id=@Id";

                using (SqlConnection Con = new SqlConnection(strConn))
                {
                    Con.Open();
                    using (SqlCommand cmd = new SqlCommand(querystring, Con))
                    {
                        cmd.CommandType = CommandType.Text;
                        SqlDataAdapter sda = new SqlDataAdapter(cmd);
                        cmd.Parameters.AddWithValue("@Id", Id);
                        DS = new DataSet();
                        sda.Fill(DS);
                        sda.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            finally
            {
                myConnection.GetLMRClose();
            }
            return DS;
        }


        /// <summary>
        /// Inserts one document type and returns the affected-row count. A database error, such as
        /// a constraint violation, propagates to the SOAP caller.
        /// </summary>
        [WebMethod(Description = "INSERT_VEHICLE_BRAND")]
        public int INSERT_DOCUEMNT_TYPE(string Type, string Name, string Status, string Aname)
        {
            int result = 0;
            string queryString = @"INSERT INTO  Document_Types(  Type, Name, Status,Aname)
                        VALUES(@Type, @Name, @Status,@Aname)";

            using (SqlConnection Con = new SqlConnection(strConn))
            {
                Con.Open();
                using (SqlCommand cmd = new SqlCommand(queryString, Con))
                {
                    cmd.Parameters.AddWithValue("Type", Type);
                    cmd.Parameters.AddWithValue("Name", Name);
                    cmd.Parameters.AddWithValue("Status", Status);
                    cmd.Parameters.AddWithValue("Aname", Aname);
                    result = cmd.ExecuteNonQuery();

                }
                myConnection.GetLMRClose();
                return result;
            }
        }

        /// <summary>
        /// Overwrites all four columns of the type with that Id, so callers must resend unchanged
        /// values as well. Returns 0 when no row matches.
        /// </summary>
        [WebMethod(Description = "UPDATE_VEHICLE_BRAND")]
        public int UPDATE_DOCUEMNT_TYPE(string Id, string Type, string Name, string Status, string Aname)
        {
            int result = 0;
            string queryString = @"UPDATE Document_Types  set Type=@Type, Name=@Name,Status=@Status,Aname=@Aname WHERE Id=@Id";

            using (SqlConnection Con = new SqlConnection(strConn))
            {
                Con.Open();
                using (SqlCommand cmd = new SqlCommand(queryString, Con))
                {
                    cmd.Parameters.AddWithValue("Id", Id);
                    cmd.Parameters.AddWithValue("Type", Type);
                    cmd.Parameters.AddWithValue("Name", Name);
                    cmd.Parameters.AddWithValue("Status", Status);
                    cmd.Parameters.AddWithValue("Aname", Aname);
                    result = cmd.ExecuteNonQuery();

                }
                myConnection.GetLMRClose();
                return result;
            }
        }

        /// <summary>
        /// Changes only Status and leaves Type, Name and Aname as they are.
        /// </summary>
        [WebMethod(Description = "UPDATE_DOCUEMNT_TYPE_STATUS")]
        public int UPDATE_DOCUEMNT_TYPE_STATUS(string Id, string Status)
        {
            int result = 0;
            string queryString = @"UPDATE Document_Types  set Status=@Status WHERE Id=@Id";

            using (SqlConnection Con = new SqlConnection(strConn))
            {
                Con.Open();
                using (SqlCommand cmd = new SqlCommand(queryString, Con))
                {
                    cmd.Parameters.AddWithValue("Id", Id);
                    cmd.Parameters.AddWithValue("Status", Status);
                    result = cmd.ExecuteNonQuery();

                }
                myConnection.GetLMRClose();
                return result;
            }
        }

        /// <summary>
        /// Returns every document type, whatever its Status, with no filter or ORDER BY, so row
        /// order is up to SQL Server.
        /// </summary>
        [WebMethod(Description = "GET_DOCUMENTS_TYPE")]
        public DataSet GET_DOCUMENTS_TYPE()
        {
            DataSet DS = new DataSet();
            try
            {
                string querystring = @"SELECT  Id,Type, Name,Aname, Status FROM Document_Types";

                using (SqlConnection Con = new SqlConnection(strConn))
                {
                    Con.Open();
                    using (SqlCommand cmd = new SqlCommand(querystring, Con))
                    {
                        cmd.CommandType = CommandType.Text;
                        SqlDataAdapter sda = new SqlDataAdapter(cmd);
                        DS = new DataSet();
                        sda.Fill(DS);
                        sda.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            finally
            {
                myConnection.GetLMRClose();
            }
            return DS;
        }

        /// <summary>
        /// Returns the Api_Ini row whose id matches: the endpoint URL, login columns and the stored
        /// token value.
        /// </summary>
        [WebMethod(Description = "GET_DOCUMENTS_TYPE")]
        public DataSet GET_INTEGRATION_DETIALS(string INTEGRATION_ACTIVE_ID)
        {
            DataSet DS = new DataSet();
            try
            {
                string querystring = @"SELECT id, api_url, user_id, password, Tokan FROM  Api_Ini WHERE id=@INTEGRATION_ACTIVE_ID";
                using (SqlConnection Con = new SqlConnection(strConn))
                {
                    Con.Open();
                    using (SqlCommand cmd = new SqlCommand(querystring, Con))
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.Parameters.AddWithValue("@INTEGRATION_ACTIVE_ID", INTEGRATION_ACTIVE_ID);
                        SqlDataAdapter sda = new SqlDataAdapter(cmd);
                        DS = new DataSet();
                        sda.Fill(DS);
                        sda.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            finally
            {
                myConnection.GetLMRClose();
            }
            return DS;
        }

        /// <summary>
        /// Reads every row of V_VEH_TRN_DAYS with no date filter, including the completion and
        /// follow-up columns.
        /// </summary>
        [WebMethod(Description = "GET_VEHICLE_ENTRY_DASHBORD")]
        public DataSet GET_VEHICLE_ENTRY_DASHBORD()
        {
           DataSet DS = new DataSet();
            try
            {
                string cmdText = @"SELECT  entry_no, entry_date, quot_date, Qout_Day, Approve_date, Approve_Day, invoice_date, Inv_day, Exit_date,plate_no,VEHICLE_STATUS,
                                       Work_Completed_Date,Completed_Day,Followup_Message,Followup_Date
                                       FROM         V_VEH_TRN_DAYS";
                using (SqlConnection Con = new SqlConnection(strConn))
                {
                    Con.Open();
                    using (SqlCommand cmd = new SqlCommand(cmdText, Con))
                    {
                        cmd.CommandType = CommandType.Text;
                        // The adapter runs the query when Fill is called; Con is already open, so
                        // the adapter leaves it open for the using block to close.
                        SqlDataAdapter sda = new SqlDataAdapter(cmd);
                        DS = new DataSet();
                        sda.Fill(DS);
                        cmd.Dispose();
                        sda.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            return DS;
        }

        /// <summary>
        /// Filters the same view by entry date, but returns fewer columns than the unfiltered
        /// method: no completion or follow-up columns.
        /// </summary>
        [WebMethod(Description = "GET_VEHICLE_ENTRY_DASHBORD")]
        public DataSet GET_VEHICLE_ENTRY_DASHBORD_SEARCH(string From, string To)
        {
            DataSet DS = new DataSet();
            try
            {
                string cmdText = @"SELECT  entry_no, entry_date, quot_date, Qout_Day, Approve_date, Approve_Day, invoice_date, Inv_day, Exit_date,plate_no,VEHICLE_STATUS
                                       FROM         V_VEH_TRN_DAYS
                                      WHERE convert(varchar,cast(entry_date as date),112) BETWEEN @From AND @To";
                using (SqlConnection Con = new SqlConnection(strConn))
                {
                    Con.Open();
                    using (SqlCommand cmd = new SqlCommand(cmdText, Con))
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.Parameters.AddWithValue("@From", From);
                        cmd.Parameters.AddWithValue("@To",To);
                        SqlDataAdapter sda = new SqlDataAdapter(cmd);
                        DS = new DataSet();
                        sda.Fill(DS);
                        cmd.Dispose();
                        sda.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            return DS;
        }
        
        /// <summary>
        /// Lists, for each entry, who created, quoted, approved and invoiced it, as read from
        /// v_veh_createby.
        /// </summary>
        [WebMethod(Description = "GET_VEHICLE_ENTRY_DASHBORD")]
        public DataSet GET_USER_VEHICLE_ENTRY_DASHBORD()
        {
            DataSet DS = new DataSet();
            try
            {
                string cmdText = @"SELECT      entry_no, entry_date, quot_no, quot_date, Approval_Date, Create_User, Quotation_User, Approve_USER, Invoice_User, Invoice_date
                                       FROM         v_veh_createby";
                using (SqlConnection Con = new SqlConnection(strConn))
                {
                    Con.Open();
                    using (SqlCommand cmd = new SqlCommand(cmdText, Con))
                    {
                        cmd.CommandType = CommandType.Text;
                        SqlDataAdapter sda = new SqlDataAdapter(cmd);
                        DS = new DataSet();
                        sda.Fill(DS);
                        cmd.Dispose();
                        sda.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            return DS;
        }

        /// <summary>
        /// Applies the same eight-digit date-string range as GET_VEHICLE_ENTRY_DASHBORD_SEARCH,
        /// here over v_veh_createby.
        /// </summary>
        [WebMethod(Description = "GET_VEHICLE_ENTRY_DASHBORD")]
        public DataSet GET_USER_VEHICLE_ENTRY_DASHBORD_SEARCH(string From, string To)
        {
            DataSet DS = new DataSet();
            try
            {
                string cmdText = @"SELECT      entry_no, entry_date, quot_no, quot_date, Approval_Date, Create_User, Quotation_User, Approve_USER, Invoice_User, Invoice_date
                                       FROM         v_veh_createby
                                      WHERE convert(varchar,cast(entry_date as date),112) BETWEEN @From AND @To";
                using (SqlConnection Con = new SqlConnection(strConn))
                {
                    Con.Open();
                    using (SqlCommand cmd = new SqlCommand(cmdText, Con))
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.Parameters.AddWithValue("@From", From);
                        cmd.Parameters.AddWithValue("@To", To);
                        SqlDataAdapter sda = new SqlDataAdapter(cmd);
                        DS = new DataSet();
                        sda.Fill(DS);
                        cmd.Dispose();
                        sda.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            return DS;
        }


        /// <summary>
        /// Returns per-user counts of entries, quotations, approvals and invoices from
        /// v_user_entries, sorted by username.
        /// </summary>
        [WebMethod(Description = "GET_STAFF_PERFORMANCE_DASHBOARD")]
        public DataSet GET_STAFF_PERFORMANCE_DASHBOARD()
        {
            DataSet DS = new DataSet();
            try
            {
                string cmdText = @"SELECT      username, No_of_Entry, No_of_Qoute, No_of_Approve, No_of_Invoice
                                      FROM         v_user_entries ORDER BY username";
                using (SqlConnection Con = new SqlConnection(strConn))
                {
                    Con.Open();
                    using (SqlCommand cmd = new SqlCommand(cmdText, Con))
                    {
                        cmd.CommandType = CommandType.Text;
                        SqlDataAdapter sda = new SqlDataAdapter(cmd);
                        DS = new DataSet();
                        sda.Fill(DS);
                        cmd.Dispose();
                        sda.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            return DS;
        }


        /// <summary>
        /// Logs one SMS with the caller's entry number, phone number, message and gateway response.
        /// Create_Date comes from the database clock through getdate(), not from the caller.
        /// </summary>
        [WebMethod(Description = "INSERT_SMS_LOG")]
        public int INSERT_SMS_LOG(string Entry_no, string Mobilenumer, string Message, string Response)
        {
            int result = 0;
            string queryString = @"INSERT INTO SMS_LOG(  Entry_no, Mobilenumer, Message, Response, Create_Date)
                        VALUES(  @Entry_no, @Mobilenumer,@Message, @Response,getdate())";

            using (SqlConnection Con = new SqlConnection(strConn))
            {
                Con.Open();
                using (SqlCommand cmd = new SqlCommand(queryString, Con))
                {
                    cmd.Parameters.AddWithValue("Entry_no", Entry_no);
                    cmd.Parameters.AddWithValue("Mobilenumer", Mobilenumer);
                    cmd.Parameters.AddWithValue("Message", Message);
                    cmd.Parameters.AddWithValue("Response", Response);
                    result = cmd.ExecuteNonQuery();

                }
                myConnection.GetLMRClose();
                return result;
            }
        }


        /// <summary>
        /// Unlike the other methods, this one runs on the connection returned by
        /// myConnection.GetLMR rather than opening one from strConn. Integrate_date is filled by
        /// GETDATE() on the server. There is no try block, so a failed insert surfaces to the SOAP
        /// caller as a fault.
        /// </summary>
        [WebMethod(Description = "INSERT_INTEGRATION_LOG")]
        public int INSERT_INTEGRATION_LOG(string Veh_Entry_no, string Integrate_status, string Integarte_Message, string User_id, string Error_Message, string Entry_Type)
        {
            // The embedded line breaks are only whitespace to SQL Server. Parameters are bound by
            // name, so the order of the AddWithValue calls below does not matter.
            SqlCommand myCommand = new SqlCommand("INSERT INTO    Integration_Log(Veh_Entry_no, Integrate_date, Integrate_status, Integarte_Message, User_id,Error_Message,Entry_Type)\r\n\r\n     \r\n                        VALUES(@Veh_Entry_no, GEtDATE(), @Integrate_status, @Integarte_Message, @User_id,@Error_Message,@Entry_Type)", myConnection.GetLMR());
            myCommand.Parameters.AddWithValue("@Veh_Entry_no", Veh_Entry_no);
            myCommand.Parameters.AddWithValue("@Integrate_status", Integrate_status);
            myCommand.Parameters.AddWithValue("@Integarte_Message", Integarte_Message);
            myCommand.Parameters.AddWithValue("@Error_Message", Error_Message);
            myCommand.Parameters.AddWithValue("@Entry_Type", Entry_Type);
            myCommand.Parameters.AddWithValue("@User_id", User_id);
            int rs = myCommand.ExecuteNonQuery();
            myConnection.GetLMRClose();
            return rs;
        }


        /// <summary>
        /// Stamps a vehicle entry with an integration status and the server time. Returns 0 when
        /// entry_no matches nothing, and more than 1 if several rows share that number.
        /// </summary>
        [WebMethod(Description = "UPDATE_APPROVE_OTHER_AMOUNT")]
        public int UPDATE_VEH_ENTRY_INTEGRATION(string entry_no, string Integrate_Status)
        {
            int result = 0;
            string queryString = @"UPDATE  vehicle_entry SET  Integrate_Status=@Integrate_Status,Integrate_date=GETDATE() WHERE entry_no=@entry_no";

            using (SqlConnection Con = new SqlConnection(strConn))
            {
                Con.Open();
                using (SqlCommand cmd = new SqlCommand(queryString, Con))
                {
                    cmd.Parameters.AddWithValue("@Integrate_Status", Integrate_Status);
                    cmd.Parameters.AddWithValue("@entry_no", entry_no);
                    result = cmd.ExecuteNonQuery();

                }
                myConnection.GetLMRClose();
                return result;
            }

        }


        /// <summary>
        /// Runs GET_INVOICE_DETAILS_BY_ID. Because entry_type is an Int32, AddWithValue sends it as
        /// an int, while entry_no goes as a string. Each result set the procedure returns becomes
        /// its own table in the DataSet.
        /// </summary>
        [WebMethod(Description = "GET_INVOICE_INTEGRATION_BY_ENTRY_NO")]
        public DataSet GET_INVOICE_INTEGRATION_BY_ENTRY_NO(string entry_No, Int32 entry_type)
        {
            DataSet DS = new DataSet();
            try
            {
                using (SqlConnection Con = new SqlConnection(strConn))
                {
                    Con.Open();
                    using (SqlCommand cmd = new SqlCommand("GET_INVOICE_DETAILS_BY_ID", Con))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@entry_no", entry_No);
                        cmd.Parameters.AddWithValue("@entry_type", entry_type);
                        SqlDataAdapter sda = new SqlDataAdapter(cmd);
                        DS = new DataSet();
                        sda.Fill(DS);
                        cmd.Dispose();
                        sda.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            return DS;
        }
    }

    /// <summary>
    /// Holds five invoice fields as UTF-8 bytes and emits them as tag-length-value records with
    /// tags 1 to 5. The tag order is seller, tax number, timestamp, total, tax. ToBase64 turns the
    /// joined records into text, and ToQrCode draws that text with ZXing.
    /// </summary>
    public class ZATCA_EInvoice
    {
        // Encoding default is UTF8
        byte[] Seller;
        byte[] VatNo;
        byte[] dateTime;
        byte[] Total;
        byte[] Tax;
        public ZATCA_EInvoice(String Seller, String TaxNo, String dateTime, String Total, String Tax)
        {
            // Later lengths come from these byte arrays, not from character counts; for example, a
            // three-letter Arabic name takes 6 bytes. A null argument makes GetBytes throw before
            // any field is stored.
            this.Seller = Encoding.UTF8.GetBytes(Seller);
            this.VatNo = Encoding.UTF8.GetBytes(TaxNo);
            this.dateTime = Encoding.UTF8.GetBytes(dateTime);
            this.Total = Encoding.UTF8.GetBytes(Total);
            this.Tax = Encoding.UTF8.GetBytes(Tax);
        }

        /// <summary>
        /// For example, id 4 with the bytes of "100.00" gives [4, 6, '1','0','0','.','0','0'],
        /// eight bytes in all. The length is a single byte, so a value longer than 255 bytes wraps:
        /// 300 bytes are recorded as 44 while all 300 are still copied.
        /// </summary>
        private byte[] getBytes(int id, byte[] Value)
        {
            // Id of Field or Filed Number + Length of value + Value
            byte[] arr = new byte[2 + Value.Length];
            arr[0] = (byte)id;
            arr[1] = (byte)Value.Length;
            Value.CopyTo(arr, 2);
            return arr;
        }
        /// <summary>
        /// Records are joined with no separators, so each length byte is what marks where the next
        /// tag starts. With five empty values the bytes are 1,0,2,0,3,0,4,0,5,0, which encode as
        /// "AQACAAMABAAFAA==".
        /// </summary>
        public string ToBase64()
        {
            List<byte> byteray = new List<byte>();

            byteray.AddRange(getBytes(1, Seller));
            byteray.AddRange(getBytes(2, VatNo));
            byteray.AddRange(getBytes(3, dateTime));
            byteray.AddRange(getBytes(4, Total));
            byteray.AddRange(getBytes(5, Tax));

            return Convert.ToBase64String(byteray.ToArray());
        }
        /// <summary>
        /// Encodes the Base64 text, not the raw record bytes, into the QR symbol. Width and height
        /// default to 250 pixels and are passed to ZXing as the target image size.
        /// </summary>
        public Bitmap ToQrCode(int width = 250, int height = 250)
        {
            var bw = new BarcodeWriter();
            bw.Format = BarcodeFormat.QR_CODE;
            bw.Options = new ZXing.Common.EncodingOptions()
            {
                Width = width,
                Height = height
            };
            return bw.Write(ToBase64());
        }
    }

}
