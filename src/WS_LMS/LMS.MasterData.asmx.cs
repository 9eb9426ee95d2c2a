/*
 * Exposes ASMX web methods that create, edit and read master-data rows in five SQL Server tables:
 * customers, car tools, vehicle brands, vehicle models and locations. For all but car tools, a
 * Status column can also be set to hide rows. Each write opens its own SqlConnection from
 * LMS.strConn and returns the row count from ExecuteNonQuery. Each read builds a SqlCommand on the
 * connection from myConnection.GetLMR(), fills a DataSet through a SqlDataAdapter, then calls
 * myConnection.GetLMRClose. Car tool writes and all reads catch exceptions and return 0 or an
 * empty DataSet, while the other writes let exceptions reach the SOAP caller.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Data;
using System.Data.SqlClient;
using System.Data.Sql;

namespace WS_LMS
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public partial class LMS : System.Web.Services.WebService
    {
        private DataSet ds;


        #region "Insert And Update Customer"

        /// <summary>
        /// Inserts one customer row from fifteen string fields and returns the affected-row count,
        /// 1 on success. There is no try/catch, so a SQL error surfaces to the client as a SOAP
        /// fault instead of a 0 result.
        /// </summary>
        [WebMethod(Description = "INSERT_CUSTOMER")]
        public int INSERT_CUSTOMER(string l1name, string l2name,string contact_info,string Vat_No, string Address, string Contact_No, string Contact_Name,string Building_No,string Street_Name,string District,string City,string Country,string Postal_Code,string Additional_No,string Other_Buyer_Id)
        {
            int no = 0;
            // Runs the next-id query on a separate connection before the insert, so if the server
            // cannot be reached the method fails here, before any insert is tried.
            GET_MAX_ID_CUSTOMER();
            // The id column is not in the column list, so the database supplies its value. Email
            // and Status are not listed either and take whatever the table gives them.
            string Sql = @"INSERT INTO customers(  l1name, l2name,contact_info, Vat_No, Address, Contact_No, Contact_Name,Building_No,Street_Name,District,City,Country,Postal_Code,Additional_No,Other_Buyer_Id)
                        VALUES( @l1name, @l2name,@contact_info,@Vat_No, @Address, @Contact_No, @Contact_Name,@Building_No,@Street_Name,@District,@City,@Country,@Postal_Code,@Additional_No,@Other_Buyer_Id)";

            // A new connection is opened and disposed for each call by the using block,
            // independent of the connection behind myConnection.
            using (SqlConnection Connection = new SqlConnection(LMS.strConn))
            {
                Connection.Open();
                using (SqlCommand sqlCommand = new SqlCommand(Sql, Connection))
                {
                    // SqlClient matches these names with or without a leading @. AddWithValue
                    // types each one as NVarChar from the .NET string. A null argument leaves the
                    // parameter without a value, and SqlClient rejects that when the command runs.
                    sqlCommand.Parameters.AddWithValue("l1name", l1name);
                    sqlCommand.Parameters.AddWithValue("l2name", l2name);
                    sqlCommand.Parameters.AddWithValue("contact_info", contact_info);
                    sqlCommand.Parameters.AddWithValue("Vat_No", Vat_No);
                    sqlCommand.Parameters.AddWithValue("Address", Address);
                    sqlCommand.Parameters.AddWithValue("Contact_No", Contact_No);
                    sqlCommand.Parameters.AddWithValue("Contact_Name", Contact_Name);
                    sqlCommand.Parameters.AddWithValue("Building_No", Building_No);
                    sqlCommand.Parameters.AddWithValue("Street_Name", Street_Name);
                    sqlCommand.Parameters.AddWithValue("District", District);
                    sqlCommand.Parameters.AddWithValue("City", City);
                    sqlCommand.Parameters.AddWithValue("Country", Country);
                    sqlCommand.Parameters.AddWithValue("Postal_Code", Postal_Code);
                    sqlCommand.Parameters.AddWithValue("Additional_No", Additional_No);
                    sqlCommand.Parameters.AddWithValue("Other_Buyer_Id", Other_Buyer_Id);
                    // For a single-row INSERT, ExecuteNonQuery returns 1. It throws rather than
                    // returning 0 when a constraint or conversion fails.
                    no = sqlCommand.ExecuteNonQuery();
                }
            }
            myConnection.GetLMRClose();
            return no;
        }


        /// <summary>
        /// Overwrites all fifteen editable columns of the row whose id matches, so a caller must
        /// send every field, not just the ones that changed. Email and Status are left untouched.
        /// Returns the number of rows updated: 0 when no row has that id.
        /// </summary>
        [WebMethod(Description = "UPDATE_CUSTOMER")]
        public int UPDATE_CUSTOMER(string id, string l1name, string l2name, string contact_info, string Vat_No, string Address, string Contact_No, string Contact_Name,
                                    string Building_No,string Street_Name,string District,string City,string Country, 
                                   string Postal_Code,string Additional_No,string Other_Buyer_Id)
        {
            int no = 0;
            
               
            string Sql = @"UPDATE customers set l1name=@l1name, l2name=@l2name,contact_info=@contact_info,  Vat_No=@Vat_No,  Address=@Address,  Contact_No=@Contact_No,  Contact_Name=@Contact_Name,
                                    Building_No=@Building_No,Street_Name=@Street_Name,District=@District,City=@City,Country=@Country,
                                   Postal_Code=@Postal_Code,Additional_No=@Additional_No,Other_Buyer_Id=@Other_Buyer_Id WHERE id=@id";

            using (SqlConnection Connection = new SqlConnection(LMS.strConn))
            {
                Connection.Open();
                using (SqlCommand sqlCommand = new SqlCommand(Sql, Connection))
                {
                    // id arrives as a string and is sent as an NVarChar parameter. Any conversion
                    // to the id column's type happens in SQL Server, so a non-numeric value
                    // against a numeric id column fails there.
                    sqlCommand.Parameters.AddWithValue("id", id);
                    sqlCommand.Parameters.AddWithValue("l1name", l1name);
                    sqlCommand.Parameters.AddWithValue("l2name", l2name);
                    sqlCommand.Parameters.AddWithValue("contact_info", contact_info);
                    sqlCommand.Parameters.AddWithValue("Vat_No", Vat_No);
                    sqlCommand.Parameters.AddWithValue("Address", Address);
                    sqlCommand.Parameters.AddWithValue("Contact_No", Contact_No);
                    sqlCommand.Parameters.AddWithValue("Contact_Name", Contact_Name);
                    sqlCommand.Parameters.AddWithValue("Building_No", Building_No);
                    sqlCommand.Parameters.AddWithValue("Street_Name", Street_Name);
                    sqlCommand.Parameters.AddWithValue("District", District);
                    sqlCommand.Parameters.AddWithValue("City", City);
                    sqlCommand.Parameters.AddWithValue("Country", Country);
                    sqlCommand.Parameters.AddWithValue("Postal_Code", Postal_Code);
                    sqlCommand.Parameters.AddWithValue("Additional_No", Additional_No);
                    sqlCommand.Parameters.AddWithValue("Other_Buyer_Id", Other_Buyer_Id);
                    no = sqlCommand.ExecuteNonQuery();
                }
            }
            myConnection.GetLMRClose();
            return no;
        }



        /// <summary>
        /// Soft-deletes or restores a customer by writing Status. GET_CUSTOMER lists only rows with
        /// Status=1, so sending "0" hides the row from that list, while GET_CUSTOMER_BY_ID still
        /// returns it.
        /// </summary>
        [WebMethod(Description = "UPDATE_CUSTOMER_DELETE_STATUS")]
        public int UPDATE_CUSTOMER_DELETE_STATUS(string id,string Status)
        {
            int no = 0;


            // Status is sent as whatever string the caller passes. Only the value 1 makes a row
            // visible to GET_CUSTOMER.
            string Sql = @"UPDATE customers set Status=@Status WHERE id=@id";

            using (SqlConnection Connection = new SqlConnection(LMS.strConn))
            {
                Connection.Open();
                using (SqlCommand sqlCommand = new SqlCommand(Sql, Connection))
                {
                    sqlCommand.Parameters.AddWithValue("id", id);
                    sqlCommand.Parameters.AddWithValue("Status", Status);
                    no = sqlCommand.ExecuteNonQuery();
                }
                myConnection.GetLMRClose();
                return no;
            }
        }

        /// <summary>
        /// Public but has no [WebMethod] attribute, so it is callable from code but not exposed as
        /// a service operation. Returns one more than the highest customer id: for an empty table
        /// ISNULL turns the NULL MAX into 0, giving 1; with ids 3, 7 and 41 it gives 42.
        /// </summary>
        public int GET_MAX_ID_CUSTOMER()
        {
            int no = 0;

            string sql = @"SELECT   ISNULL(MAX (id),0)+1 EXIST
                    FROM customers";

            using (SqlConnection Connection = new SqlConnection(LMS.strConn))
            {
                Connection.Open();

                using (SqlCommand sqlCommand = new SqlCommand(sql, Connection))
                {
                    // ExecuteScalar returns the single value as an object. Converting it to a
                    // string and then to an int relies on the expression always being non-null,
                    // which ISNULL guarantees.
                    no = int.Parse(sqlCommand.ExecuteScalar().ToString());
                    myConnection.GetLMRClose();
                }
                return no;
            }
        }

        #endregion


        #region "Insert And Update Car_tool"

        /// <summary>
        /// Inserts a car tool with its two names and returns 1 on success. Any exception is caught
        /// and discarded, so a failure, including one from the next-id query, returns 0 with no
        /// further detail.
        /// </summary>
        [WebMethod(Description = "INSERT_CAR_TOOL")]
        public int INSERT_CAR_TOOL(string l1name, string l2name)
        {
            int no = 0;
            try
            {
                // Runs inside the try, so an error in the next-id query also ends in the 0 return
                // instead of a fault.
                GET_MAX_ID_CAR_TOOL();
                string Sql = @"INSERT INTO car_tools(  l1name, l2name)
                        VALUES( @l1name, @l2name)";

                using (SqlConnection Connection = new SqlConnection(LMS.strConn))
                {
                    Connection.Open();
                    using (SqlCommand sqlCommand = new SqlCommand(Sql, Connection))
                    {
                        sqlCommand.Parameters.AddWithValue("l1name", l1name);
                        sqlCommand.Parameters.AddWithValue("l2name", l2name);
                        no = sqlCommand.ExecuteNonQuery();
                    }
                    myConnection.GetLMRClose();
                }
            }
            catch(Exception)
            {
            }
            finally
            {
                // Runs on both the success and the failure path, so GetLMRClose is reached even
                // when the insert throws.
                myConnection.GetLMRClose();
            }
            return no;
        }


        /// <summary>
        /// Renames the car tool with the given id. Returns the number of rows updated, or 0 both
        /// when no row matches and when an exception was swallowed by the empty catch.
        /// </summary>
        [WebMethod(Description = "UPDATE_CAR_TOOL")]
        public int UPDATE_CAR_TOOL(string id, string l1name, string l2name)
        {
            int no = 0;

            try
            {
                string Sql = @"UPDATE car_tools set l1name=@l1name, l2name=@l2name WHERE id=@id";

                using (SqlConnection Connection = new SqlConnection(LMS.strConn))
                {
                    Connection.Open();
                    using (SqlCommand sqlCommand = new SqlCommand(Sql, Connection))
                    {
                        sqlCommand.Parameters.AddWithValue("id", id);
                        sqlCommand.Parameters.AddWithValue("l1name", l1name);
                        sqlCommand.Parameters.AddWithValue("l2name", l2name);
                        no = sqlCommand.ExecuteNonQuery();
                    }
                    myConnection.GetLMRClose();
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                myConnection.GetLMRClose();
            }
            return no;
        }


        /// <summary>
        /// Same next-id calculation as for customers, applied to car_tools: an empty table gives 1
        /// and a highest id of 9 gives 10. Exceptions are not caught here and pass to the caller.
        /// </summary>
        public int GET_MAX_ID_CAR_TOOL()
        {
            int no = 0;

            string sql = @"SELECT   ISNULL(MAX (id),0)+1 EXIST
                    FROM car_tools";

            using (SqlConnection Connection = new SqlConnection(LMS.strConn))
            {
                Connection.Open();

                using (SqlCommand sqlCommand = new SqlCommand(sql, Connection))
                {
                    no = int.Parse(sqlCommand.ExecuteScalar().ToString());
                }
                myConnection.GetLMRClose();
                return no;
            }
        }

        #endregion




        #region "GET CAR_TOOL AND CUSTOMERS"

        /// <summary>
        /// Returns a DataSet whose first table holds the car tool with the given id, with no rows
        /// when none matches. The query has no Status filter.
        /// </summary>
        [WebMethod(Description = "GET_CAR_TOOL")]
        public DataSet GET_CAR_TOOL_BY_ID(string id)
        {
            DataSet dds = new DataSet();

            try
            {
                // The command runs on the connection from myConnection.GetLMR().
                // SqlDataAdapter.Fill opens that connection if it is closed and returns it to its
                // earlier state afterwards.
                using (SqlCommand command = new SqlCommand("SELECT  id, l1name, l2name FROM car_tools WHERE id=@id ORDER BY id", myConnection.GetLMR()))
                {

                    command.CommandType = CommandType.Text;
                    SqlDataAdapter dAdapter = new SqlDataAdapter(command);


                    // Adding the parameter after the adapter is built still works, because the
                    // adapter keeps a reference to this command and reads its parameters only when
                    // Fill runs.
                    command.Parameters.AddWithValue("id", id);

                    dds = new DataSet();
                    // Fill adds one table, named "Table" by default, to the fresh DataSet. If the
                    // query returns no rows, the table is still created with its columns but holds
                    // no rows.
                    dAdapter.Fill(dds);
                    command.Dispose();
                    dAdapter.Dispose();

                }
                myConnection.GetLMRClose();

            }
            catch (Exception el)
            {
                // The exception is written to the console and dds is returned as it stands. A
                // failure when opening or executing leaves it without tables, so callers should
                // check Tables.Count before reading Tables[0].
                Console.WriteLine(el.Message);
            }
            finally
            {
                // Calls GetLMRClose on every path, including after an exception from GetLMR or
                // Fill.
                myConnection.GetLMRClose();
            }

            return dds;
        }


        /// <summary>
        /// Lists every car tool by ascending id. Unlike the other lists, car_tools is read without
        /// a Status filter.
        /// </summary>
        [WebMethod(Description = "GET_CAR_TOOL")]
        public DataSet GET_CAR_TOOL()
        {
            DataSet dds = new DataSet();

            try
            {
                using (SqlCommand command = new SqlCommand("SELECT  id, l1name, l2name FROM car_tools ORDER BY id", myConnection.GetLMR()))
                {

                    command.CommandType = CommandType.Text;
                    SqlDataAdapter dAdapter = new SqlDataAdapter(command);


                    dds = new DataSet();
                    dAdapter.Fill(dds);
                    command.Dispose();
                    dAdapter.Dispose();

                }
                myConnection.GetLMRClose();

            }
            catch (Exception el)
            {
                Console.WriteLine(el.Message);
            }
            finally
            {
                myConnection.GetLMRClose();
            }

            return dds;
        }


         /// <summary>
         /// Returns every stored column of one customer, including Email, which the insert and
         /// update methods never write. Status is not checked, so soft-deleted customers are still
         /// returned.
         /// </summary>
         [WebMethod(Description = "GET_CUSTOMER_BY_ID")]
        public DataSet GET_CUSTOMER_BY_ID(string id)
        {
            DataSet dds = new DataSet();

            try
            {
                using (SqlCommand command = new SqlCommand("SELECT  id, l1name, l2name,contact_info, Vat_No, Address, Contact_No, Contact_Name,Email,Building_No,Street_Name,District,City,Country,Postal_Code,Additional_No,Other_Buyer_Id FROM customers where id=@id ORDER BY id", myConnection.GetLMR()))
                {

                    command.CommandType = CommandType.Text;
                    SqlDataAdapter dAdapter = new SqlDataAdapter(command);


                    command.Parameters.AddWithValue("id", id);

                    dds = new DataSet();
                    dAdapter.Fill(dds);
                    command.Dispose();
                    dAdapter.Dispose();

                }
                myConnection.GetLMRClose();

            }
            catch (Exception el)
            {
                Console.WriteLine(el.Message);
            }
            finally
            {
                myConnection.GetLMRClose();
            }

            return dds;
        }



        /// <summary>
        /// Lists the active customers for a picker or grid. The result is an empty table when none
        /// have Status=1, and a DataSet without tables when the query fails.
        /// </summary>
        [WebMethod(Description = "GET_CUSTOMER")]
        public DataSet GET_CUSTOMER()
        {
            DataSet dds = new DataSet();

            try
            {
                // Status=1 limits the list to active rows. Ordering by id descending puts the
                // highest ids first: ids 3, 7 and 41 come back as 41, 7, 3.
                using (SqlCommand command = new SqlCommand("SELECT  id, l1name, l2name,contact_info, Vat_No, Address, Contact_No, Contact_Name,Email,Building_No,Street_Name,District,City,Country,Postal_Code,Additional_No,Other_Buyer_Id FROM customers WHERE Status=1 ORDER BY id desc", myConnection.GetLMR()))
                {

                    command.CommandType = CommandType.Text;
                    SqlDataAdapter dAdapter = new SqlDataAdapter(command);


                    dds = new DataSet();
                    dAdapter.Fill(dds);
                    command.Dispose();
                    dAdapter.Dispose();

                }
                myConnection.GetLMRClose();

            }
            catch (Exception el)
            {
                Console.WriteLine(el.Message);
            }
            finally
            {
                myConnection.GetLMRClose();
            }

            return dds;
        }


        #endregion


        #region "GET AND INSERT ,UPDATE VEHICLE BRNAD"

        /// <summary>
        /// Inserts a vehicle brand and returns 1 on success. There is no try/catch, so errors from
        /// the next-id query or the insert reach the SOAP caller as faults.
        /// </summary>
        [WebMethod(Description = "INSERT_VEHICLE_BRAND")]
        public int INSERT_VEHICLE_BRAND(string l1name, string l2name)
        {
            int no = 0;
            GET_MAX_ID_VEHICLE_BRAND();
            string Sql = @"INSERT INTO vehicle_brand(  l1name, l2name)
                        VALUES(  @l1name, @l2name)";

            using (SqlConnection Connection = new SqlConnection(LMS.strConn))
            {
                Connection.Open();
                using (SqlCommand sqlCommand = new SqlCommand(Sql, Connection))
                {
                    sqlCommand.Parameters.AddWithValue("l1name", l1name);
                    sqlCommand.Parameters.AddWithValue("l2name", l2name);
                    no = sqlCommand.ExecuteNonQuery();
                }
                myConnection.GetLMRClose();
                return no;
            }
        }


        /// <summary>
        /// Renames the brand with the given id. Returns 0 when no row matches. Models that refer to
        /// this brand through veh_brand show the new l1name on their next GET_VEHICLE_MODEL call,
        /// because that query joins at read time.
        /// </summary>
        [WebMethod(Description = "UPDATE_VEHICLE_BRAND")]
        public int UPDATE_VEHICLE_BRAND(string id, string l1name, string l2name)
        {
            int no = 0;


            string Sql = @"UPDATE vehicle_brand  set l1name=@l1name, l2name=@l2name WHERE id=@id";

            using (SqlConnection Connection = new SqlConnection(LMS.strConn))
            {
                Connection.Open();
                using (SqlCommand sqlCommand = new SqlCommand(Sql, Connection))
                {
                    sqlCommand.Parameters.AddWithValue("id", id);
                    sqlCommand.Parameters.AddWithValue("l1name", l1name);
                    sqlCommand.Parameters.AddWithValue("l2name", l2name);
                    no = sqlCommand.ExecuteNonQuery();
                }
                myConnection.GetLMRClose();
                return no;
            }
        }



        /// <summary>
        /// Writes Status on a brand. Only rows with Status=1 appear in GET_VEHICLE_BRAND, but the
        /// model queries join brands without checking Status, so a hidden brand's name still shows
        /// beside its models.
        /// </summary>
        [WebMethod(Description = "UPDATE_CUSTOMER_DELETE_STATUS")]
        public int UPDATE_VEHICLE_BRNAD_DELETE_STATUS(string id, string Status)
        {
            int no = 0;


            string Sql = @"UPDATE vehicle_brand set Status=@Status WHERE id=@id";

            using (SqlConnection Connection = new SqlConnection(LMS.strConn))
            {
                Connection.Open();
                using (SqlCommand sqlCommand = new SqlCommand(Sql, Connection))
                {
                    sqlCommand.Parameters.AddWithValue("id", id);
                    sqlCommand.Parameters.AddWithValue("Status", Status);
                    no = sqlCommand.ExecuteNonQuery();
                }
                myConnection.GetLMRClose();
                return no;
            }
        }

        /// <summary>
        /// Returns one more than the highest vehicle_brand id, or 1 for an empty table. Its
        /// connection is disposed by the using block when the method returns.
        /// </summary>
        public int GET_MAX_ID_VEHICLE_BRAND()
        {
            int no = 0;

            string sql = @"SELECT   ISNULL(MAX (id),0)+1 EXIST
                    FROM vehicle_brand";

            using (SqlConnection Connection = new SqlConnection(LMS.strConn))
            {
                Connection.Open();

                using (SqlCommand sqlCommand = new SqlCommand(sql, Connection))
                {
                    no = int.Parse(sqlCommand.ExecuteScalar().ToString());
                }
                return no;
            }
        }




        /// <summary>
        /// Returns one brand by id, whatever its Status, as the first table of the DataSet. The
        /// table has no rows when the id does not exist.
        /// </summary>
        [WebMethod(Description = "GET_CUSTOMER_BY_ID")]
        public DataSet GET_VEHICLE_BRAND_BY_ID(string id)
        {
            DataSet dds = new DataSet();

            try
            {
                using (SqlCommand command = new SqlCommand("SELECT  id, l1name, l2name FROM vehicle_brand WHERE id=@id ORDER BY id", myConnection.GetLMR()))
                {

                    command.CommandType = CommandType.Text;
                    SqlDataAdapter dAdapter = new SqlDataAdapter(command);


                    command.Parameters.AddWithValue("id", id);

                    dds = new DataSet();
                    dAdapter.Fill(dds);
                    command.Dispose();
                    dAdapter.Dispose();

                }
                myConnection.GetLMRClose();

            }
            catch (Exception el)
            {
                Console.WriteLine(el.Message);
            }
            finally
            {
                myConnection.GetLMRClose();
            }

            return dds;
        }



        /// <summary>
        /// Lists active brands, meaning rows with Status=1, with the highest id first. Brands given
        /// any other Status are left out.
        /// </summary>
        [WebMethod(Description = "GET_VEHICLE_BRAND")]
        public DataSet GET_VEHICLE_BRAND()
        {
            DataSet dds = new DataSet();

            try
            {
                using (SqlCommand command = new SqlCommand("SELECT  id, l1name, l2name FROM vehicle_brand WHERE Status=1 ORDER BY id desc", myConnection.GetLMR()))
                {

                    command.CommandType = CommandType.Text;
                    SqlDataAdapter dAdapter = new SqlDataAdapter(command);


                    dds = new DataSet();
                    dAdapter.Fill(dds);
                    command.Dispose();
                    dAdapter.Dispose();

                }
                myConnection.GetLMRClose();

            }
            catch (Exception el)
            {
                Console.WriteLine(el.Message);
            }
            finally
            {
                myConnection.GetLMRClose();
            }

            return dds;
        }



        #endregion


        #region "GET AND INSERT ,UPDATE VEHICLE MODLE"

        /// <summary>
        /// Inserts a model linked to a brand through veh_brand, which GET_VEHICLE_MODEL joins to
        /// vehicle_brand.id. If veh_brand matches no brand row, the insert may still succeed but
        /// the model will not appear in that list, because it uses an inner join.
        /// </summary>
        [WebMethod(Description = "INSERT_VEHICLE_MODEL")]
        public int INSERT_VEHICLE_MODEL(string l1name, string l2name,string veh_brand)
        {
            int no = 0;
            GET_MAX_ID_VEHICLE_MODEL();
            string Sql = @"INSERT INTO vehicle_model(  l1name, l2name,veh_brand)
                        VALUES( @l1name, @l2name,@veh_brand)";

            using (SqlConnection Connection = new SqlConnection(LMS.strConn))
            {
                Connection.Open();
                using (SqlCommand sqlCommand = new SqlCommand(Sql, Connection))
                {
                    // Names written with the @ prefix are treated the same as the bare names used
                    // elsewhere, so either form matches @veh_brand in the SQL.
                    sqlCommand.Parameters.AddWithValue("@veh_brand", veh_brand);
                    sqlCommand.Parameters.AddWithValue("@l1name", l1name);
                    sqlCommand.Parameters.AddWithValue("@l2name", l2name);
                    no = sqlCommand.ExecuteNonQuery();
                }
                myConnection.GetLMRClose();
                return no;
            }
        }


        /// <summary>
        /// Replaces both names and the brand link of the model with the given id. Moving a model to
        /// another brand changes which GET_VEHICLE_MODEL_BY_BRAND result it appears in. Returns 0
        /// when no row matches.
        /// </summary>
        [WebMethod(Description = "UPDATE_VEHICLE_MODEL")]
        public int UPDATE_VEHICLE_MODEL(string id, string l1name, string l2name,string veh_brand)
        {
            int no = 0;


            string Sql = @"UPDATE vehicle_model set l1name=@l1name, l2name=@l2name,veh_brand=@veh_brand WHERE id=@id";

            using (SqlConnection Connection = new SqlConnection(LMS.strConn))
            {
                Connection.Open();
                using (SqlCommand sqlCommand = new SqlCommand(Sql, Connection))
                {
                    sqlCommand.Parameters.AddWithValue("id", id);
                    sqlCommand.Parameters.AddWithValue("l1name", l1name);
                    sqlCommand.Parameters.AddWithValue("l2name", l2name);
                    sqlCommand.Parameters.AddWithValue("@veh_brand", veh_brand);
                    no = sqlCommand.ExecuteNonQuery();
                }
                myConnection.GetLMRClose();
                return no;
            }
        }



        /// <summary>
        /// Writes Status on a model. GET_VEHICLE_MODEL shows only Status=1 models, but
        /// GET_VEHICLE_MODEL_BY_BRAND and GET_VEHICLE_MODEL_BY_ID ignore Status.
        /// </summary>
        [WebMethod(Description = "UPDATE_CUSTOMER_DELETE_STATUS")]
        public int UPDATE_VEHICLE_MODEL_DELETE_STATUS(string id, string Status)
        {
            int no = 0;


            string Sql = @"UPDATE vehicle_model set Status=@Status WHERE id=@id";

            using (SqlConnection Connection = new SqlConnection(LMS.strConn))
            {
                Connection.Open();
                using (SqlCommand sqlCommand = new SqlCommand(Sql, Connection))
                {
                    sqlCommand.Parameters.AddWithValue("id", id);
                    sqlCommand.Parameters.AddWithValue("Status", Status);
                    no = sqlCommand.ExecuteNonQuery();
                }
                myConnection.GetLMRClose();
                return no;
            }
        }

        /// <summary>
        /// Returns one more than the highest vehicle_model id, or 1 when the table is empty.
        /// Exceptions are not caught here.
        /// </summary>
        public int GET_MAX_ID_VEHICLE_MODEL()
        {
            int no = 0;

            string sql = @"SELECT   ISNULL(MAX (id),0)+1 EXIST
                    FROM vehicle_model";

            using (SqlConnection Connection = new SqlConnection(LMS.strConn))
            {
                Connection.Open();

                using (SqlCommand sqlCommand = new SqlCommand(sql, Connection))
                {
                    no = int.Parse(sqlCommand.ExecuteScalar().ToString());
                }
                myConnection.GetLMRClose();
                return no;
            }
        }




        /// <summary>
        /// Returns the id and names of one model without its veh_brand or brand name, because this
        /// query reads vehicle_model alone with no join.
        /// </summary>
        [WebMethod(Description = "GET_VEHICLE_MODEL_BY_ID")]
        public DataSet GET_VEHICLE_MODEL_BY_ID(string id)
        {
            DataSet dds = new DataSet();

            try
            {
                using (SqlCommand command = new SqlCommand("SELECT  id, l1name, l2name FROM vehicle_model WHERE id=@id ORDER BY id", myConnection.GetLMR()))
                {

                    command.CommandType = CommandType.Text;
                    SqlDataAdapter dAdapter = new SqlDataAdapter(command);


                    command.Parameters.AddWithValue("id", id);

                    dds = new DataSet();
                    dAdapter.Fill(dds);
                    command.Dispose();
                    dAdapter.Dispose();

                }
                myConnection.GetLMRClose();

            }
            catch (Exception el)
            {
                Console.WriteLine(el.Message);
            }
            finally
            {
                myConnection.GetLMRClose();
            }

            return dds;
        }



        /// <summary>
        /// Lists active models with their brand's l1name as VEHICLE_BRAND_DESC and the raw
        /// veh_brand id, highest model id first.
        /// </summary>
        [WebMethod(Description = "GET_VEHICLE_MODEL")]
        public DataSet GET_VEHICLE_MODEL()
        {
            DataSet dds = new DataSet();

            try
            {
                // The inner join keeps only models whose veh_brand matches an existing brand id.
                // For example, a model with veh_brand 5 is dropped when no brand row has id 5. The
                // Status filter applies to the model only, not to the brand.
                using (SqlCommand command = new SqlCommand("SELECT  m.id, m.l1name, m.l2name,b.l1name VEHICLE_BRAND_DESC,m.veh_brand FROM dbo.vehicle_model as m inner join vehicle_brand as b on m.veh_brand=b.id WHERE  m.Status=1 ORDER BY id desc", myConnection.GetLMR()))
                {

                    command.CommandType = CommandType.Text;
                    SqlDataAdapter dAdapter = new SqlDataAdapter(command);


                    dds = new DataSet();
                    dAdapter.Fill(dds);
                    dAdapter.Dispose();

                }
                myConnection.GetLMRClose();

            }
            catch (Exception el)
            {
                Console.WriteLine(el.Message);
            }
            finally
            {
                myConnection.GetLMRClose();
            }

            return dds;
        }



        /// <summary>
        /// Returns the models of one brand with that brand's name, ordered by ascending id. The
        /// veh_brand column is not returned because every row shares the value passed in.
        /// </summary>
        [WebMethod(Description = "GET_VEHICLE_MODEL")]
        public DataSet GET_VEHICLE_MODEL_BY_BRAND(string veh_brand)
        {
            DataSet dds = new DataSet();

            try
            {
                // There is no Status filter, so models hidden through
                // UPDATE_VEHICLE_MODEL_DELETE_STATUS still appear in this per-brand list.
                using (SqlCommand command = new SqlCommand("SELECT  m.id, m.l1name, m.l2name,b.l1name VEHICLE_BRAND_DESC FROM dbo.vehicle_model as m inner join vehicle_brand as b on m.veh_brand=b.id WHERE  m.veh_brand=@veh_brand ORDER BY id", myConnection.GetLMR()))
                {

                    command.CommandType = CommandType.Text;
                    SqlDataAdapter dAdapter = new SqlDataAdapter(command);


                    command.Parameters.AddWithValue("veh_brand", veh_brand);

                    dds = new DataSet();
                    dAdapter.Fill(dds);
                    dAdapter.Dispose();

                }
                myConnection.GetLMRClose();

            }
            catch (Exception el)
            {
                Console.WriteLine(el.Message);
            }
            finally
            {
                myConnection.GetLMRClose();
            }

            return dds;
        }
        #endregion


        #region "GET AND INSERT ,UPDATE LOCATION"

        /// <summary>
        /// Inserts a location with its two names and returns 1 on success. The next-id query runs
        /// first on its own connection, and errors from either step are not caught.
        /// </summary>
        [WebMethod(Description = "INSERT_LOCATION")]
        public int INSERT_LOCATION(string l1name, string l2name)
        {
            int no = 0;
            GET_MAX_ID_LOCATION();
            string Sql = @"INSERT INTO locations(  l1name, l2name)
                        VALUES( @l1name, @l2name)";

            using (SqlConnection Connection = new SqlConnection(LMS.strConn))
            {
                Connection.Open();
                using (SqlCommand sqlCommand = new SqlCommand(Sql, Connection))
                {
                    sqlCommand.Parameters.AddWithValue("l1name", l1name);
                    sqlCommand.Parameters.AddWithValue("l2name", l2name);
                    no = sqlCommand.ExecuteNonQuery();
                }
                myConnection.GetLMRClose();
                return no;
            }
        }


        /// <summary>
        /// Renames the location with the given id and returns the number of rows changed, 0 when
        /// the id is unknown.
        /// </summary>
        [WebMethod(Description = "UPDATE_LOCATION")]
        public int UPDATE_LOCATION(string id, string l1name, string l2name)
        {
            int no = 0;


            string Sql = @"UPDATE locations set l1name=@l1name, l2name=@l2name WHERE id=@id";

            using (SqlConnection Connection = new SqlConnection(LMS.strConn))
            {
                Connection.Open();
                using (SqlCommand sqlCommand = new SqlCommand(Sql, Connection))
                {
                    sqlCommand.Parameters.AddWithValue("id", id);
                    sqlCommand.Parameters.AddWithValue("l1name", l1name);
                    sqlCommand.Parameters.AddWithValue("l2name", l2name);
                    no = sqlCommand.ExecuteNonQuery();
                }
                myConnection.GetLMRClose();
                return no;
            }
        }



        /// <summary>
        /// Writes Status on a location. GET_LOCATION lists only rows whose Status is 1, while
        /// GET_LOCATION_BY_ID ignores Status.
        /// </summary>
        [WebMethod(Description = "UPDATE_CUSTOMER_DELETE_STATUS")]
        public int UPDATE_LOCATION_DELETE_STATUS(string id, string Status)
        {
            int no = 0;


            string Sql = @"UPDATE locations set Status=@Status WHERE id=@id";

            using (SqlConnection Connection = new SqlConnection(LMS.strConn))
            {
                Connection.Open();
                using (SqlCommand sqlCommand = new SqlCommand(Sql, Connection))
                {
                    sqlCommand.Parameters.AddWithValue("id", id);
                    sqlCommand.Parameters.AddWithValue("Status", Status);
                    no = sqlCommand.ExecuteNonQuery();
                }
                myConnection.GetLMRClose();
                return no;
            }
        }

        /// <summary>
        /// Returns one more than the highest locations id: 1 for an empty table, and 13 when the
        /// highest id is 12.
        /// </summary>
        public int GET_MAX_ID_LOCATION()
        {
            int no = 0;

            string sql = @"SELECT   ISNULL(MAX (id),0)+1 EXIST
                    FROM locations";

            using (SqlConnection Connection = new SqlConnection(LMS.strConn))
            {
                Connection.Open();

                using (SqlCommand sqlCommand = new SqlCommand(sql, Connection))
                {
                    no = int.Parse(sqlCommand.ExecuteScalar().ToString());
                }
                myConnection.GetLMRClose();
                return no;
            }
        }

       

        /// <summary>
        /// Returns one location by id, whatever its Status, as the first table of the DataSet, with
        /// no rows when the id is absent.
        /// </summary>
        [WebMethod(Description = "GET_LOCATION_BY_ID")]
        public DataSet GET_LOCATION_BY_ID(string id)
        {
            DataSet dds = new DataSet();

            try
            {
                using (SqlCommand command = new SqlCommand("SELECT  id, l1name, l2name FROM locations WHERE id=@id ORDER BY id", myConnection.GetLMR()))
                {

                    command.CommandType = CommandType.Text;
                    SqlDataAdapter dAdapter = new SqlDataAdapter(command);


                    command.Parameters.AddWithValue("id", id);

                    dds = new DataSet();
                    dAdapter.Fill(dds);
                    command.Dispose();
                    dAdapter.Dispose();

                }
                myConnection.GetLMRClose();

            }
            catch (Exception el)
            {
                Console.WriteLine(el.Message);
            }
            finally
            {
                myConnection.GetLMRClose();
            }

            return dds;
        }



        /// <summary>
        /// Lists active locations with the highest id first, reading the table through its dbo
        /// schema name. On failure the error is written to the console and a DataSet without tables
        /// is returned.
        /// </summary>
        [WebMethod(Description = "GET_LOCATION")]
        public DataSet GET_LOCATION()
        {
            DataSet dds = new DataSet();

            try
            {
                using (SqlCommand command = new SqlCommand("SELECT  id, l1name, l2name FROM  dbo.locations WHERE Status=1 ORDER BY id desc", myConnection.GetLMR()))
                {

                    command.CommandType = CommandType.Text;
                    SqlDataAdapter dAdapter = new SqlDataAdapter(command);


                    dds = new DataSet();
                    dAdapter.Fill(dds);
                    dAdapter.Dispose();

                }
                myConnection.GetLMRClose();

            }
            catch (Exception el)
            {
                Console.WriteLine(el.Message);
            }
            finally
            {
                myConnection.GetLMRClose();
            }

            return dds;
        }
        #endregion

    }
}
