/*
 * Builds an invoice QR image and stores it in the Inv_Image table; each method pairs a lookup
 * procedure with an image library. Each method reads seller, tax number, timestamp, total and tax
 * from a stored procedure keyed by the invoice number. ZATCA_EInvoice encodes these as Base64
 * tag-length-value text, which is rendered as a QR bitmap and written to Inv_Image as a new row or
 * over the existing one. The sixth column returned by the procedure decides between insert and
 * update. Reading and saving use separate connections, so the lookup has finished before the image
 * is generated and stored.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.IO;
using ZXing;
using ZXing.QrCode;
using System.Drawing;
using System.Drawing.Imaging;
using System.Configuration;
using QRCoder;


namespace WS_LMS.CommonClass
{
    /// <summary>
    /// Holds no state; every call opens its own connections from the "connection" string, so an
    /// instance can be created per call.
    /// </summary>
    public class QRCode
    {
        /// <summary>
        /// Reads the details for inv_no through GET_QRCODE_DETAILS, then saves a 250 by 250 PNG
        /// from ZATCA_EInvoice.ToQrCode into Inv_Image. If the procedure returns no rows, the
        /// placeholder values below are encoded and a row is inserted. In that case the timestamp
        /// is DateTime.Now in the current culture's format rather than the fixed pattern.
        /// </summary>
        public void save_QrCode(string inv_no)
        {
            try
            {


                string cnnString = System.Configuration.ConfigurationManager.ConnectionStrings["connection"].ToString();
                string ImageExist = "0";               
                string strsql = "[GET_QRCODE_DETAILS]";

                // Placeholder values, replaced only when the reader returns a row.
                string seller = "Seller Name", taxno = "1234567890", dateTime = System.DateTime.Now.ToString(),
             totAmt = "0", Taxamt = "0";

                using (SqlConnection cnGetString = new SqlConnection(cnnString))
                {
                    cnGetString.Open();
                    SqlCommand cmdSearch = new SqlCommand(strsql, cnGetString);
                    cmdSearch.CommandType = System.Data.CommandType.StoredProcedure;
                    cmdSearch.Parameters.AddWithValue("@INV_no", inv_no);
                    cmdSearch.ExecuteNonQuery();
                    System.Data.SqlClient.SqlDataReader dr = cmdSearch.ExecuteReader();

                    // With several rows, each one overwrites the previous values, so the last row
                    // decides both the encoded fields and ImageExist.
                    while (dr.Read())
                    {
                        seller = dr[0].ToString();
                        taxno = dr[1].ToString();
                        // Formats the timestamp as year-month-day, a literal T, 24-hour time and a
                        // literal Z; the value is not converted to UTC, since the Z is only quoted
                        // text.
                        dateTime = Convert.ToDateTime(dr[2]).ToString("yyyy-MM-dd'T'HH:mm:ss'Z'");
                        totAmt = dr[3].ToString();
                        Taxamt = dr[4].ToString();
                        // A null sixth column leaves ImageExist at "0", which selects the insert
                        // path.
                        if (dr[5] != DBNull.Value)
                        {
                            ImageExist = dr[5].ToString();
                        }
                    }
                    cnGetString.Close();
                }

                using (SqlConnection cnSave = new SqlConnection(cnnString))
                {
                    try
                    {
                        cnSave.Open();
                        // Any text other than "0" after trimming selects the update. The insert
                        // always writes CMP_ID 1 and brn_code 1.
                        if (ImageExist.Trim() == "0")
                        {
                            strsql = "INSERT INTO [Inv_Image] ( [CMP_ID],[brn_code],[invoice_no] ,[photo]  ) values(1,1,@inv_no, @photo)";
                        }
                        else
                        {
                            // Matches every Inv_Image row with this invoice number, whatever its
                            // TRN_TYPE.
                            strsql = "update  [Inv_Image] set [invoice_no]=@inv_no,[photo] = @photo WHERE invoice_no=@inv_no";
                        }

                        SqlCommand cmdSave = new SqlCommand(strsql, cnSave);


                        // The PNG is written into this stream, which is rewound to position 0 and
                        // copied into an array of its full length for the @photo parameter.
                        // Without the rewind, Read would start at the end and copy nothing into
                        // the array.
                        MemoryStream stream = new MemoryStream();
                        ZATCA_EInvoice codeGenerator = new ZATCA_EInvoice(seller, taxno, dateTime, totAmt, Taxamt);
                        using (Bitmap qrImage = codeGenerator.ToQrCode())
                            qrImage.Save(stream, ImageFormat.Png);
                        byte[] arrImage = new byte[stream.Length];
                        stream.Position = 0;
                        stream.Read(arrImage, 0, arrImage.Length);
                        cmdSave.Parameters.AddWithValue("@photo", arrImage);
                        // A null invoice number is stored as an empty string.
                        cmdSave.Parameters.AddWithValue("@inv_no", inv_no ?? "");
                        cmdSave.ExecuteNonQuery();
                        cnSave.Close();
                    }
                    catch (Exception)
                    {
                        // Rethrows unchanged, so callers see the original database or drawing
                        // exception with its stack.
                        throw;
                    }
                }

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Same flow as save_QrCode, but it reads GET_MANUAL_QRCODE_DETAILS and writes rows marked
        /// TRN_TYPE 2. These images sit beside the others in Inv_Image under the same invoice
        /// numbers.
        /// </summary>
        public void save_Manual_QrCode(string inv_no)
        {
            try
            {


                string cnnString = System.Configuration.ConfigurationManager.ConnectionStrings["connection"].ToString();
                string ImageExist = "0";
                string strsql = "[GET_MANUAL_QRCODE_DETAILS]";

                string seller = "Seller Name", taxno = "1234567890", dateTime = System.DateTime.Now.ToString(),
                         totAmt = "0", Taxamt = "0";

                using (SqlConnection cnGetString = new SqlConnection(cnnString))
                {
                    cnGetString.Open();
                    SqlCommand cmdSearch = new SqlCommand(strsql, cnGetString);
                    cmdSearch.CommandType = System.Data.CommandType.StoredProcedure;
                    cmdSearch.Parameters.AddWithValue("@INV_no", inv_no);
                    cmdSearch.ExecuteNonQuery();
                    System.Data.SqlClient.SqlDataReader dr = cmdSearch.ExecuteReader();

                    while (dr.Read())
                    {
                        seller = dr[0].ToString();
                        taxno = dr[1].ToString();
                        dateTime = Convert.ToDateTime(dr[2]).ToString("yyyy-MM-dd'T'HH:mm:ss'Z'");
                        totAmt = dr[3].ToString();
                        Taxamt = dr[4].ToString();
                        if (dr[5] != DBNull.Value)
                        {
                            ImageExist = dr[5].ToString();
                        }
                    }
                    cnGetString.Close();
                }

                using (SqlConnection cnSave = new SqlConnection(cnnString))
                {
                    try
                    {
                        cnSave.Open();
                        if (ImageExist.Trim() == "0")
                        {
                            // TRN_TYPE 2 tags the row; the matching update below touches only rows
                            // carrying that tag.
                            strsql = "INSERT INTO [Inv_Image] ( [CMP_ID],[brn_code],[TRN_TYPE],[invoice_no] ,[photo]  ) values(1,1,2,@inv_no, @photo)";
                        }
                        else
                        {
                            strsql = "update  [Inv_Image] set [invoice_no]=@inv_no,[photo] = @photo WHERE TRN_TYPE=2 AND  invoice_no=@inv_no";
                        }

                        SqlCommand cmdSave = new SqlCommand(strsql, cnSave);


                        MemoryStream stream = new MemoryStream();
                        ZATCA_EInvoice codeGenerator = new ZATCA_EInvoice(seller, taxno, dateTime, totAmt, Taxamt);
                        using (Bitmap qrImage = codeGenerator.ToQrCode())
                            qrImage.Save(stream, ImageFormat.Png);
                        byte[] arrImage = new byte[stream.Length];
                        stream.Position = 0;
                        stream.Read(arrImage, 0, arrImage.Length);
                        cmdSave.Parameters.AddWithValue("@photo", arrImage);
                        cmdSave.Parameters.AddWithValue("@inv_no", inv_no ?? "");
                        cmdSave.ExecuteNonQuery();
                        cnSave.Close();
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Encodes with QRCoder instead of ZXing. It builds the Base64 payload while reading,
        /// renders it at error-correction level Q and stores the image as BMP rather than PNG. If
        /// the procedure returns no rows, b64 stays empty and an empty string is what gets encoded.
        /// </summary>
        public void save_QrCode1(string inv_no)
        {
            try
            {
                string cnnString = System.Configuration.ConfigurationManager.ConnectionStrings["connection"].ToString();
                String b64 = "";
                string ImageExist = "0";
                 string strsql = "[GET_QRCODE_DETAILS]";
                using (SqlConnection cnGetString = new SqlConnection(cnnString))
                {
                    try
                    {
                        cnGetString.Open();
                        SqlCommand cmdSearch = new SqlCommand(strsql, cnGetString);
                        cmdSearch.CommandType = System.Data.CommandType.StoredProcedure;
                        cmdSearch.Parameters.AddWithValue("@INV_no", inv_no);
                        cmdSearch.ExecuteNonQuery();
                        System.Data.SqlClient.SqlDataReader dr = cmdSearch.ExecuteReader();
                        try
                        {
                            while (dr.Read())
                            {
                                // Only the last row's payload survives in b64.
                                b64 = new ZATCA_EInvoice(dr[0].ToString(), dr[1].ToString(), Convert.ToDateTime(dr[2]).ToString("yyyy-MM-dd'T'HH:mm:ss'Z'"), dr[3].ToString(), dr[4].ToString()).ToBase64();
                                if (dr[5] != DBNull.Value)
                                {
                                    ImageExist = dr[5].ToString();
                                }
                            }
                        }
                        catch (Exception)
                        {
                            throw;
                        }
                        }
                    catch (SqlException)
                    {
                        throw;
                    }

                }
                using (SqlConnection cnSave = new SqlConnection(cnnString))
                {
                    try
                    {
                        cnSave.Open();
                        if (ImageExist.Trim() == "0")
                        {
                            strsql = "INSERT INTO [Inv_Image] ( [CMP_ID],[brn_code],[invoice_no] ,[photo]  ) values(1,1,@inv_no, @photo)";
                        }
                        else
                        { 
                        strsql = "update  [Inv_Image] set [invoice_no]=@inv_no,[photo] = @photo WHERE invoice_no=@inv_no";
                        }

                        SqlCommand cmdSave = new SqlCommand(strsql, cnSave);

                        MemoryStream mem = new MemoryStream();
                        QRCodeGenerator qrGenerator = new QRCodeGenerator();
                        // Level Q lets about a quarter of the symbol be damaged and still be read,
                        // at the cost of a larger code.
                        QRCodeData qrCodeData = qrGenerator.CreateQrCode(b64, QRCodeGenerator.ECCLevel.Q);
                        QRCoder.QRCode qrCode = new QRCoder.QRCode(qrCodeData);
                        
                        // GetGraphic(5) draws each QR module as a 5 by 5 pixel square. The image
                        // size therefore grows with the payload length instead of being fixed like
                        // the ZXing path.
                        using (System.Drawing.Bitmap qrCodeImage = qrCode.GetGraphic(5))
                            qrCodeImage.Save(mem, ImageFormat.Bmp);

                        byte[] arrImage = new byte[mem.Length];
                        mem.Position = 0;
                        mem.Read(arrImage, 0, arrImage.Length);

                        cmdSave.Parameters.AddWithValue("@photo", arrImage);
                        cmdSave.Parameters.AddWithValue("@inv_no", inv_no ?? "");
                        cmdSave.ExecuteNonQuery();
                }
                    catch (SqlException)
                    {
                        throw;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
