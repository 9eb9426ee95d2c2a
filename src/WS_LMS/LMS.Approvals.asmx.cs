/*
 * An ASP.NET web service exposes quotation, vehicle-approval, invoice and follow-up records kept
 * in SQL Server. Read methods fill a DataSet through a SqlDataAdapter, either from a stored
 * procedure or from a parameterized text query. Write methods run ExecuteNonQuery and return the
 * affected-row count, or a value derived from it. Commands use either the connection from
 * myConnection.GetLMR(), which is released with GetLMRClose(), or a fresh SqlConnection built from
 * strConn inside a using block. Inserting or updating an approval row regenerates the quotation's
 * QR code, and setting an invoice date copies the approval totals into invoice_entry.
 */
using System;
using System.Linq;
using System.Web;

using System.Web.Services;
using System.Data;
using System.Data.SqlClient;
using System.Web.Configuration;
using System.Web.UI.WebControls;
using System.Drawing.Imaging;
using System.Web.Script.Serialization;
using WS_LMS.CommonClass;



namespace WS_LMS
{
    public partial class LMS : System.Web.Services.WebService
    {
        /// <summary>
        /// Runs the parameterless GET_QUOTATION_ENTRY_DETAILS procedure; every result set it
        /// returns becomes one table in the DataSet, in order.
        /// </summary>
        [WebMethod(Description = "GET_QUOTATION_ENTRY_DETAILS")]
    public DataSet GET_QUOTATION_ENTRY_DETAILS( )
       {
            // Starting from an empty DataSet means the method never returns null; when the query
            // fails, callers get an empty or partly filled set instead of a fault.
            DataSet result = new DataSet();
            try 
            {
                using (SqlCommand com = new SqlCommand("GET_QUOTATION_ENTRY_DETAILS", myConnection.GetLMR())) 
                {
                    com.CommandType = CommandType.StoredProcedure;
                    SqlDataAdapter da = new SqlDataAdapter(com);
                    result = new DataSet();
                    da.Fill(result);
                    da.Dispose();
                }
                // The close is repeated in finally so the GetLMR connection is also released when
                // Fill throws.
                myConnection.GetLMRClose();
            }
            catch (Exception ex)
            {
                // The exception is swallowed after printing its message, so SOAP clients cannot
                // tell a failed query from a query that found no rows.
                Console.WriteLine(ex.Message);
            }
            finally
            {
                myConnection.GetLMRClose();
            }
            return result;
        }

     /// <summary>
     /// Sends the username and password unchanged to the Get_userById procedure and returns
     /// whatever rows it yields; the caller decides from the row count whether a user matched.
     /// </summary>
     [WebMethod(Description = "GET_USER_INFORMATION")]
     public DataSet GET_USER_INFORMATION(string Username, string Password)
        {
            DataSet result = new DataSet();
            try
            {
                using (SqlCommand com = new SqlCommand("Get_userById", myConnection.GetLMR()))
                {
                    com.CommandType = CommandType.StoredProcedure;
                    SqlDataAdapter da = new SqlDataAdapter(com);
                    // Parameters can be added after the adapter is built because the adapter holds
                    // this same command object; they only have to be present before Fill runs.
                    com.Parameters.AddWithValue("@Username", Username);
                    com.Parameters.AddWithValue("@Password", Password);
                    result = new DataSet();
                    da.Fill(result);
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
            return result;
        }
     /// <summary>
     /// Returns the rows that the GET_VEHICLE_DOCSTATUS_ENTRY_NO procedure gives for one vehicle
     /// entry number; clients call it by the method name, not by the Description text.
     /// </summary>
     [WebMethod(Description = "GET_USER_INFORMATION")]
     public DataSet GET_VEHICLE_DOCSTATUS_ENTRY_NO(string entry_no)
     {
         DataSet result = new DataSet();
         try
         {
             using (SqlCommand com = new SqlCommand("GET_VEHICLE_DOCSTATUS_ENTRY_NO", myConnection.GetLMR()))
             {
                 com.CommandType = CommandType.StoredProcedure;
                 SqlDataAdapter da = new SqlDataAdapter(com);
                 com.Parameters.AddWithValue("@entry_no", entry_no);
                 result = new DataSet();
                 da.Fill(result);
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
         return result;
     }

     /// <summary>
     /// Looks up one quotation through the GET_QUOTATION_ENTRY_DETAILS_BY_ID procedure, keyed by
     /// quotation number.
     /// </summary>
     [WebMethod(Description = "GET_QUOTATION_ENTRY_DETAILS_BY_ID")]
     public DataSet GET_QUOTATION_ENTRY_DETAILS_BY_ID(string quot_no)
     {
            DataSet result = new DataSet();
            try 
            {
                using (SqlCommand com = new SqlCommand("GET_QUOTATION_ENTRY_DETAILS_BY_ID", myConnection.GetLMR())) 
                {
                    com.CommandType = CommandType.StoredProcedure;
                    SqlDataAdapter da = new SqlDataAdapter(com);
                    com.Parameters.AddWithValue("@quot_no", quot_no);
                    result = new DataSet();
                    da.Fill(result);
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
            return result;
        }




     /// <summary>
     /// Runs the parameterless GET_INVOICE_ENTRY_DETAILS procedure with the same fill, swallow and
     /// close pattern as the quotation list.
     /// </summary>
     [WebMethod(Description = "GET_INVOICE_ENTRY_DETAILS")]
     public DataSet GET_INVOICE_ENTRY_DETAILS()
     {
         DataSet result = new DataSet();
         try
         {
             using (SqlCommand com = new SqlCommand("GET_INVOICE_ENTRY_DETAILS", myConnection.GetLMR()))
             {
                 com.CommandType = CommandType.StoredProcedure;
                 SqlDataAdapter da = new SqlDataAdapter(com);
                 result = new DataSet();
                 da.Fill(result);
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
         return result;
     }



     /// <summary>
     /// Fetches invoice details through GET_INVOICE_ENTRY_DETAILS_BY_ID, keyed by the quotation
     /// number rather than by an invoice number.
     /// </summary>
     [WebMethod(Description = "GET_INVOICE_ENTRY_DETAILS_BY_ID")]
     public DataSet GET_INVOICE_ENTRY_DETAILS_BY_ID(string quot_no)
     {
         DataSet result = new DataSet();
         try
         {
             using (SqlCommand com = new SqlCommand("GET_INVOICE_ENTRY_DETAILS_BY_ID", myConnection.GetLMR()))
             {
                 com.CommandType = CommandType.StoredProcedure;
                 SqlDataAdapter da = new SqlDataAdapter(com);
                 com.Parameters.AddWithValue("@quot_no", quot_no);
                 result = new DataSet();
                 da.Fill(result);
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
         return result;
     }
      /// <summary>
      /// Returns the spare-part lines of one quotation from Quotation_item, ordered by their sno
      /// sequence.
      /// </summary>
      [WebMethod(Description = "GET_QUOTATION_SPARE_AMOUNT")]
     public DataSet GET_QUOTATION_SPARE_AMOUNT(string quot_no)
        {
            DataSet result = new DataSet();
            try 
            {
                // The aliases rename item_name, quantity, veh_entry_no and sno to item, qty,
                // entry_no and no, so the returned table carries those column names and not the
                // stored ones.
                using (SqlCommand com = new SqlCommand("SELECT [item_name] AS item,[part_no] ,[quantity] AS qty ,[price],[veh_entry_no] AS entry_no ,[sno] AS no,[total] ,quotation_no  FROM [Quotation_item] WHERE quotation_no=@quot_no ORDER BY SNO", myConnection.GetLMR())) 
                {
                    com.CommandType = CommandType.Text;
                    SqlDataAdapter da = new SqlDataAdapter(com);
                    com.Parameters.AddWithValue("@quot_no", quot_no);
                    result = new DataSet();
                    da.Fill(result);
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
            return result;
        }



      /// <summary>
      /// Lists the extra amounts recorded against a quotation in Other_Amounts, along with their
      /// approved amounts.
      /// </summary>
      [WebMethod(Description = "GET_QUOTATION_OTHER_AMOUNT")]
     public DataSet GET_QUOTATION_OTHER_AMOUNT(string quot_no)
        {
            DataSet result = new DataSet();
            try 
            {
                // row_number over id DESC numbers the newest row 1. With ids 5, 7 and 9, id 9 gets
                // no 1, id 7 gets 2 and id 5 gets 3. The statement itself has no ORDER BY, so the
                // number does not fix the order of the rows.
                using (SqlCommand com = new SqlCommand("SELECT row_number() over (order by id DESC) as no,id,Amount,Entry_No,Remarks,quot_no,Approved_Amount FROM Other_Amounts WHERE quot_no=@quot_no", myConnection.GetLMR())) 
                {
                    com.CommandType = CommandType.Text;
                    SqlDataAdapter da = new SqlDataAdapter(com);
                    com.Parameters.AddWithValue("@quot_no", quot_no);
                    result = new DataSet();
                    da.Fill(result);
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
            return result;
        }

            

/// <summary>
/// Generates the QR code for a quotation through QRCode.save_QrCode; result is never assigned, so
/// the method returns 0 whenever that call completes without throwing.
/// </summary>
[WebMethod(Description = "save_QrCode")]
public int save_QrCode(string quot_no)
  {
      int result = 0;
      QRCode qc = new QRCode();
      qc.save_QrCode(quot_no);
     return result;
 }


     [WebMethod(Description = "CHECK_QUOTATION_ENTRY")]
   public int CHECK_QUOTATION_APPROVAL_ENTRY(string quot_no)
   {
       // Counts the veh_approval rows for the quotation. 0 means no approval exists yet; any
       // higher number means at least one exists.
       SqlCommand cmd = new SqlCommand("SELECT   count (*) EXIST FROM veh_approval\r\n                    WHERE quot_no=@quot_no", myConnection.GetLMR());
       cmd.Parameters.AddWithValue("@quot_no", quot_no);
       // ExecuteScalar needs an open connection, so this relies on GetLMR() handing back one
       // already opened; any exception here reaches the client as a SOAP fault because nothing
       // catches it.
       int result = int.Parse(cmd.ExecuteScalar().ToString());
       myConnection.GetLMRClose();
       return result;
   }




/// <summary>
/// Inserts one veh_approval row from string-valued amounts and returns its new identity value; on
/// success it also regenerates the quotation's QR code.
/// </summary>
[WebMethod(Description = "INSERT_VEHICLE_APPROVAL")]
 public long INSERT_VEHICLE_APPROVAL(String Spare_Parts, String Labour, string quot_no, string Other_Amount, string excess_deductible, string overall_discount, string lump_sum, string estimate_fees, string discount, String veh_entry_no, String net_amount, String Created_By, string depreciation, string deduct_aftervat,string gross_amount)
 {
     long result = 0;
     // A parameter given a null value through AddWithValue is not sent to SQL Server, and the
     // statement then fails for lack of a value, so a missing gross_amount is stored as "0".
     if (gross_amount == null)
     {
     gross_amount = "0";
     }
  // @quot_no appears twice in VALUES, so Invoice_Number is filled with the quotation number. A
  // quotation "Q100" gets Invoice_Number "Q100".
  string sql="INSERT INTO   veh_approval(  Spare_Parts, Labour, quot_no,  Other_Amount, excess_deductible, overall_discount, lump_sum, estimate_fees,  veh_entry_no,net_amount,Invoice_Number,Created_By,discount,depreciation,deduct_aftervat,gross_amount)\r\n\r\n     \r\n                        VALUES(@Spare_Parts, @Labour, @quot_no,  @Other_Amount, @excess_deductible, @overall_discount, @lump_sum, @estimate_fees,  @veh_entry_no,@net_amount,@quot_no,@Created_By,@discount,@depreciation,@deduct_aftervat,@gross_amount)";
     SqlCommand cmd = new SqlCommand(sql, myConnection.GetLMR());

              cmd.Parameters.AddWithValue("@Spare_Parts", Spare_Parts);
              cmd.Parameters.AddWithValue("@Labour", Labour);
         cmd.Parameters.AddWithValue("@quot_no", quot_no);
         cmd.Parameters.AddWithValue("@Other_Amount", Other_Amount);
         cmd.Parameters.AddWithValue("@excess_deductible", excess_deductible);
         cmd.Parameters.AddWithValue("@overall_discount", overall_discount);
         cmd.Parameters.AddWithValue("@lump_sum", lump_sum);
         cmd.Parameters.AddWithValue("@estimate_fees", estimate_fees);
              cmd.Parameters.AddWithValue("@net_amount", net_amount);
              cmd.Parameters.AddWithValue("@veh_entry_no", veh_entry_no);
              cmd.Parameters.AddWithValue("@Created_By",Created_By);
              cmd.Parameters.AddWithValue("@discount",discount);
              cmd.Parameters.AddWithValue("@depreciation", depreciation);
              cmd.Parameters.AddWithValue("@deduct_aftervat", deduct_aftervat);
              cmd.Parameters.AddWithValue("@gross_amount", gross_amount);
                  // For this single-row INSERT, ExecuteNonQuery returns 1 on success, which is the
                  // signal checked next.
                  result = cmd.ExecuteNonQuery();
       
                    // Once the row is in, result changes from the row count to the identity value,
                    // so callers receive the new row's id and not 1.
                    if (result == 1)
                    {
                        // select @@identity has to run on the connection that did the insert,
                        // because the value is scoped to that session; that is why it reuses
                        // cmd.Connection.
                        using (cmd = new SqlCommand("select @@identity", cmd.Connection))
                        {
                            SqlDataReader dr1 = cmd.ExecuteReader();
                            if (dr1.HasRows)
                            {
                                while (dr1.Read())
                                {
                                    // The loop keeps the last value read; select @@identity yields
                                    // a single row, so this is that row's value.
                                    result = Convert.ToInt64(dr1[0].ToString());
                                }
                            }
                        }
                        // The QR code is regenerated only after a successful insert, so a failed
                        // insert leaves any existing code untouched.
                        var QRC = new QRCode();
                        QRC.save_QrCode(quot_no);
                    }
                    myConnection.GetLMRClose();
        return result;
 }


 /// <summary>
 /// Rewrites every amount field of the approval rows that match the quotation number and returns
 /// the affected-row count as text, for example "1".
 /// </summary>
 [WebMethod(Description = "UPDATE_VEHICLE_APPROVAL")]
 public string UPDATE_VEHICLE_APPROVAL(String Spare_Parts, String Labour, string quot_no, string Other_Amount,string excess_deductible, string overall_discount, string lump_sum, string estimate_fees, string discount, String veh_entry_no, String net_amount, String Created_By, string depreciation, string deduct_aftervat, string discount_pcnt, string vat_percent, string vat_amount, string gross_amount)
 {
     int result = 0;
     if (gross_amount == null)
     {
     gross_amount = "0";
     }
             // Unlike the insert, this statement also writes discount_pcnt, Vat_Percent and
             // vat_amount, and it leaves Invoice_Number unchanged.
             String sql1 = "UPDATE veh_approval SET Spare_Parts=@Spare_Parts,excess_deductible=@excess_deductible, Labour=@Labour, Other_Amount=@Other_Amount,  overall_discount=@overall_discount, lump_sum=@lump_sum, estimate_fees=@estimate_fees,net_amount=@net_amount,Created_By=@Created_By,discount=@discount,depreciation=@depreciation,deduct_aftervat=@deduct_aftervat,discount_pcnt=@discount_pcnt, Vat_Percent=@vat_percent, vat_amount=@vat_amount ,gross_amount=@gross_amount WHERE quot_no=@quot_no";
            // This command runs on its own strConn connection, which the using block disposes;
            // GetLMRClose below releases only the separate GetLMR connection.
            using (SqlConnection sqlcon = new SqlConnection(strConn))
            {
                sqlcon.Open();
                using (SqlCommand cmd = new SqlCommand(sql1, sqlcon))
                {


                    cmd.Parameters.AddWithValue("@Spare_Parts", Spare_Parts);
                    cmd.Parameters.AddWithValue("@Labour", Labour);
                    cmd.Parameters.AddWithValue("@quot_no", quot_no);
                    cmd.Parameters.AddWithValue("@Other_Amount", Other_Amount);
                    cmd.Parameters.AddWithValue("@excess_deductible", excess_deductible);
                    cmd.Parameters.AddWithValue("@overall_discount", overall_discount);
                    cmd.Parameters.AddWithValue("@lump_sum", lump_sum);
                    cmd.Parameters.AddWithValue("@estimate_fees", estimate_fees);
                    cmd.Parameters.AddWithValue("@net_amount", net_amount);
                    cmd.Parameters.AddWithValue("@Created_By", Created_By);
                    cmd.Parameters.AddWithValue("@discount", discount);
                    cmd.Parameters.AddWithValue("@depreciation", depreciation);
                    cmd.Parameters.AddWithValue("@deduct_aftervat", deduct_aftervat);
                    cmd.Parameters.AddWithValue("@discount_pcnt", discount_pcnt);
                    cmd.Parameters.AddWithValue("@vat_percent", vat_percent);
                    cmd.Parameters.AddWithValue("@vat_amount", vat_amount);
                    cmd.Parameters.AddWithValue("@gross_amount", gross_amount);

                    result = cmd.ExecuteNonQuery();
                }
                myConnection.GetLMRClose();
                // The QR code is rebuilt only when exactly one row changed. With no approval row
                // for the quotation, or with more than one, it is skipped.
                if (result == 1)
                {
                var QRC = new QRCode();
                QRC.save_QrCode(quot_no);
               
                }
                return result.ToString();
            }
           
           
 }

/// <summary>
/// Applies an invoice date through the update_invoice_info procedure and then mirrors the approval
/// totals into invoice_entry. The return value is the row count of the last statement run.
/// </summary>
[WebMethod(Description = "UPDATE_INVOICE_DATE")]
  public int UPDATE_INVOICE_DATE(string quot_no, string invoice_date, string user_id)
  {
      int result = 0;
            using (SqlConnection sqlcon = new SqlConnection(strConn))
            {
                sqlcon.Open();
                // This runs first because the INSERT and UPDATE that follow read invoice_date from
                // veh_approval, so any date written here is the one they copy.
                using (SqlCommand cmd = new SqlCommand("update_invoice_info", sqlcon))
                
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@quot_no", quot_no);
                    cmd.Parameters.AddWithValue("@invoice_date", invoice_date);
                    cmd.Parameters.AddWithValue("@user_id", user_id);
                    result = cmd.ExecuteNonQuery();
                }
                // Copies the approval into invoice_entry with TRN_TYPE 1, using net_amount for
                // both Total and Integration_amount. The NOT IN guard makes it insert nothing when
                // an invoice_entry row already exists for the quotation.
                using (SqlCommand cmd1 = new SqlCommand("INSERT INTO [invoice_entry] ([invoice_date] ,[Total] ,[TRN_TYPE],veh_entry_no,quot_no,Integration_amount) select invoice_date,net_amount,1,veh_entry_no,quot_no,net_amount as Integration_amount from veh_approval where quot_no not in (select quot_no from invoice_entry where quot_no=@quot_no) and  quot_no=@quot_no", myConnection.GetLMR()))
                {
                    cmd1.Parameters.AddWithValue("@quot_no", quot_no);
                    result = cmd1.ExecuteNonQuery();
                    // Zero inserted rows means either that the invoice row already exists or that
                    // there is no approval row. The UPDATE then refreshes date and totals, and it
                    // touches 0 rows too when no approval exists. Worked case: the first call
                    // inserts and returns 1, a repeat call inserts 0 and the update returns 1, and
                    // a quotation with no approval returns 0.
                    if (result == 0)
                    {
                        SqlCommand cmd2 = new SqlCommand("update [invoice_entry]  set [invoice_date]=a.invoice_date ,[Total]= a.net_amount,Integration_amount= net_amount from [invoice_entry]  as i inner join veh_approval as a on i.quot_no=a.quot_no where i.quot_no=@quot_no", cmd1.Connection);
                        cmd2.Parameters.AddWithValue("@quot_no", quot_no);
                        result = cmd2.ExecuteNonQuery();
                        
                    }
                }

                myConnection.GetLMRClose();
               

                return result;
                    }
 }


/// <summary>
/// Records who invoiced an approval by setting Invoice_By on the veh_approval row with the given
/// Id; it returns 0 when no row has that Id.
/// </summary>
[WebMethod(Description = "UPDATE_INVOICE_DATE")]
 public int UPDATE_VEHICLE_APPROVAL_INVOICE_BY(string Id, string Invoice_By)
  {
      int result = 0;
      string sql = "UPDATE veh_approval SET Invoice_By=@Invoice_By WHERE Id=@Id";
            using (SqlConnection sqlcon = new SqlConnection(strConn))
            {
                sqlcon.Open();
                using (SqlCommand cmd = new SqlCommand(sql, sqlcon))
                {
                    cmd.Parameters.AddWithValue("@Id", Id);
                    cmd.Parameters.AddWithValue("@Invoice_By", Invoice_By);
                    result = cmd.ExecuteNonQuery();
                }
                myConnection.GetLMRClose();

                return result;
            }
 }
  

/// <summary>
/// Stores the same value in both Approval_Date and Approve_Date for every approval row of the
/// quotation, then returns how many rows changed.
/// </summary>
[WebMethod(Description = "UPDATE_QUOTATION_APPROVALDATE")]
 public int UPDATE_QUOTATION_APPROVALDATE(string Id, string Approval_Date, string quot_no)
  {
      int result = 0;
      string sql = "UPDATE veh_approval SET Approval_Date=@Approval_Date,Approve_Date=@Approval_Date WHERE quot_no=@quot_no";
            using (SqlConnection sqlcon = new SqlConnection(strConn))
            {
                sqlcon.Open();
                using (SqlCommand cmd = new SqlCommand(sql, sqlcon))
                {
                    cmd.Parameters.AddWithValue("@quot_no", quot_no);
                    cmd.Parameters.AddWithValue("@Approval_Date", Approval_Date);
                    result = cmd.ExecuteNonQuery();
                }
                myConnection.GetLMRClose();

                return result;
            }
  }

/// <summary>
/// Sets vehicle_entry.status for one entry; the admin follow-up query joins this column to
/// vehicle_status.id, so the value passed is a status id.
/// </summary>
[WebMethod(Description = "UPDATE_VEHICLE_STATUS")]
 public int UPDATE_VEHICLE_STATUS(string entry_no, string status)
  {
      int result = 0;
      string sql = "UPDATE vehicle_entry SET status=@status WHERE entry_no=@entry_no";
            using (SqlConnection sqlcon = new SqlConnection(strConn))
            {
                sqlcon.Open();
                using (SqlCommand cmd = new SqlCommand(sql, sqlcon))
                {
                    cmd.Parameters.AddWithValue("@entry_no", entry_no);
                    cmd.Parameters.AddWithValue("@status", status);
                    result = cmd.ExecuteNonQuery();
                }
                myConnection.GetLMRClose();

                return result;
            }
  }
    

/// <summary>
/// Returns the approval rows of a quotation, with Approval_Date and Invoice_Date turned into text.
/// The CONVERT style 103 gives dd/mm/yyyy, and a null date stays null.
/// </summary>
[WebMethod(Description = "GET_QUOTATION_APPROVAL_INFO")]
      public DataSet GET_QUOTATION_APPROVAL_INFO(string quot_no)
        {
            DataSet result = new DataSet();
            try 
            {
                using (SqlCommand com = new SqlCommand("SELECT row_number() over (order by id DESC) as no,Spare_Parts,excess_deductible ,Labour, quot_no, CONVERT (varchar(131), Approval_Date, 103)  as Approval_Date, Other_Amount,  overall_discount, lump_sum, estimate_fees,  veh_entry_no,net_amount,discount,depreciation,deduct_aftervat,discount_pcnt,  vat_percent,  vat_amount ,CONVERT (varchar(131), Invoice_Date, 103)  as Invoice_Date FROM veh_approval WHERE quot_no=@quot_no", myConnection.GetLMR())) 
                {
                    com.CommandType = CommandType.Text;
                    SqlDataAdapter da = new SqlDataAdapter(com);
                    com.Parameters.AddWithValue("@quot_no", quot_no);
                    result = new DataSet();
                    da.Fill(result);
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
            return result;
        }




/// <summary>
/// Adds one follow-up log row for a vehicle entry and returns the inserted-row count, 1 on success.
/// </summary>
[WebMethod(Description = "INSERT_VEHICLE_FOLLOWUP")]
 public int INSERT_VEHICLE_FOLLOWUP(String entry_no, String description,String status,string created_by,string entry_type, string create_date,string User_List,string Log_Type)
 {
     int result = 0;
            // create_date comes from GETDATE() on the database server, so it records the server's
            // clock at insert time. User_List holds the id that the by-user query matches against
            // APP_TREE.ID.
            string sql = "INSERT INTO veh_followup( entry_no, description, entry_type, status,created_by,create_date,User_List,Log_Type)\r\n     \r\n                        VALUES(@entry_no, @description, @entry_type, @status,@created_by,GETDATE(),@User_List,@Log_Type)";
            
            using (SqlConnection sqlcon = new SqlConnection(strConn))
            {
                sqlcon.Open();
                using (SqlCommand cmd = new SqlCommand(sql, sqlcon))
                {
                    cmd.Parameters.AddWithValue("@entry_no", entry_no);
                    cmd.Parameters.AddWithValue("@description", description);
                    cmd.Parameters.AddWithValue("@entry_type", entry_type);
                    cmd.Parameters.AddWithValue("@status", status);
                    cmd.Parameters.AddWithValue("@created_by", created_by);
                    cmd.Parameters.AddWithValue("@User_List", User_List);
                    cmd.Parameters.AddWithValue("@Log_Type", Log_Type);
                    result = cmd.ExecuteNonQuery();
                }
                myConnection.GetLMRClose();

                return result;
            }
 }


 /// <summary>
 /// Lists every follow-up of a vehicle entry, newest first, with the status id replaced by the
 /// vehicle_status name.
 /// </summary>
 [WebMethod(Description = "GET_QUOTATION_APPROVAL_INFO")]
      public DataSet GET_VEHICLE_FOLLOWUP(string entry_no)
        {
            DataSet result = new DataSet();
            try 
            {
                // The LEFT OUTER JOIN keeps follow-ups whose status has no vehicle_status row,
                // giving a null status. Style 103 plus style 14 cut to VARCHAR(8) produces
                // dd/mm/yyyy hh:mi:ss.
                string sql = @"SELECT row_number() over(order by f.id DESC) as no,f.entry_no, f.description, 

                            f.entry_type, s.l1name status, f.created_by,CONVERT(VARCHAR(10),  f.create_date, 103) + ' '  + convert(VARCHAR(8),  f.create_date, 14) AS create_date FROM veh_followup f
                            left outer join dbo.vehicle_status s on f.status = s.id
                            WHERE entry_no = @entry_no order by f.id DESC";
                using (SqlConnection sqlcon = new SqlConnection(strConn))
                {
                    sqlcon.Open();
                    using (SqlCommand com = new SqlCommand(sql, sqlcon)) 
                    {

                    com.CommandType = CommandType.Text;
                    SqlDataAdapter da = new SqlDataAdapter(com);
                    com.Parameters.AddWithValue("@entry_no", entry_no);
                    result = new DataSet();
                    da.Fill(result);
                    da.Dispose();
                }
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
            return result;
        }


/// <summary>
/// Returns only the follow-ups whose User_List points at an APP_TREE node granted to the username
/// in USER_PRIVILEGE; the two inner joins drop every other row.
/// </summary>
[WebMethod(Description = "GET_QUOTATION_APPROVAL_INFO")]
      public DataSet GET_VEHICLE_FOLLOWUP_BY_USER(string entry_no,string username)
        {
            DataSet result = new DataSet();
            try 
            {
                // Each matching USER_PRIVILEGE row yields one output row, so a node granted more
                // than once returns the follow-up once per grant. Style 8 formats the time as
                // hh:mi:ss.
                using (SqlCommand com = new SqlCommand("SELECT row_number() over (order by f.id DESC) as no,f.entry_no, f.description, f.entry_type, s.l1name status,f.created_by,CONVERT (varchar(131), f.create_date, 103) +' '+  CONVERT (varchar(131), f.create_date, 8) AS create_date FROM veh_followup f \r\n                            INNER JOIN dbo.APP_TREE APP ON APP.ID=F.User_List  INNER JOIN dbo.USER_PRIVILEGE U on U.VALUE_ID=APP.ID and U.Username=@username\r\n                                left join dbo.vehicle_status s on f.status = s.id\r\n                            WHERE      entry_no=@entry_no order by f.id DESC", myConnection.GetLMR())) 
                {

                    com.CommandType = CommandType.Text;
                    SqlDataAdapter da = new SqlDataAdapter(com);
                    com.Parameters.AddWithValue("@entry_no", entry_no);
                    com.Parameters.AddWithValue("@username", username);
                    result = new DataSet();
                    da.Fill(result);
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
            return result;
        }

  /// <summary>
  /// Returns a vehicle entry's follow-ups created by the given username, and only when that
  /// username also exists in insurance_company.Username.
  /// </summary>
  [WebMethod(Description = "GET_VEHICLE_FOLLOWUP_BY_INSURANCE_USER")]
      public DataSet GET_VEHICLE_FOLLOWUP_BY_INSURANCE_USER(string entry_no, string username)
        {
            DataSet result = new DataSet();
            try 
            {
                using (SqlCommand com = new SqlCommand("SELECT row_number() over (order by f.id DESC) as no,f.entry_no, f.description, f.entry_type, s.l1name status,\r\n                            f.created_by,CONVERT (varchar(131), f.create_date, 103) +' '+  CONVERT (varchar(131), f.create_date, 8) AS create_date \r\n                            FROM veh_followup f \r\n                            INNER JOIN dbo.insurance_company APP ON APP.Username=f.created_by\r\n                            \r\n                            left join dbo.vehicle_status s on f.status = s.id\r\n                            WHERE      entry_no=@entry_no and APP.Username=@username order by f.id DESC", myConnection.GetLMR())) 
                {


                    com.CommandType = CommandType.Text;
                    SqlDataAdapter da = new SqlDataAdapter(com);
                    com.Parameters.AddWithValue("@entry_no", entry_no);
                    com.Parameters.AddWithValue("@username", username);
                    result = new DataSet();
                    da.Fill(result);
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
            return result;
        }


/// <summary>
/// Builds a combined list across all vehicle entries. TYPE '1' rows cover every follow-up; TYPE '2'
/// rows cover only follow-ups created by insurance_company users, each with plate number and
/// customer name.
/// </summary>
[WebMethod(Description = "GET_VEHICLE_FOLLOWUP_BY_ADMIN")]
      public DataSet GET_VEHICLE_FOLLOWUP_BY_ADMIN()
        {
            DataSet result = new DataSet();
            try 
            {
                // Here the status name comes from vehicle_entry.STATUS, the vehicle's current
                // status, not from the follow-up's own status. A follow-up by an insurance user
                // appears twice, once under each TYPE.
                string sql = @"SELECT * FROM (SELECT row_number() over (order by f.id DESC) as no,f.entry_no, f.description, f.entry_type, s.l1name status,f.created_by,
                                CONVERT (varchar(131),f.create_date, 103) +' '+  CONVERT (varchar(131), f.create_date, 8) AS create_date,v.plate_no,c.l1name as Cusname,'1' TYPE
                                  FROM veh_followup f 
                                                            LEFT JOIN dbo.APP_TREE APP ON char(APP.ID)=F.User_List  LEFT JOIN dbo.USER_PRIVILEGE U on U.VALUE_ID=char(APP.ID)
                                
                                                                LEFT JOIN vehicle_entry  As V on V.entry_no=f.entry_no
                                                                left join vehicle_status s on V.STATUS=s.id 
                                                                left join customers as c on v.cus_code=c.id 
                                                                
UNION ALL
SELECT row_number() over (order by f.id DESC) as no,f.entry_no, f.description, f.entry_type, s.l1name status,f.created_by,
                                CONVERT (varchar(131),f.create_date, 103) +' '+  CONVERT (varchar(131), f.create_date, 8) AS create_date,v.plate_no,c.l1name as Cusname,'2' TYPE
FROM veh_followup f 
                            INNER JOIN dbo.insurance_company APP ON APP.Username=f.created_by
                            
                              LEFT JOIN vehicle_entry  As V on V.entry_no=f.entry_no
                                                                left join vehicle_status s on V.STATUS=s.id 
                                                                left join customers as c on v.cus_code=c.id ) A 
                                                                
                                                                order by no
                       ";
                using (SqlConnection sqlcon = new SqlConnection(strConn))
                {
                    sqlcon.Open();
                    using (SqlCommand com = new SqlCommand(sql, sqlcon)) 
                    {
                    com.CommandType = CommandType.Text;
                    SqlDataAdapter da = new SqlDataAdapter(com);
                    result = new DataSet();
                    da.Fill(result);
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
                // The query runs on its own strConn connection in a using block; this call only
                // releases the separate GetLMR connection.
                myConnection.GetLMRClose();
            }
            return result;
        }

}
}
