using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Runtime.CompilerServices;
using System.Web;
using System.Web.Services;
using System.Web.Services.Description;
using System.Xml.Serialization;
using System.Xml.XPath;

namespace WS_LMS
{
    public partial class LMS : System.Web.Services.WebService
    {
        #region "INSERT_INSURANCE"
        [WebMethod(Description = "INSERT_INSURANCE")]
        public int INSERT_INSURANCE(string l1name, string l2name, string VAT_NO, string Eaddress, string Aaddress, string Mobile, string Email,
                                                 string Username, string Password, string Building_No, string Street_Name, string District, string City, string Country, string Postal_Code,
                                                  string Additional_No, string Other_Buyer_Id)
        {
            int result = 0;
            GET_MAX_ID_INSURANCE();
            string strQuery = @"INSERT INTO insurance_company(  l1name, l2name,VAT_NO,Eaddress,Aaddress,Mobile,Email,Username,Password,Building_No,Street_Name,District,City,Country,Postal_Code,Additional_No,Other_Buyer_Id)
                        VALUES( @l1name, @l2name,@VAT_NO,@Eaddress,@Aaddress,@Mobile,@Email,@Username,@Password,@Building_No,@Street_Name,@District,@City,@Country,@Postal_Code,@Additional_No,@Other_Buyer_Id)";

            using (SqlConnection objCon = new SqlConnection(strConn))
            {
                objCon.Open();
                using (SqlCommand objCmd = new SqlCommand(strQuery, objCon))
                {
                    // Parameter names are given without the @ prefix; SqlClient matches them to
                    // the @ placeholders in the query. All values are sent as strings, and SQL
                    // Server converts them to the column types.
                    objCmd.Parameters.AddWithValue("l1name", l1name);
                    objCmd.Parameters.AddWithValue("l2name", l2name);
                    objCmd.Parameters.AddWithValue("VAT_NO", VAT_NO);
                    objCmd.Parameters.AddWithValue("Eaddress", Eaddress);
                    objCmd.Parameters.AddWithValue("Aaddress", Aaddress);
                    objCmd.Parameters.AddWithValue("Mobile", Mobile);
                    objCmd.Parameters.AddWithValue("Email", Email);
                    objCmd.Parameters.AddWithValue("Username", Username);
                    objCmd.Parameters.AddWithValue("Password", Password);
                    objCmd.Parameters.AddWithValue("Building_No", Building_No);
                    objCmd.Parameters.AddWithValue("Street_Name", Street_Name);
                    objCmd.Parameters.AddWithValue("District", District);
                    objCmd.Parameters.AddWithValue("City", City);
                    objCmd.Parameters.AddWithValue("Country", Country);
                    objCmd.Parameters.AddWithValue("Postal_Code", Postal_Code);
                    objCmd.Parameters.AddWithValue("Additional_No", Additional_No);
                    objCmd.Parameters.AddWithValue("Other_Buyer_Id", Other_Buyer_Id);
                    // Returns the number of rows inserted, 1 on success. A value that does not
                    // convert to its column's type throws a SqlException here instead.
                    result = objCmd.ExecuteNonQuery();
                }
                myConnection.GetLMRClose();
                return result;
            }
        }

        #endregion "INSERT_INSURANCE"

        #region "UPDATE_INSURANCE"
        [WebMethod(Description = "UPDATE_INSURANCE")]
        public int UPDATE_INSURANCE(string id, string l1name, string l2name, string VAT_NO, string Eaddress, string Aaddress, string Mobile, string Email,
                                                 string Username, string Password, string Building_No, string Street_Name, string District, string City, string Country, string Postal_Code,
                                                  string Additional_No, string Other_Buyer_Id)
        {
            int result = 0;
            // Every listed column is overwritten, so callers must send current values for fields
            // they leave unchanged. A null argument leaves its parameter unsent and the command
            // fails.
            string strQuery = @"UPDATE insurance_company set l1name=@l1name, l2name=@l2name,VAT_NO=@VAT_NO, Eaddress=@Eaddress,Aaddress=@Aaddress,Mobile=@Mobile,Email=@Email,Username=@Username,Password=@Password,
                                      Building_No=@Building_No,Street_Name=@Street_Name,District=@District,City=@City,Country=@Country,
                                   Postal_Code=@Postal_Code,Additional_No=@Additional_No,Other_Buyer_Id=@Other_Buyer_Id WHERE id=@id";

            using (SqlConnection objCon = new SqlConnection(strConn))
            {
                objCon.Open();
                using (SqlCommand objCmd = new SqlCommand(strQuery, objCon))
                {
                    objCmd.Parameters.AddWithValue("id", id);
                    objCmd.Parameters.AddWithValue("l1name", l1name);
                    objCmd.Parameters.AddWithValue("l2name", l2name);
                    objCmd.Parameters.AddWithValue("VAT_NO", VAT_NO);
                    objCmd.Parameters.AddWithValue("Eaddress", Eaddress);
                    objCmd.Parameters.AddWithValue("Aaddress", Aaddress);
                    objCmd.Parameters.AddWithValue("Mobile", Mobile);
                    objCmd.Parameters.AddWithValue("Email", Email);
                    objCmd.Parameters.AddWithValue("Username", Username);
                    objCmd.Parameters.AddWithValue("Password", Password);
                    objCmd.Parameters.AddWithValue("Building_No", Building_No);
                    objCmd.Parameters.AddWithValue("Street_Name", Street_Name);
                    objCmd.Parameters.AddWithValue("District", District);
                    objCmd.Parameters.AddWithValue("City", City);
                    objCmd.Parameters.AddWithValue("Country", Country);
                    objCmd.Parameters.AddWithValue("Postal_Code", Postal_Code);
                    objCmd.Parameters.AddWithValue("Additional_No", Additional_No);
                    objCmd.Parameters.AddWithValue("Other_Buyer_Id", Other_Buyer_Id);
                    // The count of rows matched by id. 0 means no such record, and that case is
                    // not raised as an error.
                    result = objCmd.ExecuteNonQuery();
                }
                return result;
            }
        }
        #endregion "UPDATE_INSURANCE"


        #region "UPDATE_INSURANCE_DELETE_STATUS"
        [WebMethod(Description = "UPDATE_INSURANCE_DELETE_STATUS")]
        public int UPDATE_INSURANCE_DELETE_STATUS(string id, string Status)
        {
            int result = 0;
            // The row is kept and only Status changes. GET_INSURANCE lists Status = 1 only, so any
            // other value hides the record there. Returns 0 when no row has this id.
            string strQuery = @"UPDATE insurance_company set Status=@Status WHERE id=@id";

            using (SqlConnection objCon = new SqlConnection(strConn))
            {
                objCon.Open();
                using (SqlCommand objCmd = new SqlCommand(strQuery, objCon))
                {
                    objCmd.Parameters.AddWithValue("id", id);
                    objCmd.Parameters.AddWithValue("Status", Status);
                    result = objCmd.ExecuteNonQuery();
                }
                myConnection.GetLMRClose();
                return result;
            }
        }
        #endregion "UPDATE_INSURANCE_DELETE_STATUS"

        #region "GET_MAX_ID_INSURANCE"
        /// <summary>
        /// This method has no [WebMethod], so it is not exposed as a service operation and can only
        /// be called from code.
        /// </summary>
        public int GET_MAX_ID_INSURANCE()
        {
            int id = 0;
            // Computes the next id. An empty table gives ISNULL(NULL,0)+1 = 1, and a highest id of
            // 41 gives 42.
            string strSelect = @"SELECT   ISNULL(MAX (id),0)+1 EXIST
                    FROM insurance_company";
            using (SqlConnection objCon = new SqlConnection(strConn))
            {
                objCon.Open();
                using (SqlCommand objCmd = new SqlCommand(strSelect, objCon))
                {
                    id = int.Parse(objCmd.ExecuteScalar().ToString());
                }
                myConnection.GetLMRClose();
                return id;
            }
        }

        #endregion "GET_MAX_ID_INSURANCE"


        #region "CHECK_EXIST_USERNAME_INSURANCE"
        [WebMethod(Description = "CHECK_EXIST_USERNAME_INSURANCE")]
        public int CHECK_EXIST_USERNAME_INSURANCE(string id, string Username)
        {
            int result = 0;
            // Counts other rows with this username. id!=@id leaves out the row being edited, so
            // keeping a record's own username gives 0. For a new record, pass an id that no row
            // has. 0 means the name is free; any higher count means it is taken. The insert and
            // update methods do not run this check themselves.
            string strSelect = @"SELECT COUNT(*) EXIST 
                    FROM insurance_company  WHERE id!=@id AND Username=@Username";
            using (SqlConnection objCon = new SqlConnection(strConn))
            {
                objCon.Open();
                using (SqlCommand myCommand = new SqlCommand(strSelect, objCon))
                {
                    myCommand.Parameters.AddWithValue("id", id);
                    myCommand.Parameters.AddWithValue("Username", Username);
                    result = int.Parse(myCommand.ExecuteScalar().ToString());
                }
                myConnection.GetLMRClose();
                return result;
            }
        }
        #endregion "CHECK_EXIST_USERNAME_INSURANCE"

        #region "GET_INSURANCE_BY_ID"
        [WebMethod(Description = "GET_LOCATION_BY_ID")]
        public DataSet GET_INSURANCE_BY_ID(string id)
        {
            DataSet sqlDataSet = new DataSet();
            // This follows the same failure rule as GET_INSURANCE_BY_USERNAME: errors are
            // swallowed and the DataSet may have no tables.
            try
            {
                // There is no Status filter, so rows hidden by UPDATE_INSURANCE_DELETE_STATUS are
                // still returned by id.
                using (SqlCommand myCommand = new SqlCommand(@"SELECT  id, l1name, l2name,Mobile,Email,Username,Password, Street_Name, District, City, Country, Postal_Code, Additional_No, Other_Buyer_Id,  Building_No FROM insurance_company WHERE id=@id ORDER BY id",
                    myConnection.GetLMR()))
                {
                    myCommand.CommandType = CommandType.Text;
                    // The adapter wraps this same command object, so the id parameter added on the
                    // next line is present when Fill runs.
                    SqlDataAdapter myDa = new SqlDataAdapter(myCommand);
                    myCommand.Parameters.AddWithValue("id", id);
                    sqlDataSet = new DataSet();
                    myDa.Fill(sqlDataSet);
                    myCommand.Dispose();
                    myDa.Dispose();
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
            return sqlDataSet;
        }
        #endregion "GET_INSURANCE_BY_ID"

        #region "GET_INSURANCE_BY_USERNAME"
        [WebMethod(Description = "GET_INSURANCE_BY_USERNAME")]
        public DataSet GET_INSURANCE_BY_USERNAME(string Username, string Password)
        {
            DataSet sqlDataSet = new DataSet();
            // Exceptions are written to the console and not rethrown. A failed query returns a
            // DataSet without the expected table or rows, so callers should check Tables.Count
            // before reading Tables[0].
            try
            {
                // Needs an exact match on both Username and Password; case sensitivity follows the
                // column collation. No match yields a table with zero rows, not null.
                using (SqlCommand myCommand = new SqlCommand(@"SELECT  id, l1name, l2name,Mobile,Email,Username,Password FROM insurance_company WHERE Username=@Username AND Password=@Password",
                    myConnection.GetLMR()))
                {
                    myCommand.CommandType = CommandType.Text;
                    SqlDataAdapter myDa = new SqlDataAdapter(myCommand);
                    myCommand.Parameters.AddWithValue("@Username", Username);
                    myCommand.Parameters.AddWithValue("@Password", Password);
                    sqlDataSet = new DataSet();
                    myDa.Fill(sqlDataSet);
                    myCommand.Dispose();
                    myDa.Dispose();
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
            return sqlDataSet;
        }
        #endregion "GET_INSURANCE_BY_USERNAME"

        #region "GET_INSURANCE"
        [WebMethod(Description = "GET_INSURANCE")]
        public DataSet GET_INSURANCE()
        {
            DataSet sqlDataSet = new DataSet();
            // Errors are swallowed here as well; on failure the returned DataSet may have no
            // tables.
            try
            {
                // Lists only rows with Status = 1, highest id first. A row given any other Status
                // through UPDATE_INSURANCE_DELETE_STATUS drops out of this list.
                using (SqlCommand myCommand = new SqlCommand(@"SELECT id, l1name, l2name, VAT_NO, Eaddress, Aaddress,Mobile,Email,Username,Password, Street_Name, District, City, Country, Postal_Code, Additional_No, Other_Buyer_Id, Building_No FROM insurance_company WHERE Status =1 ORDER BY id desc", myConnection.GetLMR()))
                {
                    myCommand.CommandType = CommandType.Text;
                    SqlDataAdapter myDa = new SqlDataAdapter(myCommand);
                    sqlDataSet = new DataSet();
                    // Fill names the single result table "Table", so callers read it as Tables[0].
                    myDa.Fill(sqlDataSet);
                    myDa.Dispose();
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
            return sqlDataSet;
        }
        #endregion "GET_INSURANCE"


        #region "INSERT_COMPANY"
        [WebMethod(Description = "INSERT_COMPANY")]
        public int INSERT_COMPANY(string l1name, string l2name, string telephone, string l1address, string l2address, string logo, string logo_name)
        {
            int result = 0;
            GET_MAX_ID_COMPANY();
            string strQuery = @"INSERT INTO company(  l1name, l2name,l1address,l2address,telephone,logo_name)
                        VALUES(  @l1name, @l2name,@l1address,@l2address,@telephone,@logo_name)";

            using (SqlConnection objCon = new SqlConnection(strConn))
            {
                objCon.Open();
                using (SqlCommand objCmd = new SqlCommand(strQuery, objCon))
                {
                    objCmd.Parameters.AddWithValue("l1name", l1name);
                    objCmd.Parameters.AddWithValue("l2name", l2name);
                    objCmd.Parameters.AddWithValue("telephone", telephone);
                    objCmd.Parameters.AddWithValue("l1address", l1address);
                    objCmd.Parameters.AddWithValue("l2address", l2address);
                    objCmd.Parameters.AddWithValue("logo_name", logo_name);
                    result = objCmd.ExecuteNonQuery();
                }
                myConnection.GetLMRClose();
                return result;
            }
        }
        #endregion "INSERT_COMPANY"

        #region "UPDATE_COMPANY"
        [WebMethod(Description = "UPDATE_COMPANY")]
        public int UPDATE_COMPANY(string id, string l1name, string l2name, string telephone, string l1address, string l2address, string logo, string logo_name)
        {
            int result = 0;
            // Every listed column is overwritten for this id, so unchanged values must be resent.
            string strQuery = @"UPDATE company  set l1name=@l1name, l2name=@l2name,telephone=@telephone, l1address=@l1address,l2address=@l2address, 
            logo_name=@logo_name WHERE id=@id";

            using (SqlConnection objCon = new SqlConnection(strConn))
            {
                objCon.Open();
                using (SqlCommand objCmd = new SqlCommand(strQuery, objCon))
                {
                    objCmd.Parameters.AddWithValue("id", id);
                    objCmd.Parameters.AddWithValue("l1name", l1name);
                    objCmd.Parameters.AddWithValue("l2name", l2name);
                    objCmd.Parameters.AddWithValue("telephone", telephone);
                    objCmd.Parameters.AddWithValue("l1address", l1address);
                    objCmd.Parameters.AddWithValue("l2address", l2address);
                    objCmd.Parameters.AddWithValue("logo_name", logo_name);
                    result = objCmd.ExecuteNonQuery();
                }
                myConnection.GetLMRClose();
                return result;
            }
        }
        #endregion "UPDATE_COMPANY"


        #region "UPDATE_COMPANY_DELETE_STATUS"
        [WebMethod(Description = "UPDATE_COMPANY_DELETE_STATUS")]
        public int UPDATE_COMPANY_DELETE_STATUS(string id, string Status)
        {
            int result = 0;
            // The company row is kept and only Status changes. GET_COMPANY shows Status = 1 only.
            // Returns 0 when no row has this id.
            string strQuery = @"UPDATE company set Status=@Status WHERE id=@id";

            using (SqlConnection objCon = new SqlConnection(strConn))
            {
                objCon.Open();
                using (SqlCommand objCmd = new SqlCommand(strQuery, objCon))
                {
                    objCmd.Parameters.AddWithValue("id", id);
                    objCmd.Parameters.AddWithValue("Status", Status);
                    result = objCmd.ExecuteNonQuery();
                }

                myConnection.GetLMRClose();
                return result;
            }
        }
        #endregion "UPDATE_COMPANY_DELETE_STATUS"


        #region "SAVE_USER_LANG"
        [WebMethod(Description = "SAVE_USER_LANG")]
        public int SAVE_USER_LANG(string user_id, string def_lang)
        {
            int result = 0;
            // user_id is compared with the username column, not with an id column. Returns 0 when
            // no user has that username.
            string strQuery = @"UPDATE dbo.UserTable set def_lang=@def_lang WHERE username=@user_id";

            using (SqlConnection objCon = new SqlConnection(strConn))
            {
                objCon.Open();
                using (SqlCommand objCmd = new SqlCommand(strQuery, objCon))
                {
                    objCmd.Parameters.AddWithValue("user_id", user_id);
                    objCmd.Parameters.AddWithValue("def_lang", def_lang);
                    result = objCmd.ExecuteNonQuery();
                }

                myConnection.GetLMRClose();
                return result;
            }
        }
        #endregion "SAVE_USER_LANG"

        #region "GET_MAX_ID_COMPANY"
        /// <summary>
        /// This has no [WebMethod], so it is callable only from code. An empty company table gives
        /// 1, and a highest id of 9 gives 10.
        /// </summary>
        public int GET_MAX_ID_COMPANY()
        {
            int id = 0;
            string strSelect = @"SELECT   ISNULL(MAX (id),0)+1 EXIST
                    FROM company";
            using (SqlConnection objCon = new SqlConnection(strConn))
            {
                objCon.Open();
                using (SqlCommand objCmd = new SqlCommand(strSelect, objCon))
                {
                    id = int.Parse(objCmd.ExecuteScalar().ToString());
                }
                myConnection.GetLMRClose();
                return id;
            }
        }

        #endregion "GET_MAX_ID_COMPANY"

        #region "GET_COMPANY_BY_ID"
        [WebMethod(Description = "GET_LOCATION_BY_ID")]
        public DataSet GET_COMPANY_BY_ID(string id)
        {
            DataSet sqlDataSet = new DataSet();
            // Errors are swallowed here as well; on failure the returned DataSet may have no
            // tables.
            try
            {
                // There is no Status filter, so rows hidden by UPDATE_COMPANY_DELETE_STATUS are
                // still returned by id.
                using (SqlCommand myCommand = new SqlCommand(@"SELECT       id, l1name, l2name, telephone, fax, l1address, l2address, logo, logo_name,Vat_Percent FROM company WHERE id=@id ORDER BY id",
                    myConnection.GetLMR()))
                {
                    myCommand.CommandType = CommandType.Text;
                    SqlDataAdapter myDa = new SqlDataAdapter(myCommand);
                    myCommand.Parameters.AddWithValue("id", id);
                    sqlDataSet = new DataSet();
                    myDa.Fill(sqlDataSet);
                    myCommand.Dispose();
                    myDa.Dispose();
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
            return sqlDataSet;
        }
        #endregion "GET_COMPANY_BY_ID"


        #region "GET_COMPANY"
        [WebMethod(Description = "GET_COMPANY")]
        public DataSet GET_COMPANY()
        {
            DataSet sqlDataSet = new DataSet();
            // Errors are swallowed here as well; on failure the returned DataSet may have no
            // tables.
            try
            {
                // Lists only companies with Status = 1, highest id first. Any other Status set
                // through UPDATE_COMPANY_DELETE_STATUS hides the row here.
                using (SqlCommand myCommand = new SqlCommand(@"SELECT      id, l1name, l2name, telephone, fax, l1address, l2address, logo, logo_name, VAT_NO,Vat_Percent FROM  company WHERE Status =1 ORDER BY id DESC", myConnection.GetLMR()))
                {

                    myCommand.CommandType = CommandType.Text;
                    SqlDataAdapter myDa = new SqlDataAdapter(myCommand);
                    sqlDataSet = new DataSet();
                    myDa.Fill(sqlDataSet);
                    myDa.Dispose();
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
            return sqlDataSet;
        }
        #endregion "GET_COMPANY"








        #region "GET_STATUS"
        [WebMethod(Description = "GET_STATUS")]
        public DataSet GET_STATUS()
        {
            DataSet sqlDataSet = new DataSet();
            // Errors are swallowed here as well; on failure the returned DataSet may have no
            // tables.
            try
            {
                // Rows come ordered by sno rather than by id.
                using (SqlCommand myCommand = new SqlCommand(@"SELECT  id, l1name, l2name,Status_Type,sno  FROM vehicle_status  order by sno", myConnection.GetLMR()))
                {

                    myCommand.CommandType = CommandType.Text;
                    SqlDataAdapter myDa = new SqlDataAdapter(myCommand);
                    sqlDataSet = new DataSet();
                    myDa.Fill(sqlDataSet);
                    myDa.Dispose();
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
            return sqlDataSet;
        }
        #endregion "GET_STATUS"










        #region "INSERT_VEHICLE_ENTRY"
        [WebMethod(Description = "INSERT_VEHICLE_ENTRY")]

        public int INSERT_VEHICLE_ENTRY(string entry_no,string entry_date, string veh_brand_code, string veh_model_code, string veh_year, 
            string chassis_no, string arrival_date, string location_code, string ins_comp_code, string cus_code, 
            string status,string status_date, string plate_no, string CreatedBy, string Contact_no, string car_tools, string claim_number, string damage_details, string sms_lang,
            string Expected_delivery_date)
        {

            // The trailing SELECT SCOPE_IDENTITY() returns the identity generated by this INSERT
            // in this scope. The method therefore returns the new row's key; the entry_no argument
            // is not written. SCOPE_IDENTITY() is numeric(38,0), whose string form has no decimal
            // point, so int.Parse reads it (1057 comes back as "1057").
            string insQuery = @"INSERT INTO dbo.vehicle_entry
           (
           entry_date
           ,veh_brand_code
           ,veh_model_code
           ,veh_year
           ,chassis_no
           ,arrival_date
           ,location_code
           ,ins_comp_code
           ,cus_code
           
           ,status
           
           ,status_date
           ,plate_no
           
           ,car_tools
         
           ,CreatedBy
           ,Contact_no
           ,claim_number
          ,damage_details
          ,sms_lang
          ,Expected_delivery_date
          )
     VALUES
           (
           @entry_date
           ,@veh_brand_code
           ,@veh_model_code
           ,@veh_year
           ,@chassis_no
           ,@arrival_date
           ,@location_code
           ,@ins_comp_code
           ,@cus_code
         
           ,@status
           ,@status_date
         
           ,@plate_no
          
           ,@car_tools
           
           ,@CreatedBy
           ,@Contact_no
           ,@claim_number
           ,@damage_details
           ,@sms_lang
           ,@Expected_delivery_date
           );SELECT SCOPE_IDENTITY()";
            int result = 0;

            using (SqlConnection objCon = new SqlConnection(strConn))
            {
                objCon.Open();
                using (SqlCommand objCmd = new SqlCommand(insQuery, objCon))
                {
                   
                    objCmd.Parameters.AddWithValue("entry_date", entry_date);
                    objCmd.Parameters.AddWithValue("veh_brand_code", veh_brand_code);
                    objCmd.Parameters.AddWithValue("veh_model_code", veh_model_code);
                    objCmd.Parameters.AddWithValue("veh_year", veh_year);
                    objCmd.Parameters.AddWithValue("chassis_no", chassis_no);
                    objCmd.Parameters.AddWithValue("arrival_date", arrival_date);
                    objCmd.Parameters.AddWithValue("location_code", location_code);
                    objCmd.Parameters.AddWithValue("ins_comp_code", ins_comp_code);
                    objCmd.Parameters.AddWithValue("cus_code", cus_code);
                    objCmd.Parameters.AddWithValue("status", status);
                    objCmd.Parameters.AddWithValue("status_date", status_date);
                    objCmd.Parameters.AddWithValue("plate_no", plate_no);
                    objCmd.Parameters.AddWithValue("car_tools", car_tools);
                    objCmd.Parameters.AddWithValue("CreatedBy", CreatedBy);
                    objCmd.Parameters.AddWithValue("Contact_no", Contact_no);
                    objCmd.Parameters.AddWithValue("claim_number", claim_number);
                    objCmd.Parameters.AddWithValue("damage_details", damage_details);
                    objCmd.Parameters.AddWithValue("sms_lang", sms_lang);
                    // Both null and an empty string are stored as SQL NULL. A plain null value
                    // would leave the parameter unsent, and the command would fail with a
                    // missing-parameter error.
                    if (!string.IsNullOrEmpty(Expected_delivery_date))
                    {
                        objCmd.Parameters.AddWithValue("Expected_delivery_date", Expected_delivery_date);
                    }
                    else
                    {
                        objCmd.Parameters.AddWithValue("Expected_delivery_date", DBNull.Value);

                    }
                    // The INSERT produces no result set, so the first row and column ExecuteScalar
                    // sees is the new identity.
                    result = int.Parse( objCmd.ExecuteScalar().ToString());


                }
                myConnection.GetLMRClose();
                return result;
            }
        }



        #endregion "INSERT_VEHICLE_ENTRY"

        #region "UPDATE_VEHICLE_ENTRY"
        [WebMethod(Description = "UPDATE_VEHICLE_ENTRY")]
        public int UPDATE_VEHICLE_ENTRY(string entry_no, string entry_date, string veh_brand_code, string veh_model_code, string veh_year, string chassis_no, string arrival_date, string location_code, string  ins_comp_code,
            string cus_code, string status, string status_date,  string plate_no, 
            string CreatedBy, string Contact_no, string car_tools, string claim_number, string damage_details, string sms_lang, string Expected_delivery_date,string EditReason)
            
        {
            int result = 0;
            string v_complete_date = DateTime.Now.ToString("yyyy-MM-dd");
            // The CASE for complete_date has no ELSE, so saving with any status other than 7 sets
            // complete_date back to NULL. Status 7 keeps an existing complete_date and stamps
            // GETDATE() only when it was NULL. For example, saving with 7 on two days keeps the
            // first day's time, and a later save with 3 clears it. Columns not in the SET list
            // keep their stored values.
            string strQuery = @"UPDATE  dbo.vehicle_entry
            SET 
           entry_date=@entry_date
           ,veh_brand_code=@veh_brand_code
           ,veh_model_code=@veh_model_code
           ,veh_year=@veh_year
           ,chassis_no=@chassis_no
           ,arrival_date=@arrival_date
           ,location_code=@location_code
           ,ins_comp_code=@ins_comp_code
           ,cus_code=@cus_code
           
           ,status=@status
           
           ,status_date=@status_date , complete_date = case when  @status =7 then  isnull(complete_date,getdate() ) end

           , plate_no=@plate_no
           
           ,car_tools=@car_tools
         
           
           ,Contact_no=@Contact_no 
           ,claim_number=@claim_number
           ,damage_details=@damage_details 
           ,sms_lang=@sms_lang,Expected_delivery_date=@Expected_delivery_date,EditReason=@EditReason
           WHERE entry_no=@entry_no";

            using (SqlConnection objCon = new SqlConnection(strConn))
            {
                objCon.Open();
                using (SqlCommand objCmd = new SqlCommand(strQuery, objCon))
                {
                    objCmd.Parameters.AddWithValue("entry_no", entry_no);
                    objCmd.Parameters.AddWithValue("entry_date", entry_date);
                    objCmd.Parameters.AddWithValue("veh_brand_code", veh_brand_code);
                    objCmd.Parameters.AddWithValue("veh_model_code", veh_model_code);
                    objCmd.Parameters.AddWithValue("veh_year", veh_year);
                    objCmd.Parameters.AddWithValue("chassis_no", chassis_no);
                    objCmd.Parameters.AddWithValue("arrival_date", arrival_date);
                    objCmd.Parameters.AddWithValue("location_code", location_code);
                    objCmd.Parameters.AddWithValue("ins_comp_code", ins_comp_code);
                    objCmd.Parameters.AddWithValue("cus_code", cus_code);
                    objCmd.Parameters.AddWithValue("status", status);
                    objCmd.Parameters.AddWithValue("v_complete_date", v_complete_date);
                    objCmd.Parameters.AddWithValue("status_date", status_date);
                    objCmd.Parameters.AddWithValue("plate_no", plate_no);
                    objCmd.Parameters.AddWithValue("car_tools", car_tools);
                    objCmd.Parameters.AddWithValue("CreatedBy", CreatedBy);
                    objCmd.Parameters.AddWithValue("Contact_no", Contact_no);
                 
                    objCmd.Parameters.AddWithValue("claim_number", claim_number);
                    objCmd.Parameters.AddWithValue("damage_details", damage_details);
                    objCmd.Parameters.AddWithValue("sms_lang", sms_lang);
                    // This uses the same NULL mapping as INSERT_VEHICLE_ENTRY, so clearing the
                    // field on edit stores NULL.
                    if (!string.IsNullOrEmpty(Expected_delivery_date))
                    {
                        objCmd.Parameters.AddWithValue("Expected_delivery_date", Expected_delivery_date);
                    }
                    else
                    {
                        objCmd.Parameters.AddWithValue("Expected_delivery_date", DBNull.Value);

                    }
                    objCmd.Parameters.AddWithValue("EditReason", EditReason);
                    result = objCmd.ExecuteNonQuery();
                }
                myConnection.GetLMRClose();

                return result;
            }
        }
        #endregion "UPDATE_VEHICLE_ENTRY"

        #region "UPDATE_VEHICLE_ENTRY_FOLLOUP_DATE"
        [WebMethod(Description = "UPDATE_VEHICLE_ENTRY_FOLLOUP_DATE")]
        public int UPDATE_VEHICLE_ENTRY_FOLLOUP_DATE(string entry_no, string Followup_date)
        {
            int result = 0;
            // Returns 0 when no entry has this entry_no. The date string is converted by SQL
            // Server to the column type, so a string it cannot read throws.
            string strQuery = @"UPDATE  dbo.vehicle_entry SET  Followup_date=@Followup_date WHERE entry_no=@entry_no";

            using (SqlConnection objCon = new SqlConnection(strConn))
            {
                objCon.Open();
                using (SqlCommand objCmd = new SqlCommand(strQuery, objCon))
                {
                    objCmd.Parameters.AddWithValue("@entry_no", entry_no);
                    objCmd.Parameters.AddWithValue("@Followup_date", Followup_date);
                    result = objCmd.ExecuteNonQuery();
                }
                myConnection.GetLMRClose();

                return result;
            }
        }
        #endregion "UPDATE_VEHICLE_ENTRY_FOLLOUP_DATE"


        #region "UPDATE_EXIT_DATE"
        [WebMethod(Description = "UPDATE_EXIT_DATE")]
        public int UPDATE_EXIT_DATE(string entry_no)
        {
            int result = 0;
            // This toggles exit_date. A NULL exit_date becomes the server's current time and a set
            // one becomes NULL again, so a second call undoes the first. The caller must know the
            // current state to get the intended result.
            string strQuery = @"UPDATE  dbo.vehicle_entry SET  exit_Date= case when exit_date is null then  GETDATE() else null end WHERE entry_no=@entry_no";

            using (SqlConnection objCon = new SqlConnection(strConn))
            {
                objCon.Open();
                using (SqlCommand objCmd = new SqlCommand(strQuery, objCon))
                {
                    objCmd.Parameters.AddWithValue("@entry_no", entry_no);
                    result = objCmd.ExecuteNonQuery();
                }
                myConnection.GetLMRClose();

                return result;
            }
        }
        #endregion "UPDATE_EXIT_DATE"

        #region "UPDATE_EXPECTED_DELIVERY_DATE"
        [WebMethod(Description = "UPDATE_EXIT_DATE")]
        public int UPDATE_EXPECTED_DELIVERY_DATE(string entry_no, string Expected_Delivery_Date)
        {
            int result = 0;
            // An empty string is passed through as given here rather than being mapped to NULL as
            // in the insert and edit methods. Returns 0 when no entry has this entry_no.
            string strQuery = @"UPDATE  dbo.vehicle_entry SET  Expected_Delivery_Date=@Expected_Delivery_Date WHERE entry_no=@entry_no";

            using (SqlConnection objCon = new SqlConnection(strConn))
            {
                objCon.Open();
                using (SqlCommand objCmd = new SqlCommand(strQuery, objCon))
                {
                    objCmd.Parameters.AddWithValue("@entry_no", entry_no);
                    objCmd.Parameters.AddWithValue("@Expected_Delivery_Date", Expected_Delivery_Date);
                    result = objCmd.ExecuteNonQuery();
                }
                myConnection.GetLMRClose();

                return result;
            }
        }
        #endregion "UPDATE_EXPECTED_DELIVERY_DATE"

        #region "UPDATE_VEHICLE_ENTRY_STATUS"
        [WebMethod(Description = "UPDATE_VEHICLE_ENTRY_STATUS")]
        public int UPDATE_VEHICLE_ENTRY_STATUS(string entry_no, string status)
        {
            int result = 0;
            // Only status changes here; complete_date is left as it is. UPDATE_VEHICLE_ENTRY, by
            // contrast, sets or clears it depending on status 7.
            string strQuery = @"UPDATE  dbo.vehicle_entry SET status=@status WHERE entry_no=@entry_no";

            using (SqlConnection objCon = new SqlConnection(strConn))
            {
                objCon.Open();
                using (SqlCommand objCmd = new SqlCommand(strQuery, objCon))
                {

                    objCmd.Parameters.AddWithValue("@entry_no", entry_no);
                    objCmd.Parameters.AddWithValue("@status", status);
                    result = objCmd.ExecuteNonQuery();
                }
                myConnection.GetLMRClose();

                return result;
            }
        }
        #endregion "UPDATE_VEHICLE_ENTRY_STATUS"

        #region "UPDATE_VEHICLE_ENTRY_FOLLOWUP_STATUS"
        [WebMethod(Description = "UPDATE_VEHICLE_ENTRY_FOLLOWUP_STATUS")]
        public int UPDATE_VEHICLE_ENTRY_FOLLOWUP_STATUS(string entry_no, string followup_status)
        {
            int result = 0;
            
            // Returns 0 when no entry has this entry_no; other columns are left unchanged.
            string strQuery = @"UPDATE  dbo.vehicle_entry SET followup_status=@followup_status WHERE entry_no=@entry_no";

            using (SqlConnection objCon = new SqlConnection(strConn))
            {
                objCon.Open();
                using (SqlCommand objCmd = new SqlCommand(strQuery, objCon))
                {

                    objCmd.Parameters.AddWithValue("@entry_no", entry_no);
                    objCmd.Parameters.AddWithValue("@followup_status", followup_status);
                    result = objCmd.ExecuteNonQuery();
                }
                myConnection.GetLMRClose();

                return result;
            }
        }
        #endregion "UPDATE_VEHICLE_ENTRY_FOLLOWUP_STATUS"



        #region "UPDATE_FOLLOWUP_READ_MSG"
        [WebMethod(Description = "UPDATE_FOLLOWUP_READ_MSG")]
        public int UPDATE_FOLLOWUP_READ_MSG(string id)
        {
            int result = 0;

            // Read_Msg is set to 1 whatever its current value, so repeated calls keep returning 1
            // while the row exists.
            string strQuery = @"UPDATE  dbo.veh_Notification SET  Read_Msg=1 WHERE id=@id";

            using (SqlConnection objCon = new SqlConnection(strConn))
            {
                objCon.Open();
                using (SqlCommand objCmd = new SqlCommand(strQuery, objCon))
                {

                    objCmd.Parameters.AddWithValue("@id", id);
                    result = objCmd.ExecuteNonQuery();
                }
                myConnection.GetLMRClose();

                return result;
            }
        }
        #endregion "UPDATE_FOLLOWUP_READ_MSG"





    }
}
