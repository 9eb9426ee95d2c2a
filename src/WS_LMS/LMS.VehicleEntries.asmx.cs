/*
 * Exposes ASMX web methods that read and write vehicle entries, their file attachments,
 * quotations, quotation line items, extra amounts and login checks in a SQL Server database. Most
 * write and check methods open a fresh SqlConnection from strConn, run one parameterised statement
 * and return the count from ExecuteNonQuery or a scalar from ExecuteScalar. The stored-procedure
 * calls and several reads instead run on the connection handed out by myConnection.GetLMR(). Every
 * method that returns a DataSet catches any exception, writes its message to the console and
 * returns the DataSet as it stood, so a failure reaches the caller as an empty result rather than
 * a fault. INSERT_QUOTATION_ENTRY calls GET_MAX_ID_QUOTATION_ENTRY first, and both GET_MAX_ID
 * methods fall back to a starting number kept in Entry_type when their table has no rows.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Data.SqlClient;
using System.Data;
using System.Web.Script.Serialization;

namespace WS_LMS
{
    public partial class LMS : System.Web.Services.WebService
    {
        /// <summary>
        /// Runs the DELETE_VEHICLE_ENTRY stored procedure on the connection from
        /// myConnection.GetLMR() and returns what ExecuteNonQuery reports for that procedure, which
        /// reflects the statements inside it rather than a single table's row count.
        /// </summary>
        [WebMethod(Description = "DELETE_VEHICLE_ENTRY")]
        public int DELETE_VEHICLE_ENTRY(string entry_no)
        {
            int returnValue = 0;
            using (SqlCommand cmd = new SqlCommand("DELETE_VEHICLE_ENTRY", myConnection.GetLMR()))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@entry_no", entry_no);
                returnValue = cmd.ExecuteNonQuery();
            }
            return returnValue;
        }

        /// <summary>
        /// Adds one Attachment row and returns 1 when it is stored; Create_date is filled by the
        /// server with SYSDATETIME(), so the saved time comes from the database server's clock, not
        /// from the caller.
        /// </summary>
        [WebMethod(Description = "INSERT_ATTACHMENT")]
        public int INSERT_ATTACHMENT(string Title, string Atitle, string File_Path,string Entry_No,string Image_Path)
        {

            int returnValue = 0;
            // The \r\n and spaces inside the literal are only whitespace in the SQL text and do
            // not change the statement.
            string query = "INSERT INTO Attachment( Title,Atitle,File_Path,Create_date,Entry_No,Image_Path)\r\n     \r\n                        VALUES(@Title,@Atitle,@File_Path,SYSDATETIME(),@Entry_No,@Image_Path)";
            using (SqlConnection cmdconn = new SqlConnection(strConn))
            {
                cmdconn.Open();
                using (SqlCommand cmd = new SqlCommand(query, cmdconn))
                {
                    // AddWithValue with a string sends an nvarchar parameter; a null argument
                    // leaves the parameter without a value, and SqlClient then rejects the
                    // command, because SQL NULL has to be given as DBNull.Value.
                    cmd.Parameters.AddWithValue("@Title", Title);
                    cmd.Parameters.AddWithValue("@Atitle", Atitle);
                    cmd.Parameters.AddWithValue("@File_Path", File_Path);
                    cmd.Parameters.AddWithValue("@Entry_No", Entry_No);
                    cmd.Parameters.AddWithValue("@Image_Path", Image_Path);
                    returnValue = cmd.ExecuteNonQuery();
                }
                // cmdconn is closed by its using block; this call acts on the separate
                // myConnection object, not on cmdconn.
                myConnection.GetLMRClose();

            }
            return returnValue;
        }

        /// <summary>
        /// Deletes the Attachment rows whose id matches and returns how many were removed, 0 when
        /// none matched; the id arrives as text and SQL Server converts it for the comparison.
        /// </summary>
        [WebMethod(Description = "DELETE_ATTACHMENT")]
        public int DELETE_ATTACHMENT(string id)
        {

            int returnValue = 0;
            string query = "DELETE FROM  Attachment WHERE id=@id";
            using (SqlConnection cmdconn = new SqlConnection(strConn))
            {
                cmdconn.Open();
                using (SqlCommand cmd = new SqlCommand(query, cmdconn))
                {
                    cmd.Parameters.AddWithValue("@id", id);
                    returnValue = cmd.ExecuteNonQuery();
                }
                myConnection.GetLMRClose();

            }
            return returnValue;
        }

        /// <summary>
        /// Returns every Attachment row for one entry number as a one-table DataSet; an empty table
        /// means the entry has no attachments, while a DataSet with no tables at all means the
        /// query threw and the error went only to the console.
        /// </summary>
        [WebMethod(Description = "GET_VEHICLE_ENTRY_ATTACHEMENT")]
        public DataSet GET_VEHICLE_ENTRY_ATTACHEMENT(string Entry_No)
        {
            DataSet ds = new DataSet();
            try
            {
                string query = "SELECT  id,Title,Atitle,File_Path,Create_date,Entry_No,Image_Path FROM Attachment WHERE Entry_No=@Entry_No";
                using (SqlConnection cmdconn = new SqlConnection(strConn))
                {
                    cmdconn.Open();
                    using (SqlCommand cmd = new SqlCommand(query, cmdconn))
                    {
                        // The adapter is built before the parameter is added, but it holds a
                        // reference to the same command object, so @Entry_No is in place by the
                        // time Fill runs.
                        SqlDataAdapter da = new SqlDataAdapter(cmd);
                        cmd.Parameters.AddWithValue("@Entry_No", Entry_No);
                        ds = new DataSet();
                        // Fill leaves cmdconn open because it was already open when Fill started;
                        // the enclosing using block closes it.
                        da.Fill(ds);
                        da.Dispose();
                       
                    }
                }
                
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            finally
            {
                // Runs whether or not the query failed, and touches only myConnection, not
                // cmdconn.
                myConnection.GetLMRClose();
             }
            return ds;
        }

        /// <summary>
        /// Same lookup as GET_VEHICLE_ENTRY_ATTACHEMENT, but it keeps only rows that carry an image
        /// path, and it runs on the connection from myConnection.GetLMR(). rtrim turns a path of
        /// spaces such as '   ' into '', which the &lt;&gt; '' test drops. NULL paths are dropped
        /// by the comparison and again by IS NOT NULL.
        /// </summary>
        [WebMethod(Description = "GET_VEHICLE_ENTRY_ATTACHEMENT_IMAGE")]
        public DataSet GET_VEHICLE_ENTRY_ATTACHEMENT_IMAGE(string Entry_No)
        {
            DataSet ds = new DataSet();
            try
            {
                using (SqlCommand cmd = new SqlCommand("SELECT  id,Title,Atitle,File_Path,Create_date,Entry_No,Image_Path FROM Attachment WHERE Entry_No=@Entry_No AND rtrim(Image_Path) <> '' and Image_Path IS NOT NULL", myConnection.GetLMR()))
                {
                    cmd.CommandType = CommandType.Text;
                    SqlDataAdapter da = new SqlDataAdapter(cmd);
                    cmd.Parameters.AddWithValue("@Entry_No", Entry_No);
                    ds = new DataSet();
                        da.Fill(ds);
                        da.Dispose();
                  
                }
                // On success GetLMRClose is reached twice, here and in finally; when the query
                // throws, only the finally call runs.
                myConnection.GetLMRClose();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            finally
            {
                myConnection.GetLMRClose();
            }
            return ds;
        }

        /// <summary>
        /// Returns whatever result sets the GET_VEHICLE_ENTRY_DETAILS stored procedure produces,
        /// one DataTable per result set, with no filtering on this side.
        /// </summary>
        [WebMethod(Description = "GET_VEHICLE_ENTRY_DETAILS")]
        public DataSet GET_VEHICLE_ENTRY_DETAILS()
        {
            DataSet ds = new DataSet();
            try
            {
                using (SqlCommand cmd = new SqlCommand("GET_VEHICLE_ENTRY_DETAILS", myConnection.GetLMR()))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    SqlDataAdapter da = new SqlDataAdapter(cmd);

                        ds = new DataSet();
                        // Fill opens a closed connection itself and closes it again afterwards,
                        // but it leaves an already open one open, so which case applies depends on
                        // the state of the connection myConnection.GetLMR() returned.
                        da.Fill(ds);
                        da.Dispose();
                    }
                myConnection.GetLMRClose();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            finally
            {
                myConnection.GetLMRClose();
            }
            return ds;
        }

        /// <summary>
        /// Reads every row and every column of VEHICLE_ENTRY_SUMMARY with SELECT *, so the
        /// DataSet's columns follow that database object's definition and change whenever it
        /// changes.
        /// </summary>
        [WebMethod(Description = "VEHICLE_ENTRY_SUMMARY")]
        public DataSet VEHICLE_ENTRY_SUMMARY()
        {
            DataSet ds = new DataSet();
            try
            {
                using (SqlCommand cmd = new SqlCommand("SELECT  * FROM  VEHICLE_ENTRY_SUMMARY", myConnection.GetLMR()))
                {
                    cmd.CommandType = CommandType.Text;
                    SqlDataAdapter da = new SqlDataAdapter(cmd);

                    ds = new DataSet();
                    da.Fill(ds);
                    da.Dispose();

                }
                myConnection.GetLMRClose();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            finally
            {
                myConnection.GetLMRClose();
            }
            return ds;
        }

        /// <summary>
        /// Passes entry_no to the GET_VEHICLE_ENTRY_DETAILS_ENTRY_NO procedure and returns its
        /// result sets; as with the other readers, an error yields a DataSet with no tables rather
        /// than a fault.
        /// </summary>
        [WebMethod(Description = "GET_VEHICLE_ENTRY_DETAILS_ENTRY_NO")]
        public DataSet GET_VEHICLE_ENTRY_DETAILS_ENTRY_NO(string entry_no)
        {
            DataSet ds = new DataSet();
            try
            {
                using (SqlCommand cmd = new SqlCommand("GET_VEHICLE_ENTRY_DETAILS_ENTRY_NO", myConnection.GetLMR()))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    SqlDataAdapter da = new SqlDataAdapter(cmd);
                    cmd.Parameters.AddWithValue("entry_no", entry_no);
                        ds = new DataSet();
                        da.Fill(ds);
                        da.Dispose();

                    }
                myConnection.GetLMRClose();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            finally
            {
                myConnection.GetLMRClose();
            }
            return ds;
        }

        /// <summary>
        /// Both date bounds travel as strings. AddWithValue sends them as nvarchar, and SQL Server
        /// converts them to the procedure's parameter types, so the accepted text formats depend on
        /// that conversion and on the server's date settings. Whether the range includes its end
        /// points is decided inside the procedure.
        /// </summary>
        [WebMethod(Description = "GET_USER_ENTRIES_BY_DATE")]
        public DataSet GET_USER_ENTRIES_BY_DATE(string dt1, string dt2)
        {
            DataSet ds = new DataSet();
            try
            {
                using (SqlCommand cmd = new SqlCommand("dbo.GET_USER_ENTRIES_BY_DATE", myConnection.GetLMR()))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    SqlDataAdapter da = new SqlDataAdapter(cmd);
                    cmd.Parameters.AddWithValue("@dt1", dt1);
                    cmd.Parameters.AddWithValue("@dt2", dt2);
                    ds = new DataSet();
                        da.Fill(ds);
                        da.Dispose();

                    }
                myConnection.GetLMRClose();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            finally
            {
                myConnection.GetLMRClose();
            }
            return ds;
        }

        /// <summary>
        /// Proposes the next vehicle entry number as the current highest entry_no plus one, so a
        /// highest value of 57 gives 58. On an empty vehicle_entry table, MAX yields NULL,
        /// ExecuteScalar returns DBNull, and the starting number from Entry_type row 1 is used
        /// instead.
        /// </summary>
        [WebMethod(Description = "GET_MAX_ID_VEHICLE_ENTRY")]
        public int GET_MAX_ID_VEHICLE_ENTRY()
        {
            int returnValue = 0;
            string query = "SELECT   MAX (entry_no)+1 EXIST\r\n                    FROM dbo.vehicle_entry";
            using (SqlConnection cmdconn = new SqlConnection(strConn))
            {
                cmdconn.Open();
                using (SqlCommand cmd = new SqlCommand(query, cmdconn))
                {
                    // The query runs here for the DBNull test and runs again on the next line to
                    // read the value, so each call costs two round trips.
                    if (cmd.ExecuteScalar() != DBNull.Value)
                    {
                        // The number goes through its text form before parsing, so a result beyond
                        // the int range throws OverflowException.
                        returnValue = int.Parse(cmd.ExecuteScalar().ToString());
                    }
                    else
                    {
                        // The fallback Start_NO is returned as stored, not incremented, so the
                        // first entry gets exactly the configured start number.
                        returnValue = GET_MAX_ID_VEHICLE_ENTRY_BY_ENTRY_TYPE();
                    }


                }
                myConnection.GetLMRClose();
                return returnValue;
            }
        }

        /// <summary>
        /// Reads Start_NO of the Entry_type row with id 1, the row GET_MAX_ID_VEHICLE_ENTRY falls
        /// back to; a NULL Start_NO skips the parse and leaves the result at 0.
        /// </summary>
        [WebMethod(Description = "GET_MAX_ID_VEHICLE_ENTRY_BY_ENTRY_TYPE")]
        public int GET_MAX_ID_VEHICLE_ENTRY_BY_ENTRY_TYPE()
        {
            int returnValue = 0;
            string query = "SELECT   Start_NO\r\n                    FROM dbo.Entry_type WHERE id=1";
            using (SqlConnection cmdconn = new SqlConnection(strConn))
            {
                cmdconn.Open();
                using (SqlCommand cmd = new SqlCommand(query, cmdconn))
                {
                    if (cmd.ExecuteScalar() != DBNull.Value)
                    {
                        returnValue = int.Parse(cmd.ExecuteScalar().ToString());
                    }

                }
            myConnection.GetLMRClose();
                return returnValue;
            }
    }


        /// <summary>
        /// Counts Attachment rows whose File_Path equals the given path, so 0 means the path is not
        /// in use and any positive number is how many rows already hold it. COUNT(*) always yields
        /// one row, so the parse never sees DBNull.
        /// </summary>
        [WebMethod(Description = "CHECK_EXIST_FILE_PATH")]
        public int CHECK_EXIST_FILE_PATH(string File_Path)
        {
            int returnValue = 0;
            string query = "SELECT   count (*) EXIST FROM Attachment\r\n                    WHERE File_Path=@File_Path";
            using (SqlConnection cmdconn = new SqlConnection(strConn))
            {
                cmdconn.Open();
                using (SqlCommand cmd = new SqlCommand(query, cmdconn))
                {
                    cmd.Parameters.AddWithValue("@File_Path", File_Path);
                    returnValue = int.Parse(cmd.ExecuteScalar().ToString());
                }
                return returnValue;
            }
        }

        /// <summary>
        /// Creates one quotation_entry row and returns its identity value. row_no is stored as -1
        /// for every quotation created here. Any exception, including a string argument that SQL
        /// Server cannot convert, makes the method return 0, so 0 signals failure to the caller.
        /// </summary>
        [WebMethod(Description = "INSERT_QUOTATION_ENTRY")]
        public int INSERT_QUOTATION_ENTRY(string quot_no, string quot_date, string quot_company, string veh_entry_no, string discount, string description, 
            string part_no, string qty, string price ,string estimate_fees, string labour,string spare_parts,string lump_sum,string overall_discount
            ,string repair_duration,string Other_Amount,string created_by)
        {
            try
            {
                // GET_MAX_ID_QUOTATION_ENTRY opens and closes its own connection before this
                // insert starts; its number replaces the caller's quot_no argument.
                int returnValue = GET_MAX_ID_QUOTATION_ENTRY();
                quot_no = returnValue.ToString();
                int row = 0;
                
                // The batch ends in SELECT SCOPE_IDENTITY(), which returns only the identity
                // created by this batch's own insert, not one from a trigger; that is why
                // ExecuteScalar is used rather than ExecuteNonQuery.
                string query = "INSERT INTO dbo.quotation_entry\r\n           (quot_date\r\n           ,quot_company\r\n           ,veh_entry_no\r\n           ,discount\r\n           ,part_no\r\n           ,qty\r\n           ,price\r\n           ,estimate_fees\r\n           ,labour\r\n           ,repair_duration\r\n           ,spare_parts\r\n           ,Other_Amount\r\n           ,lump_sum\r\n           ,overall_discount\r\n           ,row_no\r\n          ,created_by\r\n          )\r\n     VALUES\r\n           (@quot_date\r\n           ,@quot_company\r\n           ,@veh_entry_no\r\n           ,@discount\r\n           ,@part_no\r\n           ,@qty\r\n           ,@price\r\n           ,@estimate_fees\r\n           ,@labour\r\n           ,@repair_duration\r\n           ,@spare_parts\r\n           ,@Other_Amount\r\n           ,@lump_sum\r\n           ,@overall_discount\r\n           ,-1\r\n          ,@created_by\r\n           );SELECT SCOPE_IDENTITY()";
                using (SqlConnection cmdconn = new SqlConnection(strConn))
                {
                    cmdconn.Open();
                    using (SqlCommand cmd = new SqlCommand(query, cmdconn))
                    {
                        cmd.Parameters.AddWithValue("@quot_date", quot_date);
                        cmd.Parameters.AddWithValue("@quot_company", quot_company);
                        cmd.Parameters.AddWithValue("@veh_entry_no", veh_entry_no);
                        cmd.Parameters.AddWithValue("@discount", discount);
                        cmd.Parameters.AddWithValue("@part_no", part_no);
                        cmd.Parameters.AddWithValue("@qty", qty);
                        cmd.Parameters.AddWithValue("@price", price);
                        cmd.Parameters.AddWithValue("@estimate_fees", estimate_fees);
                        cmd.Parameters.AddWithValue("@labour", labour);
                        cmd.Parameters.AddWithValue("@spare_parts", spare_parts);
                        cmd.Parameters.AddWithValue("@Other_Amount", Other_Amount);
                        cmd.Parameters.AddWithValue("@lump_sum", lump_sum);
                        cmd.Parameters.AddWithValue("@overall_discount", overall_discount);
                        cmd.Parameters.AddWithValue("@repair_duration", repair_duration);
                        cmd.Parameters.AddWithValue("@created_by", created_by);
                        
                        // SCOPE_IDENTITY() comes back as a decimal such as 42, whose text "42"
                        // parses to 42. A NULL result turns into the empty string, int.Parse then
                        // throws FormatException, and the catch returns 0.
                        row = int.Parse(cmd.ExecuteScalar().ToString());
                    }
                    myConnection.GetLMRClose();
                    return row;
                }
            }
            catch (Exception )
            {
                return 0;
            }
        }

        /// <summary>
        /// Overwrites the date, company, discount, price, lump sum, fee, labour, spare-parts,
        /// duration, other-amount and created_by columns of the quotation_entry row whose quot_no
        /// matches; columns outside this SET list keep their values.
        /// </summary>
        [WebMethod(Description = "UPDATE_VEHICLE_ENTRY")]
        public int UPDATE_QUOTATION_ENTRY(string quot_no,  string quot_date, string quot_company, string veh_entry_no, string discount, string description,
            string price, string estimate_fees, string labour, string spare_parts, string repair_duration, string Other_Amount,string created_by,string lump_sum)
        {
            string query = "UPDATE  dbo.quotation_entry\r\n            SET \r\n            \r\n            quot_date=@quot_date\r\n           ,quot_company=@quot_company\r\n           ,discount=@discount\r\n           ,price=@price\r\n            ,lump_sum=@lump_sum\r\n           ,estimate_fees=@estimate_fees\r\n           ,labour=@labour\r\n           ,spare_parts=@spare_parts\r\n           ,repair_duration=@repair_duration\r\n           ,Other_Amount=@Other_Amount,created_by=@created_by\r\n            WHERE quot_no=@quot_no";
            int returnValue = 0;
            
            using (SqlConnection cmdconn = new SqlConnection(strConn))
            {
                cmdconn.Open();
                using (SqlCommand cmd = new SqlCommand(query, cmdconn))
                {
                   
                        cmd.Parameters.AddWithValue("@quot_no", quot_no);
                        cmd.Parameters.AddWithValue("@quot_date", quot_date);
                        cmd.Parameters.AddWithValue("@quot_company", quot_company);
                        cmd.Parameters.AddWithValue("@lump_sum", lump_sum);
                        cmd.Parameters.AddWithValue("@discount", discount);
                        cmd.Parameters.AddWithValue("@price", price);
                        cmd.Parameters.AddWithValue("@estimate_fees", estimate_fees);
                        cmd.Parameters.AddWithValue("@labour", labour);
                        cmd.Parameters.AddWithValue("@repair_duration", repair_duration);
                        cmd.Parameters.AddWithValue("@spare_parts", spare_parts);
                        cmd.Parameters.AddWithValue("@Other_Amount", Other_Amount);
                        cmd.Parameters.AddWithValue("@created_by", created_by);
                        returnValue = cmd.ExecuteNonQuery();
                    // The row count from ExecuteNonQuery is replaced by the parsed quot_no, so the
                    // caller receives the quotation number, for example 1005 for "1005", even when
                    // no row matched. A non-numeric quot_no throws FormatException after the
                    // update has already run.
                    returnValue = int.Parse(quot_no);

                }
                myConnection.GetLMRClose();
                return returnValue;
            }

        }

        /// <summary>
        /// Marks one vehicle entry with status 9 and stores val1 in Total_Loss, then returns the
        /// number of vehicle_entry rows updated. Because val1 is an int, its digits go straight
        /// into the SQL text, so 1 produces "Total_Loss=1".
        /// </summary>
        [WebMethod(Description = "UPDATE_TOTAL_LOSS")]
        public int UPDATE_TOTAL_LOSS(string entry_no, int val1)
        {
            int returnValue = 0;
            string query = "UPDATE  dbo.vehicle_entry SET status=9,  Total_Loss=" + val1 + " WHERE entry_no=@entry_no";
            using (SqlConnection cmdconn = new SqlConnection(strConn))
            {
                cmdconn.Open();
                using (SqlCommand cmd = new SqlCommand(query, cmdconn))
                {
                    cmd.Parameters.AddWithValue("@entry_no", entry_no);
                    returnValue = cmd.ExecuteNonQuery();
                }
                myConnection.GetLMRClose();
                return returnValue;
            }
        }

        /// <summary>
        /// Stores the free-text customer feedback on the matching vehicle entry and returns the
        /// number of rows changed, 0 when no entry has that number.
        /// </summary>
        [WebMethod(Description = "UPDATE_TOTAL_LOSS")]
        public int UPDATE_CUSTOMER_FEEDBACK(string entry_no, string Customer_Feedback)
        {
            int returnValue = 0;
            string query = "UPDATE  dbo.vehicle_entry SET Customer_Feedback=@Customer_Feedback WHERE entry_no=@entry_no";
            using (SqlConnection cmdconn = new SqlConnection(strConn))
            {
                cmdconn.Open();
                using (SqlCommand cmd = new SqlCommand(query, cmdconn))
                {
                    cmd.Parameters.AddWithValue("@entry_no", entry_no);
                    cmd.Parameters.AddWithValue("@Customer_Feedback", Customer_Feedback);
                    returnValue = cmd.ExecuteNonQuery();
                }
                myConnection.GetLMRClose();
            }
            return returnValue;
        }

        /// <summary>
        /// Sets Other_desc on the quotation whose quot_no matches and returns the number of rows
        /// changed, 0 for an unknown quotation number.
        /// </summary>
        [WebMethod(Description = "UPDATE_OTHER_DESC")]
        public int UPDATE_OTHER_DESC(string quot_no, string Other_desc)
        {
            int returnValue = 0;
            string query = "UPDATE  dbo.quotation_entry SET Other_desc=@Other_desc WHERE quot_no=@quot_no";
            using (SqlConnection cmdconn = new SqlConnection(strConn))
            {
                cmdconn.Open();
                using (SqlCommand cmd = new SqlCommand(query, cmdconn))
                {
                    cmd.Parameters.AddWithValue("@quot_no", quot_no);
                    cmd.Parameters.AddWithValue("@Other_desc", Other_desc);
                    returnValue = cmd.ExecuteNonQuery();
                }
                myConnection.GetLMRClose();
                return returnValue;
            }
        }

        /// <summary>
        /// Sets Followup_date on the matching quotation; the date arrives as a string, and SQL
        /// Server converts it to the column's type during the update.
        /// </summary>
        [WebMethod(Description = "UPDATE_VEHICLE_QUOTATION_FOLLOUP_DATE")]
        public int UPDATE_VEHICLE_QUOTATION_FOLLOUP_DATE(string quot_no, string Followup_date)
        {
            string query = "UPDATE  dbo.quotation_entry SET  Followup_date=@Followup_date WHERE quot_no=@quot_no";
            int returnValue = 0;
            using (SqlConnection cmdconn = new SqlConnection(strConn))
            {
                cmdconn.Open();
                using (SqlCommand cmd = new SqlCommand(query, cmdconn))
                {

                    cmd.Parameters.AddWithValue("@quot_no", quot_no);
                    cmd.Parameters.AddWithValue("@Followup_date", Followup_date);

                    returnValue = cmd.ExecuteNonQuery();
                }
                myConnection.GetLMRClose();
                return returnValue;

            }

        }

        /// <summary>
        /// Adds one quotation line item with status fixed at 1. The caller's total is stored as
        /// given rather than worked out here: qty "2", price "15" and total "30" store 30. Any
        /// exception returns the current returnValue instead of reaching the caller.
        /// </summary>
        [WebMethod(Description = "INSERT_SPAREPARTS_AMOUNT")]
        public int INSERT_SPAREPARTS_AMOUNT(string entry_no, string quot_no, string no, string part_no, string item, string qty, string price ,string total)
        {
            int returnValue = 0;
            try
            {
                string query = "INSERT INTO Quotation_item( veh_entry_no,quotation_no,sno,PART_NO,item_name,quantity,price,status,total)\r\n     \r\n                        VALUES(@entry_no,@quot_no,@no,@part_no,@item,@qty,@price,1, @total)";
                using (SqlConnection cmdconn = new SqlConnection(strConn))
                {
                    cmdconn.Open();
                    using (SqlCommand cmd = new SqlCommand(query, cmdconn))
                    {
                        cmd.Parameters.AddWithValue("@entry_no", entry_no);
                        cmd.Parameters.AddWithValue("@quot_no", quot_no);
                        cmd.Parameters.AddWithValue("@no", no);
                        cmd.Parameters.AddWithValue("@part_no", part_no);
                        cmd.Parameters.AddWithValue("@item", item);
                        cmd.Parameters.AddWithValue("@qty", qty);
                        cmd.Parameters.AddWithValue("@price", price);
                         cmd.Parameters.AddWithValue("@total", total);
                        returnValue = cmd.ExecuteNonQuery();
                    }
                    myConnection.GetLMRClose();
                }
            }
            catch (Exception)
            {
                // returnValue is still 0 when the insert itself fails; it is 1 when the insert
                // succeeded and only the later GetLMRClose call threw.
                return returnValue;

            }
            return returnValue;
        }

        /// <summary>
        /// Deletes every Quotation_item row for the entry number and quotation number pair and
        /// returns how many were removed, so a quotation with 3 items returns 3 and an unknown pair
        /// returns 0.
        /// </summary>
        [WebMethod(Description = "DELETE_SPAREPARTS_AMOUNT")]
        public int DELETE_SPAREPARTS_AMOUNT(string entry_no, string quot_no)
        {
            int returnValue = 0;
            string query = "DELETE FROM Quotation_item WHERE VEH_ENTRY_NO= @entry_no AND QUOTATION_NO=@quot_no  ";
            using (SqlConnection cmdconn = new SqlConnection(strConn))
            {
                cmdconn.Open();
                using (SqlCommand cmd = new SqlCommand(query, cmdconn))
                {
                    cmd.Parameters.AddWithValue("@entry_no", entry_no);
                    cmd.Parameters.AddWithValue("@quot_no", quot_no);
                    returnValue = cmd.ExecuteNonQuery();
                }
                myConnection.GetLMRClose();
                return returnValue;

            }

        }
      


        /// <summary>
        /// Adds one Other_Amounts row for an entry and quotation. Remarks together with quot_no is
        /// the key that CHECK_EXIST_REMARKS counts and DELETE_OTHER_AMOUNT deletes by.
        /// Approved_Amount is not set here; UPDATE_APPROVE_OTHER_AMOUNT fills it later, by id.
        /// </summary>
        [WebMethod(Description = "INSERT_OTHER_AMOUNT")]
        public int INSERT_OTHER_AMOUNT(string Amount, string Entry_No, string Remarks,string quot_no)
        {

            int returnValue = 0;
            string query = "INSERT INTO Other_Amounts( Amount,Entry_No,Remarks,quot_no)\r\n     \r\n                        VALUES(@Amount,@Entry_No,@Remarks,@quot_no)";
            using (SqlConnection cmdconn = new SqlConnection(strConn))
            {
                cmdconn.Open();
                using (SqlCommand cmd = new SqlCommand(query, cmdconn))
                {
                    cmd.Parameters.AddWithValue("@Amount", Amount);
                    cmd.Parameters.AddWithValue("@Entry_No", Entry_No);
                    cmd.Parameters.AddWithValue("@Remarks", Remarks);
                    cmd.Parameters.AddWithValue("@quot_no", quot_no);
                    returnValue = cmd.ExecuteNonQuery();
                }
                myConnection.GetLMRClose();
                return returnValue;

            }
        }

        /// <summary>
        /// Sets Approved_Amount on the Other_Amounts row with the given id and returns the number
        /// of rows changed, 0 when no row has that id.
        /// </summary>
        [WebMethod(Description = "UPDATE_APPROVE_OTHER_AMOUNT")]
        public int UPDATE_APPROVE_OTHER_AMOUNT(string id, string Approved_Amount)
        {

            int returnValue = 0;
            string query = "UPDATE Other_Amounts SET  Approved_Amount=@Approved_Amount WHERE id=@id";
            using (SqlConnection cmdconn = new SqlConnection(strConn))
            {
                cmdconn.Open();
                using (SqlCommand cmd = new SqlCommand(query, cmdconn))
                {
                    cmd.Parameters.AddWithValue("@id", id);
                    cmd.Parameters.AddWithValue("@Approved_Amount", Approved_Amount);

                   
                    returnValue = cmd.ExecuteNonQuery();
                }
                myConnection.GetLMRClose();
                return returnValue;

            }
        }

        /// <summary>
        /// Deletes by Remarks and quot_no rather than by id, so every row that shares that remark
        /// within the quotation is removed, and the returned count can be above 1.
        /// </summary>
        [WebMethod(Description = "DELETE_OTHER_AMOUNT")]
        public int DELETE_OTHER_AMOUNT(string Remarks,string quot_no)
        {

            int returnValue = 0;
            string query = "DELETE FROM  Other_Amounts WHERE Remarks=@Remarks AND quot_no=@quot_no";
            using (SqlConnection cmdconn = new SqlConnection(strConn))
            {
                cmdconn.Open();
                using (SqlCommand cmd = new SqlCommand(query, cmdconn))
                {
                    cmd.Parameters.AddWithValue("@quot_no", quot_no);
                    cmd.Parameters.AddWithValue("@Remarks", Remarks);
                    returnValue = cmd.ExecuteNonQuery();
                }
                myConnection.GetLMRClose();
                return returnValue;

            }
        }

        /// <summary>
        /// Counts Other_Amounts rows with the given Remarks in the given quotation. 0 means the
        /// pair is not yet used, and a positive count means DELETE_OTHER_AMOUNT would remove that
        /// many rows.
        /// </summary>
        [WebMethod(Description = "CHECK_EXIST_FILE_PATH")]
        public int CHECK_EXIST_REMARKS(string Remarks, string quot_no)
        {
            int returnValue = 0;
            string query = "SELECT   count (*) EXIST FROM Other_Amounts\r\n                    WHERE Remarks=@Remarks AND quot_no=@quot_no";
            using (SqlConnection cmdconn = new SqlConnection(strConn))
            {
                cmdconn.Open();
                using (SqlCommand cmd = new SqlCommand(query, cmdconn))
                {
                    cmd.Parameters.AddWithValue("@Remarks", Remarks);
                    cmd.Parameters.AddWithValue("@quot_no", quot_no);
                    returnValue = int.Parse(cmd.ExecuteScalar().ToString());
                }
               myConnection.GetLMRClose();
                return returnValue;
            }
        }

        /// <summary>
        /// Follows the same scheme as GET_MAX_ID_VEHICLE_ENTRY for quotations: it returns the
        /// highest quot_no plus one, so 1004 gives 1005. When quotation_entry is empty, it falls
        /// back to Start_NO of Entry_type row 2.
        /// </summary>
        [WebMethod(Description = "GET_MAX_ID_QUOTATION_ENTRY")]
        public int GET_MAX_ID_QUOTATION_ENTRY()
        {
            int returnValue = 0;
            string query = "SELECT   MAX (quot_no)+1 EXIST\r\n                    FROM dbo.quotation_entry";

            using (SqlConnection cmdconn = new SqlConnection(strConn))
            {
                cmdconn.Open();
                using (SqlCommand cmd = new SqlCommand(query, cmdconn))
                {
                    
                    
                    // The query runs once for this DBNull test and once more to read the value.
                    if (cmd.ExecuteScalar() != DBNull.Value)
                    {
                        returnValue = int.Parse(cmd.ExecuteScalar().ToString());
                    }
                    else
                    {
                        returnValue = GET_MAX_ID_VEHICLE_QUOTATION_BY_ENTRY_TYPE();
                    }

                }
                myConnection.GetLMRClose();
            }
            return returnValue;
        }

        /// <summary>
        /// Reads Start_NO of the Entry_type row with id 2, the row GET_MAX_ID_QUOTATION_ENTRY falls
        /// back to; a NULL Start_NO leaves the result at 0.
        /// </summary>
        [WebMethod(Description = "GET_MAX_ID_VEHICLE_QUOTATION_BY_ENTRY_TYPE")]
        public int GET_MAX_ID_VEHICLE_QUOTATION_BY_ENTRY_TYPE()
        {
            int returnValue = 0;
            string query = "SELECT   Start_NO\r\n                    FROM dbo.Entry_type WHERE id=2";
            using (SqlConnection cmdconn = new SqlConnection(strConn))
            {
                cmdconn.Open();
                using (SqlCommand cmd = new SqlCommand(query, cmdconn))
                {
                    if (cmd.ExecuteScalar() != DBNull.Value)
                    {
                        returnValue = int.Parse(cmd.ExecuteScalar().ToString());
                    }

                }
                myConnection.GetLMRClose();
                return returnValue;
            }
        }
        /// <summary>
        /// Looks up quotations by vehicle entry: the argument is matched against veh_entry_no, and
        /// the result is the quot_no of the first row SQL Server returns. With no ORDER BY, that
        /// row is not fixed when several quotations share one entry.
        /// </summary>
        [WebMethod(Description = "CHECK_QUOTATION_ENTRY")]
        public int CHECK_QUOTATION_ENTRY(string quot_no)
        {
            try
            {
                int returnValue = 0;
                // A null or empty argument becomes "-1", so the query runs with a concrete value
                // instead of NULL or an empty string.
                if (quot_no == null || quot_no =="")
                {
                    quot_no = "-1";

                }
                string query = "SELECT quot_no  FROM quotation_entry\r\n                    WHERE veh_entry_no=@quot_no";
                using (SqlConnection cmdconn = new SqlConnection(strConn))
                {
                    cmdconn.Open();
                    using (SqlCommand cmd = new SqlCommand(query, cmdconn))
                    {
                        cmd.Parameters.AddWithValue("@quot_no", quot_no);
                        // With no matching quotation, ExecuteScalar returns null and ToString
                        // throws; the catch turns that, like any other error, into 0, so 0 covers
                        // both "none found" and "failed".
                        returnValue = int.Parse(cmd.ExecuteScalar().ToString());
                    }
                    myConnection.GetLMRClose();
                    return returnValue;
                }
            }
            catch (Exception )
            {
                return 0;
                
            }
           
        }

        /// <summary>
        /// Returns how many UserTable rows match both username and password as given: 1 for a
        /// single match, 0 for none. SQL Server does the comparison, so case sensitivity follows
        /// the columns' collation.
        /// </summary>
        [WebMethod(Description = "CHECK_USER_ACCESS")]
        public int CHECK_USER_ACCESS(string username, string password)
        {
            int returnValue = 0;
            string query = "SELECT   count (*) EXIST FROM UserTable\r\n                    WHERE password=@password AND username=@username";

            using (SqlConnection cmdconn = new SqlConnection(strConn))
            {
                cmdconn.Open();
                using (SqlCommand cmd = new SqlCommand(query, cmdconn))
                {
                    cmd.Parameters.AddWithValue("@username", username);
                    cmd.Parameters.AddWithValue("@password", password);
                    returnValue = int.Parse(cmd.ExecuteScalar().ToString());
                }
                myConnection.GetLMRClose();
                return returnValue;
            }
        }

        /// <summary>
        /// Returns the id of the insurance_company row whose username and password match, or 0.
        /// Both null (no row) and DBNull (a NULL id) count as no match, and with several matches
        /// the id of the first row returned is used.
        /// </summary>
        [WebMethod(Description = "CHECK_INSURANCE_ACCESS")]
        public int CHECK_INSURANCE_ACCESS(string username, string password)
        {
            int returnValue = 0;
            string query = "SELECT   id FROM dbo.insurance_company\r\n                    WHERE password=@password AND username=@username";

            using (SqlConnection cmdconn = new SqlConnection(strConn))
            {
                cmdconn.Open();
                using (SqlCommand cmd = new SqlCommand(query, cmdconn))
                {
                    cmd.Parameters.AddWithValue("@username", username);
                    cmd.Parameters.AddWithValue("@password", password);

                    // ExecuteScalar reads only the first column of the first row, so extra
                    // matching rows are ignored.
                    object insuranceId = cmd.ExecuteScalar();
                    if (insuranceId != null && insuranceId != DBNull.Value)
                    {
                        returnValue = int.Parse(insuranceId.ToString());
                    }

                    else
                    {
                        returnValue = 0;
                    }
                }
                myConnection.GetLMRClose();
                return returnValue;
            }
        }

        #region GET_ITEMS
        /// <summary>
        /// Returns the whole item catalogue, with id, name, part number, quantity and price, as one
        /// table; like the other readers, it returns a DataSet with no tables when the query
        /// throws.
        /// </summary>
        [WebMethod(Description = "GET_ITEM")]
        public DataSet GET_ITEM()
        {
            DataSet ds = new DataSet();
            try
            {
                using (SqlCommand cmd = new SqlCommand("SELECT  item_id, item_name, part_no, quantity, price FROM  item", myConnection.GetLMR()))
                {
                    cmd.CommandType = CommandType.Text;
                    SqlDataAdapter da = new SqlDataAdapter(cmd);

                    ds = new DataSet();
                    da.Fill(ds);
                    da.Dispose();

                }
                myConnection.GetLMRClose();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            finally
            {
                myConnection.GetLMRClose();
            }
            return ds;
        }

        #endregion

    }
}
