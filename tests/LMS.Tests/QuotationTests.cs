/*
 * Follows a vehicle entry through its quotation: insert and update, numbering, spare parts and
 * other amounts, then the insurer's approval with its date and invoicing user. Each test creates
 * its own entry with a unique plate through NewEntry and works on the numbers the service returns.
 * The numbering test is the exception: it first deletes every listed vehicle entry, which is one
 * reason tests run one at a time.
 */
using Xunit;
using static LMS.Tests.Lms;

namespace LMS.Tests;

// Quotations, their spare parts and other amounts, and the insurance approval.
public class QuotationTests
{
    [Fact]
    public void Quotations_are_entered_for_a_vehicle_updated_and_listed()
    {
        string plate = Unique("QT");
        long entry = NewEntry(plate);
        // CHECK_QUOTATION_ENTRY is passed the entry number under the name quot_no. It answers that
        // entry's quotation number, or 0 before one exists.
        Assert.Equal(0, Number("CHECK_QUOTATION_ENTRY", new { quot_no = entry }));
        long quot = Number("INSERT_QUOTATION_ENTRY", Quotation(entry));
        Assert.Equal(quot, Number("CHECK_QUOTATION_ENTRY", new { quot_no = entry }));
        // The next quotation number is expected to be one past the one just issued; quotation 41
        // gives 42.
        Assert.Equal(quot + 1, Number("GET_MAX_ID_QUOTATION_ENTRY"));

        // The later object's quot_no replaces Quotation's empty one. The update answers the
        // quotation number.
        Assert.Equal(quot, Number("UPDATE_QUOTATION_ENTRY", Quotation(entry, labour: "400", spare_parts: "800"), new { quot_no = quot }));
        Assert.Equal(1, Number("UPDATE_OTHER_DESC", new { quot_no = quot, Other_desc = "paint" }));
        Assert.Equal(1, Number("UPDATE_VEHICLE_QUOTATION_FOLLOUP_DATE", new { quot_no = quot, Followup_date = "2030-01-10" }));
        var quotation = Assert.Single(Rows("GET_QUOTATION_ENTRY_DETAILS_BY_ID", new { quot_no = quot }));
        // Amounts are compared as decimals, so 400 and 400.00 both match.
        Assert.Equal((400m, 800m, "paint", plate, "3 days"), (decimal.Parse(quotation["labour"]), decimal.Parse(quotation["spare_parts"]),
            quotation["Other_desc"], quotation["plate_no"], quotation["repair_duration"]));
        // Followup_date comes back with a time part, hence StartsWith.
        Assert.StartsWith("2030-01-10", quotation["Followup_date"]);
        // The full listing holds quotations from other tests, so it is searched by entry number.
        Assert.Equal(quot.ToString(), Rows("GET_QUOTATION_ENTRY_DETAILS").First(r => r["veh_entry_no"] == entry.ToString())["quot_no"]);
    }

    [Fact]
    public void Next_numbers_start_from_the_entry_types_start_number_then_follow_the_highest()
    {
        // With every listed entry gone, the next numbers can only come from the entry type.
        foreach (var entry in Rows("GET_VEHICLE_ENTRY_DETAILS"))
            Number("DELETE_VEHICLE_ENTRY", new { entry_no = entry["entry_no"] });
        // With no entries, the number from the highest existing id and the entry type's number
        // agree, for entries and for quotations alike.
        Assert.Equal(Number("GET_MAX_ID_VEHICLE_ENTRY_BY_ENTRY_TYPE"), Number("GET_MAX_ID_VEHICLE_ENTRY"));
        Assert.Equal(Number("GET_MAX_ID_VEHICLE_QUOTATION_BY_ENTRY_TYPE"), Number("GET_MAX_ID_QUOTATION_ENTRY"));
        Assert.Equal(1, Number("GET_MAX_ID_VEHICLE_ENTRY_BY_ENTRY_TYPE"));

        long entry_no = NewEntry(Unique("NX"));
        long quot = Number("INSERT_QUOTATION_ENTRY", Quotation(entry_no));
        // After one entry and one quotation, each next number is one past the number just issued.
        Assert.Equal(entry_no + 1, Number("GET_MAX_ID_VEHICLE_ENTRY"));
        Assert.Equal(quot + 1, Number("GET_MAX_ID_QUOTATION_ENTRY"));
    }

    [Fact]
    public void Spare_parts_are_listed_in_their_order_and_deleted_together()
    {
        long entry = NewEntry(Unique("SP"));
        long quot = Number("INSERT_QUOTATION_ENTRY", Quotation(entry));
        // Part 2 is inserted before part 1; the listing is expected to put part 1, the bumper,
        // first.
        Assert.Equal(1, Number("INSERT_SPAREPARTS_AMOUNT", new { entry_no = entry, quot_no = quot, no = "2", part_no = "HL-200", item = "Headlamp", qty = "2", price = "420", total = "840" }));
        Assert.Equal(1, Number("INSERT_SPAREPARTS_AMOUNT", new { entry_no = entry, quot_no = quot, no = "1", part_no = "FB-100", item = "Front bumper", qty = "1", price = "850", total = "850" }));
        var parts = Rows("GET_QUOTATION_SPARE_AMOUNT", new { quot_no = quot });
        Assert.Equal(new[] { ("Front bumper", "FB-100"), ("Headlamp", "HL-200") }, parts.Select(p => (p["item"], p["part_no"])));
        Assert.Equal((2m, 840m), (decimal.Parse(parts[1]["qty"]), decimal.Parse(parts[1]["total"])));

        // One call removes all of the quotation's parts and answers how many, here 2.
        Assert.Equal(2, Number("DELETE_SPAREPARTS_AMOUNT", new { entry_no = entry, quot_no = quot }));
        Assert.Empty(Rows("GET_QUOTATION_SPARE_AMOUNT", new { quot_no = quot }));
    }

    [Fact]
    public void Other_amounts_are_added_approved_and_deleted_by_their_remarks()
    {
        long entry = NewEntry(Unique("OA"));
        long quot = Number("INSERT_QUOTATION_ENTRY", Quotation(entry));
        Assert.Equal(1, Number("INSERT_OTHER_AMOUNT", new { Amount = "150", Entry_No = entry, Remarks = "Towing", quot_no = quot }));
        Assert.Equal(1, Number("INSERT_OTHER_AMOUNT", new { Amount = "300", Entry_No = entry, Remarks = "Paint", quot_no = quot }));
        // The answer is 1 when the quotation already has an amount with these remarks, else 0.
        Assert.Equal(1, Number("CHECK_EXIST_REMARKS", new { Remarks = "Towing", quot_no = quot }));
        Assert.Equal(0, Number("CHECK_EXIST_REMARKS", new { Remarks = "Glass", quot_no = quot }));

        // Rows are sorted here by no as strings, which is enough for single digits. The test
        // expects Paint as 1 and Towing as 2, although Towing went in first.
        var amounts = Rows("GET_QUOTATION_OTHER_AMOUNT", new { quot_no = quot }).OrderBy(r => r["no"]).ToList();
        Assert.Equal(new[] { ("1", "Paint"), ("2", "Towing") }, amounts.Select(r => (r["no"], r["Remarks"])));
        // Towing is approved by its row id. Its Amount of 150 stays, and 120 is stored beside it.
        Assert.Equal(1, Number("UPDATE_APPROVE_OTHER_AMOUNT", new { id = amounts[1]["id"], Approved_Amount = "120" }));
        // Deletion matches remarks within the quotation, not a row id.
        Assert.Equal(1, Number("DELETE_OTHER_AMOUNT", new { Remarks = "Paint", quot_no = quot }));
        var towing = Assert.Single(Rows("GET_QUOTATION_OTHER_AMOUNT", new { quot_no = quot }));
        Assert.Equal((150m, 120m), (decimal.Parse(towing["Amount"]), decimal.Parse(towing["Approved_Amount"])));
    }

    [Fact]
    public void The_insurer_approves_a_quotation_once_and_the_approval_is_updated()
    {
        long entry = NewEntry(Unique("AP"));
        long quot = Number("INSERT_QUOTATION_ENTRY", Quotation(entry));
        Assert.Equal(0, Number("CHECK_QUOTATION_APPROVAL_ENTRY", new { quot_no = quot }));
        // The later object overrides Approval's excess_deductible of 0 with 250. The insert
        // answers the approval id used by the date and invoice calls below.
        long approval = Number("INSERT_VEHICLE_APPROVAL", Approval(quot.ToString(), entry), new { excess_deductible = "250" });
        Assert.Equal(1, Number("CHECK_QUOTATION_APPROVAL_ENTRY", new { quot_no = quot }));
        Assert.Equal(250m, decimal.Parse(Assert.Single(Rows("GET_QUOTATION_APPROVAL_INFO", new { quot_no = quot }))["excess_deductible"]));

        // The update takes fields beyond Approval, and its answer is compared as text.
        Assert.Equal("1", Text("UPDATE_VEHICLE_APPROVAL", Approval(quot.ToString(), entry, net_amount: "2300"),
            new { excess_deductible = "500", discount_pcnt = "0", vat_percent = "15", vat_amount = "300" }));
        Assert.Equal(1, Number("UPDATE_QUOTATION_APPROVALDATE", new { Id = approval, Approval_Date = Today, quot_no = quot }));
        Assert.Equal(1, Number("UPDATE_VEHICLE_APPROVAL_INVOICE_BY", new { Id = approval, Invoice_By = "cashier" }));

        var info = Assert.Single(Rows("GET_QUOTATION_APPROVAL_INFO", new { quot_no = quot }));
        // Approval_Date comes back as dd/MM/yyyy, unlike the yyyy-MM-dd that was sent.
        Assert.Equal((2300m, 300m, 500m, DateTime.Now.ToString("dd/MM/yyyy")), (decimal.Parse(info["net_amount"]),
            decimal.Parse(info["vat_amount"]), decimal.Parse(info["excess_deductible"]), info["Approval_Date"]));
        // The invoicing user shows up in the invoice listing, found by quotation number.
        Assert.Equal("cashier", Rows("GET_INVOICE_ENTRY_DETAILS").Single(r => r["quot_no"] == quot.ToString())["Invoice_By"]);
    }
}
