/*
 * Exposes SQL Server reads and writes over vehicle entries, follow-ups and notifications, a
 * multi-filter vehicle search, user accounts, per-user page privileges and dashboard counters as
 * ASMX web methods. Every method builds one command, runs it, and returns a DataSet, a count, or
 * ExecuteNonQuery's affected-row count. Reads catch any exception, print its message to the
 * console and return an empty DataSet or 0; the user and privilege writes have no catch, so their
 * errors reach the caller. Some reads open their own SqlConnection from strConn, while the rest
 * run on the connection from the shared myConnection member's GetLMR() and call GetLMRClose in
 * finally; the privilege writes also use GetLMR(). The privilege methods work as one set keyed by
 * username and APP_TREE id: the not-assigned and assigned page lists supply the ids passed to the
 * insert, delete and limit-update calls.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;

using System.Linq;
using System.Web;
using System.Web.Services;
using System.Data.SqlClient;
using System.Data;
using iTextSharp.text.pdf;
using System.Windows.Forms;
using System.Data.OleDb;

namespace WS_LMS
{
    public partial class LMS : System.Web.Services.WebService
    {
        /// <summary>
        /// Returns every row of the view v_get_notification, highest Id first, as a one-table
        /// DataSet. On any failure the caller gets an empty DataSet with no tables instead of an
        /// error.
        /// </summary>
        [WebMethod(Description = "GET_VEHICLE_REMINDER_NOTIFICATION")]
        public DataSet GET_VEHICLE_REMINDER_NOTIFICATION()
        {
            // Starting from an empty DataSet means the method never returns null, even when the
            // query throws before DS is replaced.
            DataSet DS = new DataSet();
            try
            {
                string sSQLCmd = @"select * from v_get_notification ORDER BY Id DESC";

                // This method opens its own connection from the strConn connection string. The
                // using blocks close it and dispose the command even when Fill throws.
                using (SqlConnection myConnection = new SqlConnection(strConn))
                {
                    myConnection.Open();
                    using (SqlCommand cmd = new SqlCommand(sSQLCmd, myConnection))
                    {
                        cmd.CommandType = CommandType.Text;
                        SqlDataAdapter DA = new SqlDataAdapter(cmd);
                        DataSet dss = new DataSet();
                        // Fill leaves an already open connection open and puts the rows, in ORDER
                        // BY order, into one table named "Table".
                        DA.Fill(dss);
                        DA.Dispose();
                        DS = dss;
                    }
                }
            }
            catch (Exception e)
            {
                // Only the message is printed; execution then falls through to return DS, which is
                // still empty.
                Console.WriteLine(e.Message);
            }
            finally
            {
                // The shared myConnection member is closed here as well, even though this query
                // ran on its own connection.
                myConnection.GetLMRClose();
            }

            return DS;
        }


        
        /// <summary>
        /// Counts notifications created in the last 48 hours of the server clock that are still
        /// unread and whose vehicle has no exit date. For example, at noon a notification created
        /// 47 hours earlier counts and one created 49 hours earlier does not. The inner join drops
        /// notifications with no matching vehicle_entry row, while the left joins keep vehicles
        /// that lack a status or customer.
        /// </summary>
        [WebMethod(Description = "GET_VEHICLE_REMINDER_NOTIFICATION_COUNT")]
        public int GET_VEHICLE_REMINDER_NOTIFICATION_COUNT()
        {
            // 0 is also what a failed query returns, because the catch leaves this value
            // untouched.
            int _count = 0;
            try
            {
                string sSQLCmd = @"SELECT COUNT(*) FROM dbo.veh_Notification f 
                            
                                
                                    INNER JOIN vehicle_entry  As V on V.entry_no=f.entry_no
                                    left join vehicle_status s on V.STATUS=s.id 
                                    left join customers as c on v.cus_code=c.id
                                    WHERE f.create_date >DATEADD(HOUR, -48, GETDATE())  AND Read_Msg is null and exit_date is null
                                     ";

                using (SqlConnection myConnection = new SqlConnection(strConn))
                {
                    myConnection.Open();
                    using (SqlCommand cmd = new SqlCommand(sSQLCmd, myConnection))
                    {
                        cmd.CommandType = CommandType.Text;
                        object return_value = cmd.ExecuteScalar();
                        // COUNT(*) without GROUP BY yields exactly one row, so the null test only
                        // guards the call. The boxed int is parsed back through its string form.
                        if (return_value != null)
                        {
                            _count = int.Parse(return_value.ToString());
                        }

                    }
                }
                myConnection.GetLMRClose();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            finally
            {
                myConnection.GetLMRClose();
            }

            return _count;
        }

        /// <summary>
        /// Counts follow-up rows for one entry whose User_List points at an APP_TREE node that the
        /// given user holds a USER_PRIVILEGE row on. A result above 0 means the user is linked to
        /// at least one follow-up of that entry.
        /// </summary>
        [WebMethod(Description = "GET_VEHICLE_FOLLOWUP_BY_USER_COUNT")]
        public int GET_VEHICLE_FOLLOWUP_BY_USER_COUNT(string entry_no, string username)
        {
            int _count=0;
            try
            {
                string sSQLCmd = @"SELECT COUNT(*) FROM veh_followup f 
                            INNER JOIN dbo.APP_TREE APP ON APP.ID=F.User_List  INNER JOIN dbo.USER_PRIVILEGE U on U.VALUE_ID=APP.ID
                            WHERE      entry_no=@entry_no and U.Username=@username ";
                
                using (SqlConnection myConnection = new SqlConnection(strConn))
                {
                    myConnection.Open();
                    using (SqlCommand cmd = new SqlCommand(sSQLCmd, myConnection))
                    {
                        cmd.CommandType = CommandType.Text;
                        // Both values travel as parameters, typed as nvarchar from the strings,
                        // rather than as SQL text.
                        cmd.Parameters.AddWithValue("@entry_no", entry_no);
                        cmd.Parameters.AddWithValue("@username", username);
                        object return_value = cmd.ExecuteScalar();
                        if (return_value != null)
                        {
                            _count = int.Parse(return_value.ToString());
                        }

                    }
                }
                myConnection.GetLMRClose();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            finally
            {
                myConnection.GetLMRClose();
            }

            return _count;
        }


        /// <summary>
        /// Lists follow-ups of one entry_type across all vehicles, adding each vehicle's entry date
        /// and plate. The "no" column numbers rows from 1 in descending f.id order, so ids 5, 9 and
        /// 12 get 3, 2 and 1. Dates come back as dd/mm/yyyy text (style 103).
        /// </summary>
        [WebMethod(Description = "GET_VEHICLE_FOLLOWUP_BY_TYPE")]
        public DataSet GET_VEHICLE_FOLLOWUP_BY_TYPE(string entry_type)
        {
            DataSet DS = new DataSet();
            try
            {
                string sSQLCmd = @"SELECT row_number() over (order by f.id DESC) as no,f.entry_no, f.description, f.entry_type, f.status,f.created_by,CONVERT (varchar(131), f.create_date, 103)  AS create_date 
                   ,CONVERT (varchar(10), V.entry_date, 103)  AS entry_date,V.plate_no FROM veh_followup f INNER JOIN vehicle_entry AS V ON V.entry_no=f.entry_no WHERE entry_type=@entry_type";


                // The command runs on the connection returned by myConnection.GetLMR(), not on one
                // created here. GetLMRClose is called in finally whether the fill succeeded or
                // failed.
                using (SqlCommand cmd = new SqlCommand(sSQLCmd, myConnection.GetLMR()))
                {
                    cmd.CommandType = CommandType.Text;
                    SqlDataAdapter DA = new SqlDataAdapter(cmd);
                    // The adapter holds a reference to cmd, so this parameter, added after the
                    // adapter was built, is still sent when Fill runs.
                    cmd.Parameters.AddWithValue("@entry_type", entry_type);
                    DataSet ds = new DataSet();
                    DA.Fill(ds);
                    DA.Dispose();
                    DS = ds;
                }
                myConnection.GetLMRClose();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            finally
            {
                myConnection.GetLMRClose();
            }

            return DS;
        }


        /// <summary>
        /// Gives the same follow-up listing narrowed to one entry_no and type, without the vehicle
        /// columns. create_date joins a style 103 date to a style 8 time, giving "dd/mm/yyyy
        /// hh:mi:ss". Numbering restarts on each call, so row 1 is always the highest id for that
        /// entry and type.
        /// </summary>
        [WebMethod(Description = "GET_VEHICLE_FOLLOWUP_BY_ENTRY_NO_TYPE")]
        public DataSet GET_VEHICLE_FOLLOWUP_BY_ENTRY_NO_TYPE(string entry_no,string entry_type)
        {
            DataSet DS = new DataSet();
            try
            {
                string sSQLCmd = @"SELECT row_number() over (order by id DESC) as no,entry_no, description, entry_type, status,created_by,CONVERT (varchar(131), create_date, 103) +' '+  CONVERT (varchar(131), create_date, 8) AS create_date FROM veh_followup WHERE entry_no=@entry_no AND entry_type=@entry_type";


                using (SqlCommand cmd = new SqlCommand(sSQLCmd, myConnection.GetLMR()))
                {
                    cmd.CommandType = CommandType.Text;
                    SqlDataAdapter DA = new SqlDataAdapter(cmd);
                    cmd.Parameters.AddWithValue("@entry_no", entry_no);
                    cmd.Parameters.AddWithValue("@entry_type", entry_type);
                    DataSet ds = new DataSet();
                    DA.Fill(ds);
                    DA.Dispose();
                    DS = ds;
                }
                myConnection.GetLMRClose();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            finally
            {
                myConnection.GetLMRClose();
            }

            return DS;
        }


        /// <summary>
        /// Returns the Dictionary keys with a single language column. The column name follows the
        /// choice, l1 or l2, so a caller reading it by position works for both languages, but a
        /// caller reading it by name must know which column was picked.
        /// </summary>
        [WebMethod(Description = "GET_VEHICLE_FOLLOWUP_BY_TYPE")]
        public DataSet GET_LANGUGE_DETAILS(string type)
        {
            DataSet DS = new DataSet();
            string sSQLCmd = "";
            try
            {
                // String == is ordinal and case sensitive. Only exactly "AR" picks l1; "ar", null
                // or any other value falls to l2.
                if(type== "AR")
                {
                    sSQLCmd = "SELECT sKey,l1 FROM Dictionary";
                }else{
                    sSQLCmd = "SELECT sKey,l2 FROM Dictionary";
                }
                        

                using (SqlCommand cmd = new SqlCommand(sSQLCmd, myConnection.GetLMR()))
                {

                    cmd.CommandType = CommandType.Text;
                    SqlDataAdapter DA = new SqlDataAdapter(cmd);
                    DataSet ds = new DataSet();
                    DA.Fill(ds);
                    DA.Dispose();
                    DS = ds;
                }
                myConnection.GetLMRClose();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            finally
            {
                myConnection.GetLMRClose();
            }

            return DS;
        }


        /// <summary>
        /// Runs the stored procedure Get_vehdet1 with all 29 arguments as parameters and returns
        /// every result set it produces. Dates and ids travel as text, so the procedure is
        /// responsible for converting and comparing them.
        /// </summary>
        [WebMethod(Description = "GET_VEHICLE_ENTRY_DETAILS_ENTRY_NO")]
        public DataSet GET_VEHICLE_SEARCH(string Entry_no, string invoice_no, string Qout_no, string Plate_no, string Chassis_no, string Entry_date1,string Entry_date2, string Loc_id, string Ins_id, string Cuscode, string stat_code, string complete_date1,string complete_date2, string arrival_date1,string arrival_date2, string exit_date1, string exit_date2, string contact_no, string invoiced, string total_loss, string car_exit, string vehbrand, string vehmodel, string followup_status, string delayed,  string claim_no, string date_type, int lang, int power_user )
        {
            DataSet DS = new DataSet();
            try
            {
                using (SqlCommand cmd = new SqlCommand("Get_vehdet1", myConnection.GetLMR()))
                {
                    cmd.CommandType = CommandType.StoredProcedure;

                    SqlDataAdapter DA = new SqlDataAdapter(cmd);
                    // An empty string becomes DBNull, so a blank filter reaches the procedure as
                    // NULL. For example, Plate_no "" sends NULL and "A123" sends "A123". A null
                    // argument throws at .Length, and the catch turns that into an empty DataSet.
                    cmd.Parameters.AddWithValue("@Entry_no", Entry_no.Length > 0 ? (object)Entry_no : DBNull.Value);
                    cmd.Parameters.AddWithValue("@invoice_no", invoice_no.Length > 0 ? (object)invoice_no : DBNull.Value);
                    cmd.Parameters.AddWithValue("@Qout_no", Qout_no.Length > 0 ? (object)Qout_no : DBNull.Value);
                    cmd.Parameters.AddWithValue("@Plate_no", Plate_no.Length > 0 ? (object)Plate_no : DBNull.Value);
                    cmd.Parameters.AddWithValue("@Chassis_no", Chassis_no.Length > 0 ? (object)Chassis_no : DBNull.Value);
                    cmd.Parameters.AddWithValue("@Entry_date1", Entry_date1.Length > 0 ? (object)Entry_date1 : DBNull.Value);
                    cmd.Parameters.AddWithValue("@Entry_date2", Entry_date2.Length > 0 ? (object)Entry_date2 : DBNull.Value);
                    cmd.Parameters.AddWithValue("@Loc_id", Loc_id.Length > 0 ? (object)Loc_id : DBNull.Value);
                    cmd.Parameters.AddWithValue("@Ins_id", Ins_id.Length > 0 ? (object)Ins_id : DBNull.Value);
                    cmd.Parameters.AddWithValue("@Cuscode", Cuscode.Length > 0 ? (object)Cuscode : DBNull.Value);
                    cmd.Parameters.AddWithValue("@stat_code", stat_code.Length > 0 ? (object)stat_code : DBNull.Value);
                    cmd.Parameters.AddWithValue("@complete_date1", complete_date1.Length > 0 ? (object)complete_date1 : DBNull.Value);
                    // date_type is the exception to the blank rule: when empty it falls back to
                    // the string "0", never NULL.
                    cmd.Parameters.AddWithValue("@date_type", date_type.Length > 0 ? (object)date_type : "0");
                    cmd.Parameters.AddWithValue("@complete_date2", complete_date2.Length > 0 ? (object)complete_date2 : DBNull.Value);
                    cmd.Parameters.AddWithValue("@arrival_date1", arrival_date1.Length > 0 ? (object)arrival_date1 : DBNull.Value);
                    cmd.Parameters.AddWithValue("@arrival_date2", arrival_date2.Length > 0 ? (object)arrival_date2 : DBNull.Value);
                    cmd.Parameters.AddWithValue("@exit_date1", exit_date1.Length > 0 ? (object)exit_date1 : DBNull.Value);
                    cmd.Parameters.AddWithValue("@exit_date2", exit_date2.Length > 0 ? (object)exit_date2 : DBNull.Value);
                    cmd.Parameters.AddWithValue("@contact_no", contact_no.Length > 0 ? (object)contact_no : DBNull.Value);
                    // invoiced, total_loss, car_exit and delayed are sent exactly as given, so an
                    // empty string arrives as an empty string rather than NULL.
                    cmd.Parameters.AddWithValue("@invoiced",  invoiced);
                    cmd.Parameters.AddWithValue("@total_loss", total_loss);
                    cmd.Parameters.AddWithValue("@car_exit", car_exit);                    
                    cmd.Parameters.AddWithValue("@vehbrand", vehbrand.Length > 0 ? (object)vehbrand : DBNull.Value); 
                    cmd.Parameters.AddWithValue("@vehmodel", vehmodel.Length > 0 ? (object)vehmodel : DBNull.Value);
                    cmd.Parameters.AddWithValue("@followup_status", followup_status.Length > 0 ? (object)followup_status : DBNull.Value);
                    cmd.Parameters.AddWithValue("@delayed", delayed);                    
                    cmd.Parameters.AddWithValue("@claim_no", claim_no.Length > 0 ? (object)claim_no : DBNull.Value);
                    // lang and power_user are ints and always carry a value.
                    cmd.Parameters.AddWithValue("@lang", lang);
                    cmd.Parameters.AddWithValue("@power_user", power_user);
                    DataSet ds = new DataSet();
                    // A procedure that returns several SELECTs yields one table per result set,
                    // named Table, Table1 and so on.
                    DA.Fill(ds);
                    DA.Dispose();
                    DS = ds;
                }
                myConnection.GetLMRClose();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            finally
            {
                myConnection.GetLMRClose();
            }

            return DS;
        }


        /// <summary>
        /// Inserts one UserTable row and returns the affected-row count, 1 on success. Create_date
        /// comes from the server's GETDATE(), not from the caller. Without a try/catch, a failed
        /// insert reaches the web-service caller as a SOAP fault.
        /// </summary>
        [WebMethod(Description = "INSERT_USER")]
        public int INSERT_USER(string username
, string password

, string perm_group
, string Name
, string Mobile_no
, string Email_address
, string Created_by
, string Approval_limit
, int Status
            )
        {

            // Holds ExecuteNonQuery's result, so it stays 0 only if the statement runs but inserts
            // nothing.
            int return_value = 0;
            string sSQLCmd = @"INSERT INTO UserTable(   password, username, perm_group,  Name, Mobile_no, Email_address, Create_date, Created_by,Approval_limit,Status)
                        VALUES(   @password, @username, @perm_group,  @Name, @Mobile_no, @Email_address, GETDATE(), @Created_by,@Approval_limit,@Status)";

            using (SqlConnection con = new SqlConnection(strConn))
            {
                con.Open();

                using (SqlCommand myCommand = new SqlCommand(sSQLCmd, con))
                {
                    // Names without "@" still bind, because SqlClient matches "password" to
                    // @password and likewise for the other names.
                    myCommand.Parameters.AddWithValue("password", password);
                    myCommand.Parameters.AddWithValue("username", username);
                    myCommand.Parameters.AddWithValue("perm_group", perm_group);
                    myCommand.Parameters.AddWithValue("Name", Name);
                    myCommand.Parameters.AddWithValue("Mobile_no", Mobile_no);
                    myCommand.Parameters.AddWithValue("Email_address", Email_address);
                    myCommand.Parameters.AddWithValue("Created_by", Created_by);
                    myCommand.Parameters.AddWithValue("Approval_limit", Approval_limit);
                    // Status is sent as an int. The user read methods display 1 as 'Active' and
                    // any other value as 'InActive'.
                    myCommand.Parameters.AddWithValue("Status", Status);

                    return_value = myCommand.ExecuteNonQuery();
                }

                return return_value;
            }
        }


        /// <summary>
        /// Updates the rows matching username and returns how many changed: 0 for an unknown user.
        /// username is set to the very value it is matched on, so this method cannot rename a user.
        /// Create_date and Created_by keep their stored values.
        /// </summary>
        [WebMethod(Description = "UPDATE_USER")]
        public int UPDATE_USER(string username
,string password

, string perm_group
, string Name
, string Mobile_no
, string Email_address
, string Created_by
, string Approval_limit
, int Status
            )
        {

            int return_value = 0;
            string sSQLCmd = @"UPDATE UserTable set  password=@password, username=@username, perm_group=@perm_group,  Name=@Name, Mobile_no=@Mobile_no, Email_address=@Email_address,Approval_limit=@Approval_limit,Status=@Status WHERE username=@username";

            using (SqlConnection con = new SqlConnection(strConn))
            {
                con.Open();

                using (SqlCommand myCommand = new SqlCommand(sSQLCmd, con))
                {
                    myCommand.Parameters.AddWithValue("password", password);
                    myCommand.Parameters.AddWithValue("username", username);
                    myCommand.Parameters.AddWithValue("perm_group", perm_group);
                    myCommand.Parameters.AddWithValue("Name", Name);
                    myCommand.Parameters.AddWithValue("Mobile_no", Mobile_no);
                    myCommand.Parameters.AddWithValue("Email_address", Email_address);
                    myCommand.Parameters.AddWithValue("Approval_limit", Approval_limit);
                    myCommand.Parameters.AddWithValue("Status", Status);

                    // Approval_limit is sent as text; SQL Server converts it to the column's type
                    // and raises an error, passed on as an exception, if it can't.
                    return_value = myCommand.ExecuteNonQuery();
                }

                return return_value;
            }
        }



        /// <summary>
        /// Returns one user's row, including the password column, with status shown as 'Active' for
        /// 1 and 'InActive' otherwise. An unknown username gives a table with zero rows rather than
        /// a DataSet with no tables.
        /// </summary>
        [WebMethod(Description = "GET_CUSTOMER_BY_ID")]
        public DataSet GET_USER_BY_USERNAME(string username)
        {
            DataSet DS = new DataSet();
            try
            {
                using (SqlCommand cmd = new SqlCommand(@"SELECT  password, username, perm_group,  Name, Mobile_no, Email_address, Create_date, Created_by,Approval_limit,Case when status=1 Then 'Active' else 'InActive' end as Status FROM UserTable WHERE username=@username", myConnection.GetLMR()))
                {

                    cmd.CommandType = CommandType.Text;
                    SqlDataAdapter DA = new SqlDataAdapter(cmd);
                    cmd.Parameters.AddWithValue("username", username);
                    DataSet ds = new DataSet();
                    DA.Fill(ds);
                    cmd.Dispose();
                    DA.Dispose();                   
                    DS = ds;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            finally
            {
                myConnection.GetLMRClose();
            }

            return DS;
        }

        /// <summary>
        /// Lists every user without the password column, with Create_date as dd/mm/yyyy text (style
        /// 103) and the same status mapping.
        /// </summary>
        [WebMethod(Description = "GET_USER")]
        public DataSet GET_USER()
        {
            DataSet DS = new DataSet();
            try
            {
                using (SqlCommand cmd = new SqlCommand(@"SELECT id, username, perm_group,  Name, Mobile_no, Email_address,CONVERT (varchar(20), Create_date, 103)  Create_date, Created_by,Case when status=1 Then 'Active' else 'InActive' end as Status FROM UserTable", myConnection.GetLMR()))
                {

                    cmd.CommandType = CommandType.Text;
                    SqlDataAdapter DA = new SqlDataAdapter(cmd);
                    DataSet ds = new DataSet();
                    DA.Fill(ds);
                    cmd.Dispose();
                    DA.Dispose();
                    DS = ds;
                }
                myConnection.GetLMRClose();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            finally
            {
                myConnection.GetLMRClose();
            }

            return DS;
        }

        /// <summary>
        /// Returns APP_TREE pages the user has no TYPE_ID 1 privilege on, by left-joining
        /// privileges and keeping unmatched pages. The username and TYPE_ID tests must sit in the
        /// ON clause: in WHERE they would discard the unmatched rows, and the IS NULL filter would
        /// then return nothing.
        /// </summary>
        [WebMethod(Description = "GET_NOT_ASSIGNED_PAGE_BY_USER_ID")]
        public DataSet GET_NOT_ASSIGNED_PAGE_BY_USER_ID(string username)
        {
            DataSet DS = new DataSet();
            try
            {
                using (SqlCommand cmd = new SqlCommand(@" SELECT T.ID,  T.PAGE_AR,  T.PAGE_EN
                FROM APP_TREE T LEFT OUTER JOIN USER_PRIVILEGE P ON P.VALUE_ID=T.ID AND P.TYPE_ID=1 AND P.USERNAME=@username
                WHERE  P.VALUE_ID IS NULL", myConnection.GetLMR()))
                {

                    cmd.CommandType = CommandType.Text;
                    SqlDataAdapter DA = new SqlDataAdapter(cmd);
                    cmd.Parameters.AddWithValue("username", username);
                    DataSet ds = new DataSet();
                    DA.Fill(ds);
                    cmd.Dispose();
                    DA.Dispose();
                    DS = ds;
                }
                myConnection.GetLMRClose();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            finally
            {
                myConnection.GetLMRClose();
            }

            return DS;
        }


        /// <summary>
        /// Returns only pages the user holds a TYPE_ID 1 privilege on. Because of the inner join
        /// VALUE_ID is never null there, so state is always 'checked'. Together with the
        /// not-assigned list, every APP_TREE page appears for the user in one list or the other.
        /// </summary>
        [WebMethod(Description = "GET_ASSIGNED_PAGE_BY_USER_ID")]
        public DataSet GET_ASSIGNED_PAGE_BY_USER_ID(string username)
        {
            DataSet DS = new DataSet();
            try
            {
                // T.ID equals P.VALUE_ID through the join, so this ID is the value that
                // DELETE_PRIVIELGE and UPDATE_USER_LIMIT_PRIVIELGE take as VALUE_ID or ID.
                // USER_LIMIT is the value the limit update writes.
                using (SqlCommand cmd = new SqlCommand(@" SELECT T.ID,  T.PAGE_AR,  T.PAGE_EN , CASE WHEN P.VALUE_ID IS NOT NULL THEN 'checked' ELSE 'unchecked' END state,P.USER_LIMIT
                FROM APP_TREE T INNER JOIN USER_PRIVILEGE P ON P.VALUE_ID=T.ID AND P.TYPE_ID=1
                WHERE   P.USERNAME=@username"
, myConnection.GetLMR()))
                {

                    cmd.CommandType = CommandType.Text;
                    SqlDataAdapter DA = new SqlDataAdapter(cmd);
                    cmd.Parameters.AddWithValue("username", username);
                    DataSet ds = new DataSet();
                    DA.Fill(ds);
                    cmd.Dispose();
                    DA.Dispose();
                    DS = ds;
                }
                myConnection.GetLMRClose();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            finally
            {
                myConnection.GetLMRClose();
            }

            return DS;
        }


        /// <summary>
        /// Adds one privilege row and returns 1 on success. No existence check is made here, so
        /// unless the table forbids it, a second call for the same user and page adds a second row
        /// and the assigned list shows that page twice.
        /// </summary>
        [WebMethod(Description = "INSERT_USER_PRIVILEGE")]
        public int INSERT_USER_PRIVILEGE(string USERNAME
, string TYPE_ID
, string VALUE_ID)
        {

            int return_value = 0;
            using (SqlCommand myCommand = new SqlCommand(@"INSERT INTO USER_PRIVILEGE( USERNAME, TYPE_ID, VALUE_ID)
                        VALUES( @USERNAME, @TYPE_ID,@VALUE_ID)", myConnection.GetLMR()))
            {
                SqlParameter[] parameters = {
                    new SqlParameter("USERNAME",USERNAME),
                    new SqlParameter("TYPE_ID",TYPE_ID),
                    new SqlParameter("VALUE_ID",VALUE_ID)
                };

                myCommand.Parameters.AddRange(parameters);
                // No catch here, so a failed insert surfaces to the caller as an exception.
                return_value = myCommand.ExecuteNonQuery();

            }
            return return_value;
        }


        /// <summary>
        /// Removes the user's privilege rows with that VALUE_ID whatever their TYPE_ID, and returns
        /// how many were deleted, 0 when none matched.
        /// </summary>
        [WebMethod(Description = "DELETE_PRIVIELGE")]
        public int DELETE_PRIVIELGE(decimal VALUE_ID,string  USERNAME)
        {

            int return_value = 0;
            using (SqlCommand myCommand = new SqlCommand(@"DELETE FROM  USER_PRIVILEGE WHERE VALUE_ID=@VALUE_ID AND USERNAME=@USERNAME", myConnection.GetLMR()))
            {               

                // VALUE_ID is sent as a decimal parameter here, while INSERT_USER_PRIVILEGE sends
                // it as text.
                myCommand.Parameters.AddWithValue("VALUE_ID", VALUE_ID);
                myCommand.Parameters.AddWithValue("USERNAME", USERNAME);
                return_value = myCommand.ExecuteNonQuery();

            }
            return return_value;
        }


        /// <summary>
        /// Sets USER_LIMIT on the user's rows whose VALUE_ID equals ID. ID is the page id returned
        /// by GET_ASSIGNED_PAGE_BY_USER_ID, not a privilege row id. TYPE_ID is not tested, and the
        /// result is 0 when the user holds no row for that page.
        /// </summary>
        [WebMethod(Description = "UPDATE_USER_LIMIT_PRIVIELGE")]
        public int UPDATE_USER_LIMIT_PRIVIELGE(string ID, string USER_LIMIT, string USERNAME)
        {

            int return_value = 0;
            using (SqlCommand myCommand = new SqlCommand(@"UPDATE USER_PRIVILEGE SET USER_LIMIT=@USER_LIMIT WHERE VALUE_ID=@ID AND USERNAME=@USERNAME", myConnection.GetLMR()))
            {                
                myCommand.Parameters.AddWithValue("ID", ID);
                myCommand.Parameters.AddWithValue("USER_LIMIT", USER_LIMIT);
                myCommand.Parameters.AddWithValue("USERNAME", USERNAME);
                return_value = myCommand.ExecuteNonQuery();
            }
            return return_value;
        }


        /// <summary>
        /// Returns APP_TREE pages with their parent id and IS_ACTIVE flag, minus a fixed list of
        /// seven ids. IS_ACTIVE is returned, not filtered on, so inactive pages are included.
        /// </summary>
        [WebMethod(Description = "GET_PAGE_BY_USER_PRIVILEGE_GROUP")]
        public DataSet GET_PAGE_BY_USER_PRIVILEGE_GROUP()
        {
            DataSet DS = new DataSet();
            try
            {
                using (SqlCommand cmd = new SqlCommand(@"SELECT     ID, PAGE_AR, PAGE_EN, PARENT_PAGE_ID, IS_ACTIVE FROM  APP_TREE WHERE     (ID NOT IN (1, 2, 6, 7, 15, 8, 10))", myConnection.GetLMR()))
                {

                    cmd.CommandType = CommandType.Text;
                    SqlDataAdapter DA = new SqlDataAdapter(cmd);
                    DataSet ds = new DataSet();
                    DA.Fill(ds);
                    cmd.Dispose();
                    DA.Dispose();
                    DS = ds;
                }
                myConnection.GetLMRClose();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            finally
            {
                myConnection.GetLMRClose();
            }

            return DS;
        }


        /// <summary>
        /// Reads veh_stat's five columns as stored; any totals come from veh_stat itself, since
        /// nothing is aggregated here.
        /// </summary>
        [WebMethod(Description = "GET_VEHICLE_STATUS")]
        public DataSet GET_VEHICLE_STATUS()
        {
            DataSet DS = new DataSet();
            try
            {
                using (SqlCommand cmd = new SqlCommand(@"  SELECT        Vehicl_In, Pending_qout, Pending_Approve, Under_Repair, Invoiced FROM  veh_stat", myConnection.GetLMR()))
                {

                    cmd.CommandType = CommandType.Text;
                    SqlDataAdapter DA = new SqlDataAdapter(cmd);
                    DataSet ds = new DataSet();
                    DA.Fill(ds);
                    cmd.Dispose();
                    DA.Dispose();
                    DS = ds;
                }
                myConnection.GetLMRClose();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            finally
            {
                myConnection.GetLMRClose();
            }

            return DS;
        }


        /// <summary>
        /// Has the same shape as GET_VEHICLE_STATUS, reading veh_pay_stat's three invoice columns
        /// unchanged.
        /// </summary>
        [WebMethod(Description = "GET_PIAD_STATUS")]
        public DataSet GET_PIAD_STATUS()
        {
            DataSet DS = new DataSet();
            try
            {
                using (SqlCommand cmd = new SqlCommand(@"SELECT   Total_Invoice, Unpaid_Invoice, Paid_Invoice FROM  veh_pay_stat", myConnection.GetLMR()))
                {

                    cmd.CommandType = CommandType.Text;
                    SqlDataAdapter DA = new SqlDataAdapter(cmd);
                    DataSet ds = new DataSet();
                    DA.Fill(ds);
                    cmd.Dispose();
                    DA.Dispose();
                    DS = ds;
                }
                myConnection.GetLMRClose();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            finally
            {
                myConnection.GetLMRClose();
            }

            return DS;
        }



    }
}
