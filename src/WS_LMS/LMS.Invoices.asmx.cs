/*
 * Exposes SOAP web methods of the LMS service that read and write SQL Server tables: follow-up
 * lookups, invoice payments, ledger transactions, manual invoices, SMS settings, object tracking
 * and the documents attached to each vehicle entry. Every method that returns a DataSet runs one
 * query, fills a new DataSet inside try, and calls myConnection.GetLMRClose() both after the query
 * and again in finally. On any exception those methods write the message to the console and return
 * the DataSet as it stands, which is empty when the query fails before rows load. Most write
 * methods open their own SqlConnection from strConn and return either the affected-row count or a
 * key read back with @@identity on that same connection. Updating a manual invoice, or calling
 * save_Manual_QrCode, passes the invoice id to the QRCode helper.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Web;
using System.Web.Services;
using WS_LMS.CommonClass;

namespace WS_LMS
{
    public partial class LMS : System.Web.Services.WebService
    {
        #region "Followup"
    
        /// <summary>
        /// Returns all rows of veh_follow_stat with its Quotation, Approval, Invoice and Others
        /// columns, unfiltered, as the DataSet's first table.
        /// </summary>
        [WebMethod(Description = "GET_FOLLOUWUP_STATUS")]
        public DataSet GET_FOLLOUWUP_STATUS()
        {
            // The DataSet is created before the try, so the caller still gets a non-null, empty
            // DataSet when the connection or query throws. The catch only logs, so callers cannot
            // tell a failure from an empty table.
            DataSet ds = new DataSet();
            try
            {
                string sql = "SELECT "
                                + "   Quotation, Approval, Invoice,Others "
                                + "  FROM "
                                + " veh_follow_stat";

                // The command runs on the connection returned by myConnection.GetLMR(). The using
                // block disposes only the command; the connection is released through GetLMRClose.
                using (SqlCommand cmd = new SqlCommand(sql, myConnection.GetLMR()))
                {
                    cmd.CommandType = CommandType.Text;
                    // SqlDataAdapter.Fill opens the command's connection if it is closed and
                    // restores that state afterwards, so this read also works when GetLMR hands
                    // back a closed connection.
                    SqlDataAdapter da = new SqlDataAdapter(cmd);
                    ds = new DataSet();
                    da.Fill(ds);
                    cmd.Dispose();
                    da.Dispose();
                }
                // On success GetLMRClose runs twice, once here and once more in finally.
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
        /// Returns every Entry_type row: the id, followup_Day, and both the Entry_Name and
        /// Entry_Aname columns.
        /// </summary>
        [WebMethod(Description = "GET_ENTRYTYPE")]
        public DataSet GET_ENTRYTYPE()
        {
            DataSet ds = new DataSet();
            try
            {
                string sql = "SELECT "
                                + "   id, Entry_Name, followup_Day, Entry_Aname "
                                + "  FROM "
                                + " Entry_type";

                using (SqlCommand cmd = new SqlCommand(sql, myConnection.GetLMR()))
                {
                    cmd.CommandType = CommandType.Text;
                    SqlDataAdapter da = new SqlDataAdapter(cmd);
                    ds = new DataSet();
                    da.Fill(ds);
                    cmd.Dispose();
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
        /// Reads the notification table whole. No filter by user, type or date is applied here, so
        /// any narrowing has to happen in the caller.
        /// </summary>
        [WebMethod(Description = "GET_NOTIFICATIONS")]
        public DataSet GET_NOTIFICATIONS()
        {
            DataSet ds = new DataSet();
            try
            {
                string sql = "SELECT "
                                + " entry_no,plate_no, Entry_Type, Entry_Date, Vehicle_Status, Entry_User "
                                + " FROM "
                                + "  notification";

                using (SqlCommand cmd = new SqlCommand(sql, myConnection.GetLMR()))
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
        /// Lists followup_status rows with id, both name columns and Status_Type. The SOAP
        /// operation name is taken from the method name, not from the Description text.
        /// </summary>
        [WebMethod(Description = "GET_ENTRYTYPE")]
        public DataSet GET_FOLLOWUP_STATUS()
        {
            DataSet ds = new DataSet();
            try
            {
                string sql = "select "
                                + "Status_id,Status_Name,Status_Aname, Status_Type "
                                + "from followup_status "
                                ;

                using (SqlCommand cmd = new SqlCommand(sql, myConnection.GetLMR()))
                {
                    cmd.CommandType = CommandType.Text;
                    SqlDataAdapter da = new SqlDataAdapter(cmd);
                    ds = new DataSet();
                    da.Fill(ds);
                    cmd.Dispose();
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
        #region "Invoice"
        /// <summary>
        /// Runs the stored procedure Get_vehdetById, passing IdType and SearchId through unchanged.
        /// How SearchId is matched is decided inside the procedure.
        /// </summary>
        [WebMethod(Description = "Get_vehdetById")]
        public DataSet Get_vehdetById(string IdType, string SearchId)
        {
            DataSet ds = new DataSet();
            try
            {
                string sql = "Get_vehdetById";

                using (SqlCommand cmd = new SqlCommand(sql, myConnection.GetLMR()))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    SqlDataAdapter da = new SqlDataAdapter(cmd);
                    // Parameters are added after the adapter is built. This works because the
                    // adapter holds this same command object and reads its parameter collection
                    // only when Fill runs.
                    cmd.Parameters.AddWithValue("@IdType", IdType);
                    cmd.Parameters.AddWithValue("@SearchId", SearchId);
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
        /// Inserts one inv_Payment row and returns ExecuteNonQuery's count, 1 on success. There is
        /// no try/catch, so a failure reaches the SOAP caller as a fault rather than a return
        /// value. ExecuteNonQuery needs an open connection, so this call depends on GetLMR()
        /// returning one already open. Values go in as strings, and any conversion to column types
        /// happens in SQL Server. Created_Date comes from the server clock via GETDATE().
        /// </summary>
        [WebMethod(Description = "INSERT_USER")]
        public int INSERT_INVOICE_PAYMENT(
            string quot_no, string veh_entry_no, string net_amount, string Paid_amount, string Paid_Date, string Created_By, string Invoice_Number

            )
        {

            SqlCommand cmd = new SqlCommand(

                "INSERT INTO  inv_Payment(" +
                 "   quot_no, veh_entry_no, net_amount, Paid_amount, Paid_Date, Created_By, Invoice_Number,Created_Date)" +
                "                        VALUES(" +
                 "@quot_no, @veh_entry_no, @net_amount, @Paid_amount, @Paid_Date, @Created_By, @Invoice_Number,GETDATE())"
                , myConnection.GetLMR());

            cmd.Parameters.AddWithValue("quot_no", quot_no);
            cmd.Parameters.AddWithValue("veh_entry_no", veh_entry_no);
            cmd.Parameters.AddWithValue("net_amount", net_amount);
            cmd.Parameters.AddWithValue("Paid_amount", Paid_amount);
            cmd.Parameters.AddWithValue("Paid_Date", Paid_Date);
            cmd.Parameters.AddWithValue("Created_By", Created_By);
            cmd.Parameters.AddWithValue("Invoice_Number", Invoice_Number);

            return cmd.ExecuteNonQuery();
        }
        /// <summary>
        /// Lists every payment recorded against one quotation number. Paid_Date is turned into
        /// day-first dd/mm/yyyy text by CONVERT style 103, so callers receive a string;
        /// Created_Date keeps its native type.
        /// </summary>
        [WebMethod(Description = "GET_INVOICE_PAYMENT_BY_QUOTATION_NO")]
        public DataSet GET_INVOICE_PAYMENT_BY_QUOTATION_NO(string quot_no)
        {
            DataSet ds = new DataSet();
            try
            {
                string sql = "SELECT id,"
                                + "quot_no, veh_entry_no, net_amount, Paid_amount,CONVERT (varchar(131), Paid_Date, 103) Paid_Date, Created_By, Invoice_Number,Created_Date"
                                + "                FROM inv_Payment "
                                + "WHERE "
                                + "quot_no=@quot_no"
                                ;

                using (SqlCommand cmd = new SqlCommand(sql, myConnection.GetLMR()))
                {
                    cmd.CommandType = CommandType.Text;
                    SqlDataAdapter da = new SqlDataAdapter(cmd);
                    cmd.Parameters.AddWithValue("@quot_no", quot_no);
                    ds = new DataSet();
                    da.Fill(ds);
                    cmd.Dispose();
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
        /// Deletes the inv_Payment row with this id and returns the number of rows removed, 0 when
        /// no row matches. It uses a dedicated connection opened from strConn, which the using
        /// block closes regardless of the GetLMRClose call made inside.
        /// </summary>
        [WebMethod(Description = "DELETE_INVOICE_PAYMENT_BY_ID")]
        public int DELETE_INVOICE_PAYMENT_BY_ID(string id)
        {
            int Result = 0;
            string sql = "DELETE FROM " +
                 " inv_Payment WHERE " +
                 " id=@id";

            using (SqlConnection cn = new SqlConnection(strConn))
            {

                cn.Open();
                using (SqlCommand cmd = new SqlCommand(sql, cn))
                {
                    cmd.Parameters.AddWithValue("@id", id);

                    Result = cmd.ExecuteNonQuery();
                    myConnection.GetLMRClose();
                }
                return Result;
            }
        }
        #endregion

        #region "SMS"
        /// <summary>
        /// Returns all rows of sms_ini: the URL and parameter columns, the counters and
        /// refill_date, sms_header, and the paired _en and _ar message columns.
        /// </summary>
        [WebMethod(Description = "GET_SMS")]
        public DataSet GET_SMS()
        {
            DataSet ds = new DataSet();
            try
            {
                string sql = "SELECT     "
                                + " sms_url, sms_parameter, sms_id, sms_count, refill_date, sms_header, sms_complete_en, sms_complete_ar, sms_approve_en, sms_approve_ar, sms_Entry_en, sms_entry_ar, "
                                + "                       sms_quot_en, sms_quot_ar FROM         sms_ini";

                using (SqlCommand cmd = new SqlCommand(sql, myConnection.GetLMR()))
                {
                    cmd.CommandType = CommandType.Text;
                    SqlDataAdapter da = new SqlDataAdapter(cmd);
                    ds = new DataSet();
                    da.Fill(ds);
                    cmd.Dispose();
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

        #region "TRANSACTION"
        /// <summary>
        /// Inserts or updates one row of trans, depending on Trans_no: an empty string inserts, any
        /// other value (null included) updates the row with that Trans_no. On insert it returns
        /// "Trans_no|rec_pay_no" of the new row, on update an empty string, and on any exception
        /// the message, a comma and the full exception text. Callers must therefore tell success
        /// from failure by the content of the string. For example, an insert that yields Trans_no
        /// 57 and rec_pay_no 1203 returns "57|1203".
        /// </summary>
        [WebMethod(Description = "SAVE_TRANSACTION")]
        public string SAVE_TRANSACTION(

           string Trans_no, string Voucher_no, string entry_no, string entry_type, string pay_type
           , string acc_name, string amount, string deduction, string depreceation, string note, string entry_by
           , string entry_date, string update_by, int typecode

            )
        {

            try
            {
                string RecNumber = "";
                // entry_date is parsed with the server's current culture and rewritten as
                // yyyy-MM-dd, so SQL Server gets an unambiguous date string. An unparseable value
                // throws here, before anything is written, and the error text is returned.
                entry_date = Convert.ToDateTime(entry_date).ToString("yyyy-MM-dd");
                string sql = "INSERT INTO trans(" +

                                     " Voucher_no, entry_no,entry_type, pay_type,  acc_name, amount, deduction, depreceation, note, entry_by,entry_date,type_code) " +
                                     " VALUES(" +

                                     "@Voucher_no,@entry_no,@entry_type,@pay_type" +
                                     ", @acc_name, @amount, @deduction, @depreceation,@note, @entry_by,@entry_date,@typecode)";
                // entry_no is checked for null before the Trim below. amount, deduction and
                // depreceation have no null check, so a null in any of them throws and comes back
                // as error text.
                if (entry_no == null)
                {
                    entry_no = "0";
                }
                if (entry_no.Trim() == "")
                {
                    entry_no = "0";
                }
                // Blank numeric fields default to "0". For example, amount "1500", deduction " "
                // and depreceation "" are sent as "1500", "0" and "0".
                if (amount.Trim() == "")
                {
                    amount = "0";
                }
                if (deduction.Trim() == "")
                {
                    deduction = "0";
                }
                if (depreceation.Trim() == "")
                {
                    depreceation = "0";
                }

                // The update form leaves entry_by and entry_date as they were and sets update_by;
                // the insert form sets entry_by and entry_date but not update_by. All parameters
                // are still added below for either form.
                if (Trans_no != "")
                {
                    sql = "update trans set " +
                            " Voucher_no=@Voucher_no, entry_no=@entry_no,entry_type=@entry_type, pay_type=@pay_type, acc_name=@acc_name, amount=@amount, deduction=@deduction, depreceation=@depreceation, note=@note, update_by=@update_by,type_code=@typecode"
                            + " where Trans_no=@Trans_no";
                }



                using (SqlConnection cn = new SqlConnection(strConn))
                {

                    cn.Open();
                    using (SqlCommand cmd = new SqlCommand(sql, cn))
                    {
                        cmd.Parameters.AddWithValue("@Voucher_no", Voucher_no);
                        cmd.Parameters.AddWithValue("@entry_no", entry_no);
                        cmd.Parameters.AddWithValue("@entry_type", entry_type);
                        cmd.Parameters.AddWithValue("@pay_type", pay_type);
                        cmd.Parameters.AddWithValue("@acc_name", acc_name);
                        cmd.Parameters.AddWithValue("@amount", amount);
                        cmd.Parameters.AddWithValue("@deduction", deduction);
                        cmd.Parameters.AddWithValue("@depreceation", depreceation);
                        cmd.Parameters.AddWithValue("@note", note);
                        cmd.Parameters.AddWithValue("@entry_by", entry_by);
                        cmd.Parameters.AddWithValue("@entry_date", entry_date);
                        cmd.Parameters.AddWithValue("@update_by", update_by);
                        cmd.Parameters.AddWithValue("@Trans_no", Trans_no);
                        cmd.Parameters.AddWithValue("@typecode", typecode);
                        cmd.ExecuteNonQuery();
                    }
                    // The new row is read back on the same open connection because @@identity is
                    // scoped to the session that did the insert. The lookup matches rec_pay_no to
                    // that identity and type_code to typecode, so if either does not match, no row
                    // is found and an empty string is returned. typecode is an int, so the
                    // concatenation adds only its digits.
                    if (Trans_no == "")
                    {
                        sql = "select Trans_no,rec_pay_no from trans where type_code=" + typecode + " and  rec_pay_no = (select @@identity)";
                        using (SqlCommand cmd = new SqlCommand(sql, cn))
                        {
                            SqlDataReader sqlReader = cmd.ExecuteReader();

                            if (sqlReader.HasRows)
                            {
                                while (sqlReader.Read())
                                {

                                    // If several rows matched, the loop keeps the last one.
                                    // Trans_no and rec_pay_no are joined with "|" for the caller
                                    // to split.
                                    RecNumber = sqlReader[0].ToString() + "|"+sqlReader[1].ToString();
                                }
                            }
                        }
                    }
                    else
                    {
                        Convert.ToInt64(Trans_no);
                    }
                    myConnection.GetLMRClose();


                }
                return RecNumber;
            }
            catch (Exception es)
            {
                return es.Message + "," + es.ToString();
            }


        }

        /// <summary>
        /// Returns the newest TRANS rows ordered by Trans_no descending; the Trans_no argument is a
        /// row count, not a key. For example, Trans_no "50" with entry_type 1 gives at most 50 rows
        /// with type_code 1. Empty or non-numeric text parses to 0, and TOP (0) returns no rows.
        /// </summary>
        [WebMethod(Description = "GET_TRANSACTION")]
        public DataSet GET_TRANSACTION(string Trans_no, int entry_type)
        {
            DataSet ds = new DataSet();
            string wherestr = "";
            try
            {
                // entry_type 1 or 2 filters on that type_code. Any other value uses the
                // always-true "2 = 2", so rows of every type are returned.
                if (entry_type == 1)
                {
                    wherestr = " type_code = 1";
                }
                else if (entry_type == 2)
                {
                    wherestr = " type_code = 2";
                }
                else
                {
                    wherestr = " 2 = 2";
                }
                int topCount;
                int.TryParse(Trans_no, out topCount);
                // Net_amount is amount + deduction + depreceation; for example, 1000, 50 and 25
                // give 1100. Entry_date comes back as dd/mm/yyyy text. A negative count makes SQL
                // Server reject TOP, which leaves the DataSet empty.
                string sql = "SELECT  top (@top) m.rec_pay_no, M.Trans_no, M.Voucher_no, M.entry_no, M.entry_type, M.pay_type, M.acc_name, M.amount,deduction,depreceation,note ,entry_by,CONVERT (varchar(131), Entry_date, 103) Entry_date,update_by,M.amount+deduction+depreceation as Net_amount,type_code"
                           + "  FROM TRANS AS M " +
                            "  where " + wherestr +
                             "  ORDER BY Trans_no desc";

                    using (SqlCommand cmd = new SqlCommand(sql, myConnection.GetLMR()))
                        {
                            cmd.CommandType = CommandType.Text;
                            cmd.Parameters.AddWithValue("@top", topCount);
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

        #region "Invoice Manual"
        [WebMethod(Description = "INSERT_INVOICE_MANUAL")]
        public long INSERT_INVOICE_MANUAL(
            string CUSTOMER_NAME, string CUSTOMER_ADDRESS, string CUSTOMER_VATNO, string DESCRIPTION, string REMARK, string AMOUNT,
           string TOTAL, string PAYMENT_MODE, string QUANTITY, string CREATE_DATE, string CREATED_BY,
           string TRN_TYPE, string ENTRY_NO, string CUSTOMER_ID, string CONTACT_NO
           )
        {
            long Result = 0;
            string Quotation_No = GET_MAX_ID_COMPANY().ToString();
            // ENTRY_NO and CUSTOMER_ID are wrapped in ISNULL, so a SQL NULL arriving for either is
            // stored as '0'. CREATE_DATE is taken from the caller, not from the server clock.
            string sql = "INSERT INTO Invoice_Manual(" +

                                     " CUSTOMER_NAME, CUSTOMER_ADDRESS, CUSTOMER_VATNO,  DESCRIPTION, REMARK,AMOUNT, QUANTITY, TOTAL,PAYMENT_MODE,CREATE_DATE,CREATED_BY,TRN_TYPE,ENTRY_NO,CUSTOMER_ID,CONTACT_NO)" +
                                     "                        VALUES(" +

                                     " @CUSTOMER_NAME,@CUSTOMER_ADDRESS,@CUSTOMER_VATNO " +
                                     ", @DESCRIPTION, @REMARK,@AMOUNT, @QUANTITY,@TOTAL, @PAYMENT_MODE,@CREATE_DATE,@CREATED_BY,@TRN_TYPE,isnull(@ENTRY_NO,'0'),ISNULL(@CUSTOMER_ID,'0'),@CONTACT_NO)";

            using (SqlConnection cn = new SqlConnection(strConn))
            {

                cn.Open();
                using (SqlCommand cmd = new SqlCommand(sql, cn))
                {
                    cmd.Parameters.AddWithValue("@CUSTOMER_ID", CUSTOMER_ID);
                    cmd.Parameters.AddWithValue("@CUSTOMER_NAME", CUSTOMER_NAME);
                    cmd.Parameters.AddWithValue("@CUSTOMER_ADDRESS", CUSTOMER_ADDRESS);
                    cmd.Parameters.AddWithValue("@CUSTOMER_VATNO", CUSTOMER_VATNO);
                    cmd.Parameters.AddWithValue("@DESCRIPTION", DESCRIPTION);
                    cmd.Parameters.AddWithValue("@REMARK", REMARK);
                    cmd.Parameters.AddWithValue("@AMOUNT", AMOUNT);
                    cmd.Parameters.AddWithValue("@QUANTITY", QUANTITY);
                    cmd.Parameters.AddWithValue("@PAYMENT_MODE", PAYMENT_MODE);
                    cmd.Parameters.AddWithValue("@TOTAL", TOTAL);
                    cmd.Parameters.AddWithValue("@CREATE_DATE", CREATE_DATE);
                    cmd.Parameters.AddWithValue("@CREATED_BY", CREATED_BY);
                    cmd.Parameters.AddWithValue("@TRN_TYPE", TRN_TYPE);
                    cmd.Parameters.AddWithValue("@ENTRY_NO", ENTRY_NO);
                    cmd.Parameters.AddWithValue("@CONTACT_NO", CONTACT_NO);
                    Result = cmd.ExecuteNonQuery();
                }

                sql = "select quot_no from invoice_entry where invoice_no= (select @@identity)";
                if (TRN_TYPE == "3")
                {
                    sql = "select id from invoice_Manual where invoice_no= (select @@identity)";
                }
                using (SqlCommand cmd = new SqlCommand(sql, cn))
                {
                    SqlDataReader sqlReader = cmd.ExecuteReader();
                    if (sqlReader.HasRows)
                    {
                        while (sqlReader.Read())
                        {
                            // The first column is converted with Convert.ToInt64. A non-numeric
                            // key throws at this point, after the invoice row has already been
                            // inserted.
                            Result = Convert.ToInt64(sqlReader[0].ToString());
                        }
                    }
                }
                myConnection.GetLMRClose();
                return Result;

            }
        }
        /// <summary>
        /// Overwrites the editable fields of one Invoice_Manual row by ID and returns the rows
        /// affected; TRN_TYPE and CONTACT_NO are not touched by this statement. The QR code is
        /// regenerated for that ID only when exactly one row was updated, so an unknown ID returns
        /// 0 and triggers no QR work.
        /// </summary>
        [WebMethod(Description = "UPDATE_INVOICE_MANUAL")]
        public int UPDATE_INVOICE_MANUAL(
            string ID, string CUSTOMER_NAME, string CUSTOMER_ADDRESS, string CUSTOMER_VATNO, string DESCRIPTION, string REMARK, string AMOUNT,
            string TOTAL, string PAYMENT_MODE, string QUANTITY, string CREATE_DATE, string CREATED_BY, string ENTRY_NO, string CUSTOMER_ID
            )
        {
            int Result = 0;

            string sql = "UPDATE Invoice_Manual  " +

                              "set " +
                              "CUSTOMER_NAME=@CUSTOMER_NAME,CUSTOMER_ADDRESS=@CUSTOMER_ADDRESS,CUSTOMER_VATNO=@CUSTOMER_VATNO, AMOUNT=@AMOUNT,TOTAL=@TOTAL, DESCRIPTION=@DESCRIPTION, REMARK=@REMARK, QUANTITY=@QUANTITY, PAYMENT_MODE=@PAYMENT_MODE,CREATE_DATE=@CREATE_DATE,CREATED_BY=@CREATED_BY,ENTRY_NO=ISNULL(@ENTRY_NO,'0'),CUSTOMER_ID=ISNULL(@CUSTOMER_ID,'0')" +
                              " WHERE ID=@ID";


            using (SqlConnection cn = new SqlConnection(strConn))
            {

                cn.Open();
                using (SqlCommand cmd = new SqlCommand(sql, cn))
                {
                    cmd.Parameters.AddWithValue("@ID", ID);
                    cmd.Parameters.AddWithValue("@CUSTOMER_ID", CUSTOMER_ID);
                    cmd.Parameters.AddWithValue("@CUSTOMER_NAME", CUSTOMER_NAME);
                    cmd.Parameters.AddWithValue("@CUSTOMER_ADDRESS", CUSTOMER_ADDRESS);
                    cmd.Parameters.AddWithValue("@CUSTOMER_VATNO", CUSTOMER_VATNO);
                    cmd.Parameters.AddWithValue("@DESCRIPTION", DESCRIPTION);
                    cmd.Parameters.AddWithValue("@REMARK", REMARK);
                    cmd.Parameters.AddWithValue("@AMOUNT", AMOUNT);
                    cmd.Parameters.AddWithValue("@QUANTITY", QUANTITY);
                    cmd.Parameters.AddWithValue("@TOTAL", TOTAL);
                    cmd.Parameters.AddWithValue("@PAYMENT_MODE", PAYMENT_MODE);
                    cmd.Parameters.AddWithValue("@CREATE_DATE", CREATE_DATE);
                    cmd.Parameters.AddWithValue("@CREATED_BY", CREATED_BY);
                    cmd.Parameters.AddWithValue("@ENTRY_NO", ENTRY_NO);
                    Result = cmd.ExecuteNonQuery();
                }
                myConnection.GetLMRClose();
                if (Result == 1)
                {
                    (new WS_LMS.CommonClass.QRCode()).save_Manual_QrCode(ID);

                }
                return Result;

            }
        }
        /// <summary>
        /// Lists manual invoices, newest ID first. CUSTOMER_NAME here is the linked customer's
        /// customers.l1name, not the name stored on the invoice. The inner join drops any invoice
        /// whose CUSTOMER_ID has no customers row, including one saved with the ISNULL default '0'
        /// when no customer 0 exists.
        /// </summary>
        [WebMethod(Description = "GET_INVOICE_MANUAL")]
        public DataSet GET_INVOICE_MANUAL()
        {
            DataSet ds = new DataSet();
            try
            {
                string sql = "SELECT " +
                            " M.ID, M.CUSTOMER_ID, M.AMOUNT, M.DESCRIPTION, M.REMARK, M.QUANTITY, M.PAYMENT_MODE,C.l1name CUSTOMER_NAME,"+
                            "CONVERT (varchar(131), create_date, 103) CREATE_DATE,CREATED_BY,ENTRY_NO,TRN_TYPE,CUSTOMER_ADDRESS,CUSTOMER_VATNO,M.CONTACT_NO" +
                            " FROM Invoice_Manual M INNER JOIN customers C ON M.CUSTOMER_ID=C.id ORDER BY ID DESC";

                using (SqlCommand cmd = new SqlCommand(sql, myConnection.GetLMR()))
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
        /// Lists manual invoices of one transaction type, newest first, using the customer name,
        /// address and VAT number stored on each invoice row. A null trn_type is sent as an empty
        /// string, so it matches only rows whose trn_type equals that empty value.
        /// </summary>
        [WebMethod(Description = "GET_INVOICE_MANUAL_ENTRY")]
        public DataSet GET_INVOICE_MANUAL_ENTRY(string trn_type)
        {
            DataSet ds = new DataSet();
            try
            {
                string sql = "SELECT " +
                            " M.ID, M.CUSTOMER_ID, M.AMOUNT, M.DESCRIPTION, M.REMARK, M.QUANTITY, M.PAYMENT_MODE,M.CUSTOMER_NAME," +
                            " M.CUSTOMER_ADDRESS, M.CUSTOMER_VATNO,M.TOTAL,CONVERT (varchar(131), create_date, 103) CREATE_DATE,CREATED_BY,TRN_TYPE,ENTRY_NO ,M.CONTACT_NO" +
                            " FROM Invoice_Manual M " +
                            " where trn_type=@trn_type ORDER BY ID DESC";

                using (SqlCommand cmd = new SqlCommand(sql, myConnection.GetLMR()))
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.Parameters.AddWithValue("@trn_type", trn_type ?? "");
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

        #region "OBJECT TRACK"
        /// <summary>
        /// Writes one Object_Track row from the window, object name, focus and leave times, user,
        /// transaction number, type and entry number; the trn_date column is filled by GETDATE() on
        /// the server. Returns an empty string on success and the exception message on failure, so
        /// callers test the result against "".
        /// </summary>
        [WebMethod(Description = "INSERT_OBJECT_TRACK")]
        public string INSERT_OBJECT_TRACK(

    string Entry_Window, string Object_Name, string Focus_Time, string Leave_Time, string Username, string Trn_No, string trn_date, string trn_type, string Entry_No
    )
        {
            string Result = "";
            try
            {
                string sql = "INSERT INTO dbo.Object_Track("

                                     + " Entry_Window, Object_Name, Focus_Time, Leave_Time,  Username, Trn_No, trn_date, trn_type,Entry_No)"
                                     + "                        VALUES("
                                      + "  @Entry_Window, @Object_Name, @Focus_Time, @Leave_Time,  @Username, @Trn_No, GETDATE(), @trn_type,@Entry_No)";

                using (SqlConnection cn = new SqlConnection(strConn))
                {

                    cn.Open();
                    using (SqlCommand cmd = new SqlCommand(sql, cn))
                    {
                        cmd.Parameters.AddWithValue("@Entry_Window", Entry_Window);
                        cmd.Parameters.AddWithValue("@Object_Name", Object_Name);
                        cmd.Parameters.AddWithValue("@Focus_Time", Focus_Time);
                        cmd.Parameters.AddWithValue("@Leave_Time", Leave_Time);
                        cmd.Parameters.AddWithValue("@Username", Username);
                        cmd.Parameters.AddWithValue("@Trn_No", Trn_No);
                        cmd.Parameters.AddWithValue("@trn_type", trn_type);
                        cmd.Parameters.AddWithValue("@Entry_No", Entry_No);
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                Result = ex.Message;
                Console.WriteLine(Result);
            }
            return Result;
        }
        #endregion

        #region QR CODE
        /// <summary>
        /// Regenerates the QR code for the given manual invoice through the QRCode helper, the same
        /// call UPDATE_INVOICE_MANUAL makes after a one-row update. It returns 0 whether or not
        /// anything was saved, and any exception from the helper reaches the caller as a fault.
        /// </summary>
        [WebMethod(Description = "save_Manual_QrCode")]
        public int save_Manual_QrCode(string quot_no)
        {
            int Result = 0;
            (new WS_LMS.CommonClass.QRCode()).save_Manual_QrCode(quot_no);


            return Result;

        }
        #endregion

        #region "ENTRY DOCUMENTS"
        /// <summary>
        /// Adds one Entry_Documents row linking a file name and document type to an entry number,
        /// stamps Create_Date with the server clock, and returns the rows inserted. Only the name
        /// is written here, not file contents.
        /// </summary>
        [WebMethod(Description = "INSERT_ENTRY_DOCUMENTS")]
        public int INSERT_ENTRY_DOCUMENTS(

         string Type_Id, string File_name, string Description, string Status, string Entry_no, string Create_By
          )
        {
            int Result = 0;
            string sql = "INSERT INTO Entry_Documents(" +
                              
                 " Type_Id, File_name,Description, Status, Entry_no,Create_Date,Create_By)" +
                                     "                        VALUES(" +

                              "  @Type_Id, @File_name,@Description, @Status, @Entry_no,getdate(),@Create_By)";

            using (SqlConnection cn = new SqlConnection(strConn))
            {

                cn.Open();
                using (SqlCommand cmd = new SqlCommand(sql, cn))
                {
                    cmd.Parameters.AddWithValue("Type_Id", Type_Id);
                    cmd.Parameters.AddWithValue("File_name", File_name);
                    cmd.Parameters.AddWithValue("Description", Description);
                    cmd.Parameters.AddWithValue("Status", Status);
                    cmd.Parameters.AddWithValue("Entry_no", Entry_no);
                    cmd.Parameters.AddWithValue("Create_By", Create_By);
                    Result = cmd.ExecuteNonQuery();
                }






                myConnection.GetLMRClose();


                return Result;
            }
        }
        /// <summary>
        /// Deletes one Entry_Documents row by Id and returns the count removed, 0 for an unknown
        /// id. This statement removes only the database row.
        /// </summary>
        [WebMethod(Description = "DELETE_ENTRY_DOCUMENT")]
        public int DELETE_ENTRY_DOCUMENT(string id)
        {
            int Result = 0;
            string sql = "DELETE FROM " +
                 " Entry_Documents WHERE " +
                 " Id=@id";

            using (SqlConnection cn = new SqlConnection(strConn))
            {

                cn.Open();
                using (SqlCommand cmd = new SqlCommand(sql, cn))
                {
                    cmd.Parameters.AddWithValue("@id", id);

                    Result = cmd.ExecuteNonQuery();
                    myConnection.GetLMRClose();
                }
                return Result;
            }
        }
        /// <summary>
        /// Lists the documents attached to one entry together with their type NAME. The inner join
        /// to Document_Types omits any document whose Type_Id has no type row. The query uses its
        /// own strConn connection, which the using block closes; the GetLMRClose in finally acts on
        /// the other connection.
        /// </summary>
        [WebMethod(Description = "GET_VEHICLE_ENTRY_DOCUMENTS")]
        public DataSet GET_VEHICLE_ENTRY_DOCUMENTS(string entry_no)
        {
            DataSet ds = new DataSet();
            try
            {
                string sql = "SELECT "
                                + "  ED.Id, ED.Type_Id,  ED.File_name, ED.Description,  ED.Status,  ED.Entry_no, ED.Create_Date, ED.Create_By, " +
                                "DT.NAME  FROM Entry_Documents ED " +
                                "INNER JOIN Document_Types DT ON DT.ID=ED.Type_Id " +
                                " WHERE entry_no=@entry_no";
                using (SqlConnection cn = new SqlConnection(strConn))
                {
                    cn.Open();
                    using (SqlCommand cmd = new SqlCommand(sql, cn))
                    {
                        cmd.CommandType = CommandType.Text;
                        SqlDataAdapter da = new SqlDataAdapter(cmd);
                        cmd.Parameters.AddWithValue("@entry_no", entry_no);
                        ds = new DataSet();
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
                myConnection.GetLMRClose();
            }
            return ds;
        }
        /// <summary>
        /// Builds a per-entry checklist in which every Document_Types row appears at least once.
        /// The Entry_Documents columns are filled where the entry has a document of that type and
        /// are NULL where it has none. entry_no sits in the ON clause rather than a WHERE so that
        /// unmatched types are kept. For example, with 5 types and documents of 2 types for the
        /// entry, 5 rows come back, 3 of them with a NULL Id; a type holding two documents appears
        /// twice.
        /// </summary>
        [WebMethod(Description = "GET_VEHICLE_ENTRY_DOCUMENTS")]
        public DataSet GET_VEHICLE_ENTRY_DOCUMENTS_DETAILS(string entry_no)
        {
            DataSet ds = new DataSet();
            try
            {
                // The Description column here is the type's Name, not ED.Description. Create_Date
                // joins style 103 and style 8 into dd/mm/yyyy hh:mi:ss text, and it is NULL for
                // types without a document.
                string sql = "SELECT  DT.Id Type_Id,ED.Id,   ED.File_name, DT.Name Description ,  ED.Status,  ED.Entry_no,CONVERT (varchar(131), ED.create_date, 103) +' '+  CONVERT (varchar(131), ED.create_date, 8) AS Create_Date, ED.Create_By, " +
                                " DT.NAME,DT.Aname  FROM Document_Types DT " +
                                " LEFT OUTER JOIN Entry_Documents ED   ON DT.ID=ED.Type_Id AND  entry_no=@entry_no";
                using (SqlConnection cn = new SqlConnection(strConn))
                {
                    cn.Open();
                    using (SqlCommand cmd = new SqlCommand(sql, cn))
                    {
                        cmd.CommandType = CommandType.Text;
                        SqlDataAdapter da = new SqlDataAdapter(cmd);
                        cmd.Parameters.AddWithValue("@entry_no", entry_no);
                        ds = new DataSet();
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
                myConnection.GetLMRClose();
            }
            return ds;
        }
        #endregion
    }
}
