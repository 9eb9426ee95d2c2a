/*
 * Runs the invoicing, QR code, payment, manual invoice and voucher stored procedures through the
 * Lms helpers. Approved builds the entry, quotation and approval chain that the quotation tests
 * start from; each test then checks its own rows by entry, quotation or voucher number. The QR
 * tests decode the stored code into numbered fields and read field 1 as the seller's name, 2 as
 * its VAT number, 3 as a UTC-style timestamp, 4 as the total and 5 as the VAT. Saving a new
 * voucher returns its two numbers joined by "|", and saving an existing one returns an empty
 * string.
 */
using Xunit;
using static LMS.Tests.Lms;

namespace LMS.Tests;

// Invoicing, the e-invoice QR code, payments, manual invoices and vouchers.
public class InvoiceTests
{
    // A vehicle entry with an approved quotation: its entry and quotation numbers.
    static (long, long) Approved(string net_amount = "1150")
    {
        // Each chain has its own unique plate, so tests do not share entries.
        long entry = NewEntry(Unique("IN"));
        long quot = Number("INSERT_QUOTATION_ENTRY", Quotation(entry));
        Number("INSERT_VEHICLE_APPROVAL", Approval(quot.ToString(), entry, net_amount));
        return (entry, quot);
    }

    [Fact]
    public void Invoicing_enters_an_approval_in_the_invoice_register_once()
    {
        var (entry, quot) = Approved("1150");
        // A second approval, so that the update below can be shown to leave other invoices alone.
        var (otherEntry, other) = Approved("500");
        Assert.Equal(1, Number("UPDATE_INVOICE_DATE", new { quot_no = quot, invoice_date = Today, user_id = "cashier" }));
        Assert.Equal(1, Number("UPDATE_INVOICE_DATE", new { quot_no = other, invoice_date = Today, user_id = "cashier" }));
        // Entry type 1 is a quotation invoice; manual invoices are registered under type 2.
        var invoice = Assert.Single(Rows("GET_INVOICE_INTEGRATION_BY_ENTRY_NO", new { entry_No = entry, entry_type = 1 }));
        Assert.Equal((quot.ToString(), 1150m), (invoice["quot_no"], decimal.Parse(invoice["Total"])));

        // Raises the approval's net amount to 2300 with 300 VAT before invoicing again.
        Text("UPDATE_VEHICLE_APPROVAL", Approval(quot.ToString(), entry, "2300"), new { discount_pcnt = "0", vat_percent = "15", vat_amount = "300" });
        // Invoicing a second time updates the one register row: the invoice number stays, and the
        // total and date follow the new values.
        Assert.Equal(1, Number("UPDATE_INVOICE_DATE", new { quot_no = quot, invoice_date = "2030-01-05", user_id = "cashier" }));
        var updated = Assert.Single(Rows("GET_INVOICE_INTEGRATION_BY_ENTRY_NO", new { entry_No = entry, entry_type = 1 }));
        Assert.Equal((invoice["invoice_no"], 2300m), (updated["invoice_no"], decimal.Parse(updated["Total"])));
        Assert.StartsWith("2030-01-05", updated["invoice_date"]);
        var untouched = Assert.Single(Rows("GET_INVOICE_INTEGRATION_BY_ENTRY_NO", new { entry_No = otherEntry, entry_type = 1 }));
        // The first ten characters compare with Today, so Today must be a yyyy-MM-dd date.
        Assert.Equal((500m, Today), (decimal.Parse(untouched["Total"]), untouched["invoice_date"][..10]));

        var details = Assert.Single(Rows("GET_INVOICE_ENTRY_DETAILS_BY_ID", new { quot_no = quot }));
        Assert.Equal((invoice["invoice_no"], "cashier", 2300m), (details["invoice_no"], details["Invoice_By"], decimal.Parse(details["net_amount"])));
        Assert.Contains(Rows("GET_INVOICE_ENTRY_DETAILS"), r => r["quot_no"] == quot.ToString() && r["invoice_no"] == invoice["invoice_no"]);
    }

    /// <summary>
    /// The photo column comes back as base64 text; its bytes are split into fields keyed by number.
    /// </summary>
    static Dictionary<int, string> InvoiceQr(long quot) =>
        QrFields(Convert.FromBase64String(Assert.Single(Rows("GET_INVOICE_ENTRY_DETAILS_BY_ID", new { quot_no = quot }))["photo"]));

    [Fact]
    public void The_invoice_QR_code_carries_the_sellers_and_the_approvals_figures()
    {
        var (entry, quot) = Approved("1150");
        // The seller is the company with the lowest id.
        var seller = Rows("GET_COMPANY").MinBy(r => int.Parse(r["id"]));
        var fields = InvoiceQr(quot);
        // A net of 1150 carries 150 VAT in the code, as in the 2300 and 300 case below.
        Assert.Equal((seller["l1name"], seller["VAT_NO"], 1150m, 150m),
            (fields[1], fields[2], decimal.Parse(fields[4]), decimal.Parse(fields[5])));
        Assert.Matches($@"^{Today}T\d\d:\d\d:\d\dZ$", fields[3]);

        // The figures follow the changed approval without save_QrCode being called.
        Text("UPDATE_VEHICLE_APPROVAL", Approval(quot.ToString(), entry, "2300"), new { discount_pcnt = "0", vat_percent = "15", vat_amount = "300" });
        fields = InvoiceQr(quot);
        Assert.Equal((2300m, 300m), (decimal.Parse(fields[4]), decimal.Parse(fields[5])));

        Number("UPDATE_INVOICE_DATE", new { quot_no = quot, invoice_date = "2030-01-05 10:30:00", user_id = "cashier" });
        // After the invoice date changes, save_QrCode is run, and field 3 then shows that date and
        // time.
        Number("save_QrCode", new { quot_no = quot });
        Assert.Equal("2030-01-05T10:30:00Z", InvoiceQr(quot)[3]);
    }

    /// <summary>
    /// AMOUNT is 500 and TOTAL defaults to 575; the update in the tests passes 1150.
    /// </summary>
    static object Manual(string TRN_TYPE, long ENTRY_NO, string CUSTOMER_ID, string TOTAL = "575") => new
    {
        CUSTOMER_NAME = "Walk-in", CUSTOMER_ADDRESS = "Riyadh", CUSTOMER_VATNO = "310000000000003", DESCRIPTION = "Wheel alignment",
        REMARK = "", AMOUNT = "500", TOTAL, PAYMENT_MODE = "cash", QUANTITY = "1", CREATE_DATE = Today, CREATED_BY = "cashier",
        TRN_TYPE, ENTRY_NO, CUSTOMER_ID, CONTACT_NO = "0500000002"
    };

    [Fact]
    public void Manual_invoices_are_registered_unless_of_type_3_and_updated()
    {
        string tag = Unique("");
        string customer = NewCustomer("Cash" + tag);
        long entry = NewEntry(Unique("MI"));

        // Type 2 invoices are entered in the invoice register under entry type 2, with the manual
        // invoice id as quot_no.
        long id = Number("INSERT_INVOICE_MANUAL", Manual("2", entry, customer));
        var listed = Rows("GET_INVOICE_MANUAL_ENTRY", new { trn_type = "2" }).Single(r => r["ID"] == id.ToString());
        Assert.Equal(("Walk-in", 575m), (listed["CUSTOMER_NAME"], decimal.Parse(listed["TOTAL"])));
        var registered = Assert.Single(Rows("GET_INVOICE_INTEGRATION_BY_ENTRY_NO", new { entry_No = entry, entry_type = 2 }));
        Assert.Equal((id.ToString(), 575m), (registered["quot_no"], decimal.Parse(registered["Total"])));

        // Type 3 shares the id sequence, as the larger id shows, but is kept out of the register.
        long proforma = Number("INSERT_INVOICE_MANUAL", Manual("3", entry, customer));
        Assert.True(proforma > id);
        Assert.Contains(Rows("GET_INVOICE_MANUAL_ENTRY", new { trn_type = "3" }), r => r["ID"] == proforma.ToString());
        Assert.Empty(Rows("GET_INVOICE_INTEGRATION_BY_ENTRY_NO", new { entry_No = entry, entry_type = 3 }));

        // The second object sets the ID to update and replaces the description.
        Assert.Equal(1, Number("UPDATE_INVOICE_MANUAL", Manual("2", entry, customer, "1150"), new { ID = id, DESCRIPTION = "Brake pads" }));
        var updated = Rows("GET_INVOICE_MANUAL").Single(r => r["ID"] == id.ToString());
        // The listing gives the Arabic customer name rather than the "Walk-in" that was sent, and
        // the date as dd/MM/yyyy.
        Assert.Equal(("عميل", "Brake pads", DateTime.Now.ToString("dd/MM/yyyy")), (updated["CUSTOMER_NAME"], updated["DESCRIPTION"], updated["CREATE_DATE"]));
    }

    [Fact]
    public void A_manual_invoice_keeps_one_QR_code_built_from_its_figures()
    {
        long entry = NewEntry(Unique("MQ"));
        // Customer "0" is used; the QR code is built from the invoice's own figures.
        long id = Number("INSERT_INVOICE_MANUAL", Manual("2", entry, "0"));
        Assert.Equal(1, Number("UPDATE_INVOICE_MANUAL", Manual("2", entry, "0", "1150"), new { ID = id, CREATE_DATE = "2030-03-01 09:00:00" }));
        Number("save_Manual_QrCode", new { quot_no = id });

        // Reads Inv_Image directly, since the test checks how many image rows the invoice has.
        const string image = "SELECT {0} FROM Inv_Image WHERE TRN_TYPE = 2 AND invoice_no = @p";
        // Exactly one image row after insert, update and save.
        Assert.Equal(1, Convert.ToInt32(Query(string.Format(image, "COUNT(*)"), id)));
        var fields = QrFields((byte[])Query(string.Format(image, "photo"), id));
        // The figures are the updated ones: the new date, a total of 1150 and VAT of 150.
        Assert.Equal(("2030-03-01T09:00:00Z", 1150m, 150m), (fields[3], decimal.Parse(fields[4]), decimal.Parse(fields[5])));
    }

    [Fact]
    public void Payments_are_recorded_against_a_quotation_and_deleted()
    {
        var (entry, quot) = Approved();
        object Payment(string Paid_amount) => new
        {
            quot_no = quot, veh_entry_no = entry, net_amount = "1150", Paid_amount, Paid_Date = Today, Created_By = "cashier", Invoice_Number = quot
        };
        // Two part payments that together make up the 1150 net amount.
        Assert.Equal(1, Number("INSERT_INVOICE_PAYMENT", Payment("1000")));
        Assert.Equal(1, Number("INSERT_INVOICE_PAYMENT", Payment("150")));
        var payments = Rows("GET_INVOICE_PAYMENT_BY_QUOTATION_NO", new { quot_no = quot });
        // Listed in the order they were paid, with dates as dd/MM/yyyy.
        Assert.Equal(new[] { 1000m, 150m }, payments.Select(p => decimal.Parse(p["Paid_amount"])));
        Assert.Equal(DateTime.Now.ToString("dd/MM/yyyy"), payments[0]["Paid_Date"]);

        // Deleting by the first payment's id leaves only the 150.
        Assert.Equal(1, Number("DELETE_INVOICE_PAYMENT_BY_ID", new { id = payments[0]["id"] }));
        Assert.Equal(150m, decimal.Parse(Assert.Single(Rows("GET_INVOICE_PAYMENT_BY_QUOTATION_NO", new { quot_no = quot }))["Paid_amount"]));
    }

    /// <summary>
    /// An empty Trans_no saves a new voucher, and any other value updates that voucher; empty
    /// deduction and depreceation are stored as 0.
    /// </summary>
    static object Voucher(string amount, int typecode, string Trans_no = "", string deduction = "", string depreceation = "") => new
    {
        Trans_no, Voucher_no = "V-1", entry_no = "", entry_type = "1", pay_type = "cash", acc_name = "Insurer", amount, deduction,
        depreceation, note = "claim", entry_by = "cashier", entry_date = Today, update_by = "cashier", typecode
    };

    /// <summary>
    /// Asks for up to 1000 of the newest vouchers of every type (entry type 0) and picks out this
    /// one.
    /// </summary>
    static Dictionary<string, string> Saved(string trans) =>
        Rows("GET_TRANSACTION", new { Trans_no = "1000", entry_type = 0 }).Single(r => r["Trans_no"] == trans);

    [Fact]
    public void Vouchers_are_saved_then_updated_by_their_number_with_empty_amounts_as_zero()
    {
        // The returned text is the transaction number, then "|" and the rec_pay_no.
        string[] saved = Text("SAVE_TRANSACTION", Voucher("500", 1)).Split('|');
        string trans = saved[0];
        Assert.Equal(saved[1], Saved(trans)["rec_pay_no"]);
        var voucher = Saved(trans);
        Assert.Equal((500m, 0m, 0m, 500m, DateTime.Now.ToString("dd/MM/yyyy")), (decimal.Parse(voucher["amount"]), decimal.Parse(voucher["deduction"]),
            decimal.Parse(voucher["depreceation"]), decimal.Parse(voucher["Net_amount"]), voucher["Entry_date"]));

        // Updating returns an empty string; with amount 800 and deduction 50 the net becomes 850.
        Assert.Equal("", Text("SAVE_TRANSACTION", Voucher("800", 1, trans, deduction: "50")));
        voucher = Saved(trans);
        Assert.Equal((800m, 850m, "cashier"), (decimal.Parse(voucher["amount"]), decimal.Parse(voucher["Net_amount"]), voucher["update_by"]));
    }

    [Fact]
    public void Vouchers_are_listed_newest_first_by_type_and_up_to_the_number_asked()
    {
        string receipt = Text("SAVE_TRANSACTION", Voucher("100", 1)).Split('|')[0];
        string payment = Text("SAVE_TRANSACTION", Voucher("200", 2)).Split('|')[0];
        List<string> Listed(string Trans_no, int entry_type) =>
            Rows("GET_TRANSACTION", new { Trans_no, entry_type }).Select(r => r["Trans_no"]).ToList();

        // With a limit of 2 and every type, only the two newest vouchers are listed, the payment
        // first.
        Assert.Equal(new[] { payment, receipt }, Listed("2", 0));
        Assert.Equal(receipt, Listed("1", 1).Single());
        Assert.Equal(payment, Listed("1", 2).Single());
        Assert.DoesNotContain(payment, Listed("1000", 1));
        // An empty count lists nothing.
        Assert.Empty(Listed("", 0));
    }
}
