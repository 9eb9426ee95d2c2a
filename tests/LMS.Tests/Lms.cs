/*
 * Helpers shared by all the test classes. They post form fields to the LMS web service and parse
 * its XML answer into text, numbers or DataSet rows. They also build field sets for customers,
 * insurers, vehicle entries, quotations and approvals, decode QR code PNGs, and read single values
 * straight from the database. Call is the one path to the service: Text, Number, Rows and the New*
 * helpers all go through it. A failed HTTP status therefore fails the calling test, with the
 * method name and the response body as its message.
 */
using System.Buffers.Binary;
using System.Data.SqlClient;
using System.Globalization;
using System.IO.Compression;
using System.Text;
using System.Xml.Linq;
using Xunit;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

// The tests share one database, and some of them count what the whole database holds.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LMS.Tests;

// Calls LMS.asmx as a front end does: a form post to LMS.asmx/<web method>, answered in XML.
static class Lms
{
    /// <summary>
    /// One client serves the whole run. Its base address comes from LMS_URL when that is set,
    /// otherwise from the local default, and every request path is relative to it.
    /// </summary>
    static readonly HttpClient Http = new()
    {
        BaseAddress = new Uri(Environment.GetEnvironmentVariable("LMS_URL") ?? "http://127.0.0.1:8090/"),
        Timeout = TimeSpan.FromMinutes(2)
    };

    /// <summary>
    /// Local date in yyyy-MM-dd form, used both as a field value and as the expected prefix of
    /// dates the service returns.
    /// </summary>
    public static string Today => DateTime.Now.ToString("yyyy-MM-dd");

    // A name that no other test uses.
    public static string Unique(string prefix) => prefix + " " + Guid.NewGuid().ToString("N")[..8];

    // Each object's properties are form fields; a later object's field replaces an earlier one's.
    public static XElement Call(string method, params object[] fields)
    {
        // Property names become field names exactly as written, so anonymous types must use the
        // web method's parameter names. Values are formatted with the invariant culture, so 1.5m
        // posts as 1.5, and a null posts as an empty string. Call("X", new { id = 1 }, new { id =
        // 2 }) posts id=2.
        var form = new Dictionary<string, string>();
        foreach (object f in fields)
            foreach (var p in f.GetType().GetProperties())
                form[p.Name] = Convert.ToString(p.GetValue(f), CultureInfo.InvariantCulture) ?? "";
        // .Result blocks until the response arrives, because the test methods are synchronous.
        HttpResponseMessage response = Http.PostAsync("LMS.asmx/" + method, new FormUrlEncodedContent(form)).Result;
        string body = response.Content.ReadAsStringAsync().Result;
        Assert.True(response.IsSuccessStatusCode, $"{method}: {body}");
        // The root element holds either the returned scalar or the serialized DataSet.
        return XElement.Parse(body);
    }

    /// <summary>
    /// Value joins all the text under the root, so for a scalar answer it is the returned value
    /// itself.
    /// </summary>
    public static string Text(string method, params object[] fields) => Call(method, fields).Value;

    /// <summary>
    /// long.Parse throws on an empty or non-numeric answer, which fails the test.
    /// </summary>
    public static long Number(string method, params object[] fields) => long.Parse(Text(method, fields));

    // The rows of the first table of a returned DataSet; a NULL column is left out of its row.
    public static List<Dictionary<string, string>> Rows(string method, params object[] fields) =>
        Call(method, fields).Descendants("NewDataSet").Elements("Table")
            .Select(row => row.Elements().ToDictionary(c => c.Name.LocalName, c => c.Value)).ToList();

    /// <summary>
    /// Field set for INSERT_CUSTOMER and UPDATE_CUSTOMER. Only l2name and City vary, so tests find
    /// the row by its unique l2name.
    /// </summary>
    public static object Customer(string l2name, string City = "Riyadh") => new
    {
        l1name = "عميل", l2name, contact_info = "info", Vat_No = "310000000000003", Address = "Olaya", Contact_No = "0500000000",
        Contact_Name = "Ali", Building_No = "12", Street_Name = "King Fahd", District = "Olaya", City, Country = "SA",
        Postal_Code = "12211", Additional_No = "1234", Other_Buyer_Id = "700"
    };

    // A new customer, its id.
    public static string NewCustomer(string l2name)
    {
        // The insert's answer is ignored here; the id is taken from the listing instead.
        Number("INSERT_CUSTOMER", Customer(l2name));
        // First throws if no listed customer has this l2name. Because names are unique, the first
        // match is the new row.
        return Rows("GET_CUSTOMER").First(r => r["l2name"] == l2name)["id"];
    }

    /// <summary>
    /// Username and Password are parameters so tests can check sign-in and username clashes between
    /// two insurers.
    /// </summary>
    public static object Insurance(string l2name, string Username, string Password) => new
    {
        l1name = "تأمين", l2name, VAT_NO = "300000000000099", Eaddress = "Riyadh", Aaddress = "الرياض", Mobile = "0110000001",
        Email = "claims@insurer.example", Username, Password, Building_No = "1", Street_Name = "Olaya", District = "Olaya",
        City = "Riyadh", Country = "SA", Postal_Code = "12211", Additional_No = "1", Other_Buyer_Id = "1"
    };

    /// <summary>
    /// entry_no and Expected_delivery_date are sent empty. The chassis and claim numbers are built
    /// from the plate, so plate "QT x" gives CH-QT x and CL-QT x.
    /// </summary>
    public static object Entry(string plate, string status = "1") => new
    {
        entry_no = "", entry_date = Today, veh_brand_code = "1", veh_model_code = "1", veh_year = "2022",
        chassis_no = "CH-" + plate, arrival_date = Today, location_code = "1", ins_comp_code = "1", cus_code = "1",
        status, status_date = Today, plate_no = plate, CreatedBy = "admin", Contact_no = "0500000001",
        car_tools = "jack", claim_number = "CL-" + plate, damage_details = "front bumper", sms_lang = "en",
        Expected_delivery_date = ""
    };

    // A vehicle entry, its number.
    public static long NewEntry(string plate, string status = "1") => Number("INSERT_VEHICLE_ENTRY", Entry(plate, status));

    /// <summary>
    /// Assert.Single fails unless exactly one row comes back for the entry number.
    /// </summary>
    public static Dictionary<string, string> EntryDetails(long entry_no) =>
        Assert.Single(Rows("GET_VEHICLE_ENTRY_DETAILS_ENTRY_NO", new { entry_no }));

    /// <summary>
    /// quot_no is empty on insert. Labour and spare parts can be overridden so update tests can
    /// read changed values back.
    /// </summary>
    public static object Quotation(long veh_entry_no, string labour = "300", string spare_parts = "700") => new
    {
        quot_no = "", quot_date = Today, quot_company = "1", veh_entry_no, discount = "0", description = "repair",
        part_no = "", qty = "1", price = "1000", estimate_fees = "50", labour, spare_parts, lump_sum = "0",
        overall_discount = "0", repair_duration = "3 days", Other_Amount = "0", created_by = "admin"
    };

    /// <summary>
    /// quot_no is a string, so callers pass quot.ToString(). net_amount can be overridden, and the
    /// update test reads its new value back.
    /// </summary>
    public static object Approval(string quot_no, long veh_entry_no, string net_amount = "1150") => new
    {
        Spare_Parts = "700", Labour = "300", quot_no, Other_Amount = "0", excess_deductible = "0", overall_discount = "0",
        lump_sum = "0", estimate_fees = "0", discount = "0", veh_entry_no, net_amount, Created_By = "admin",
        depreciation = "0", deduct_aftervat = "0", gross_amount = "1000"
    };

    // The ZATCA TLV fields (tag -> text) of a QR code PNG.
    public static Dictionary<int, string> QrFields(byte[] png)
    {
        // The PNG is decoded here into 24-bit RGB rows, which RGBLuminanceSource takes as RGB24.
        var (width, height, rgb) = ReadPng(png);
        var source = new RGBLuminanceSource(rgb, width, height, RGBLuminanceSource.BitmapFormat.RGB24);
        // HybridBinarizer thresholds the luminance. decode throws if it finds no QR code, which
        // fails the test.
        Result result = new QRCodeReader().decode(new BinaryBitmap(new HybridBinarizer(source)));
        // The QR text is the Base64 form of the TLV bytes.
        byte[] tlv = Convert.FromBase64String(result.Text);
        var fields = new Dictionary<int, string>();
        // Each field is one tag byte, one length byte, then that many UTF-8 bytes, so the index
        // advances by 2 plus the length. For example, 01 03 'a' 'b' 'c' gives tag 1 = abc, and the
        // next field starts at index 5. A repeated tag keeps its last value, and a single length
        // byte caps each value at 255 bytes.
        for (int i = 0; i < tlv.Length; i += 2 + tlv[i + 1])
            fields[tlv[i]] = Encoding.UTF8.GetString(tlv, i + 2, tlv[i + 1]);
        return fields;
    }

    // The pixels of an 8-bit RGB PNG, as the service's System.Drawing writes it.
    static (int, int, byte[]) ReadPng(byte[] png)
    {
        // Width and height sit at bytes 16 and 20: after the 8-byte signature come the IHDR
        // chunk's 4-byte length and 4-byte type.
        int width = BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(16)), height = BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(20));
        // Bytes 24 and 25 are bit depth and color type. Only 8-bit truecolor without alpha (type
        // 2) is accepted, giving three bytes per pixel.
        Assert.Equal((8, 2), (png[24], png[25]));
        var data = new MemoryStream();
        // Each chunk is 4 length bytes, 4 type bytes, its data and a 4-byte CRC, hence the step of
        // 12 plus length. IDAT data is joined because the compressed stream may span several
        // chunks.
        for (int pos = 8, length; pos < png.Length; pos += 12 + length)
        {
            length = BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(pos));
            if (Encoding.ASCII.GetString(png, pos + 4, 4) == "IDAT") data.Write(png, pos + 8, length);
        }
        var raw = new MemoryStream();
        // ZLibStream reads the zlib wrapper that PNG puts around its deflate data.
        new ZLibStream(new MemoryStream(data.ToArray()), CompressionMode.Decompress).CopyTo(raw);
        byte[] filtered = raw.ToArray();
        // Each decompressed row is one filter-type byte followed by stride bytes, hence the
        // (stride + 1) row offsets below.
        int stride = width * 3;
        var pixels = new byte[height * stride];
        for (int y = 0; y < height; y++)
            for (int x = 0; x < stride; x++)
            {
                // a, b and c are the already reconstructed bytes to the left (3 bytes back, one
                // pixel), above, and above-left. Outside the image they count as 0.
                int a = x >= 3 ? pixels[y * stride + x - 3] : 0, b = y > 0 ? pixels[(y - 1) * stride + x] : 0;
                int c = x >= 3 && y > 0 ? pixels[(y - 1) * stride + x - 3] : 0, p = a + b - c;
                // The filter type is read per row: 1 Sub, 2 Up, 3 Average, 4 Paeth, and anything
                // else adds nothing. Paeth picks whichever of a, b and c is closest to p = a + b -
                // c, preferring a, then b, on ties. For a=10, b=20, c=15, p is 15 and c is chosen.
                int predictor = filtered[y * (stride + 1)] switch
                {
                    1 => a,
                    2 => b,
                    3 => (a + b) / 2,
                    4 => Math.Abs(p - a) <= Math.Abs(p - b) && Math.Abs(p - a) <= Math.Abs(p - c) ? a : Math.Abs(p - b) <= Math.Abs(p - c) ? b : c,
                    _ => 0
                };
                // The byte cast wraps the sum modulo 256, so filtered 200 plus predictor 100 gives
                // 44.
                pixels[y * stride + x] = (byte)(filtered[y * (stride + 1) + 1 + x] + predictor);
            }
        return (width, height, pixels);
    }

    // What the service stored where no web method reads it, read through SqlClient from the service's database.
    public static object Query(string sql, object parameter)
    {
        // LMS_DATABASE overrides the local default connection string. Each call opens its own
        // connection, which is disposed when the method returns.
        using var connection = new SqlConnection(Environment.GetEnvironmentVariable("LMS_DATABASE")
            ?? "Data Source=127.0.0.1,1433;Initial Catalog=LMS;User ID=lms;Password=lms;Encrypt=false");
        connection.Open();
        using var command = new SqlCommand(sql, connection);
        // The SQL must name its single parameter @p. AddWithValue infers the SQL type from the
        // .NET value.
        command.Parameters.AddWithValue("@p", parameter);
        // ExecuteScalar returns the first column of the first row, null when there is no row, and
        // DBNull for a SQL NULL.
        return command.ExecuteScalar();
    }
}
