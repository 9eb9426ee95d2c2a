/*
 * Exercises the vehicle entry register end to end through named calls made with the shared Lms
 * helpers, reading each change back. Each test creates its own entries and appends a generated tag
 * to plates and names, so it can pick out its own rows among whatever data already exists. The
 * search tests share the static Search object, whose blank filters are combined with the few
 * filters each query sets. Attachment and document tests attach rows to a fresh entry, list them
 * in several shapes, then delete them and check what remains.
 */
using Xunit;
using static LMS.Tests.Lms;

namespace LMS.Tests;

// The vehicle entry register, its status and dates, search, attachments and documents.
public class VehicleEntryTests
{
    [Fact]
    public void Vehicle_entries_are_registered_updated_listed_and_deleted()
    {
        // The tag goes into every plate and name created here, so later lookups by name match only
        // this test's rows.
        string tag = Unique("");
        string customer = NewCustomer("Owner" + tag);

        // The id call returns the next free number, not the current maximum. If it returns 100
        // before the inserts, first is at least 100, and with second at 101 it returns 102
        // afterwards.
        long next = Number("GET_MAX_ID_VEHICLE_ENTRY");
        long first = NewEntry("AAA" + tag), second = NewEntry("BBB" + tag);
        Assert.True(first >= next && second > first);
        Assert.Equal(second + 1, Number("GET_MAX_ID_VEHICLE_ENTRY"));

        // The update changes the plate, status and customer and reports one affected row. The
        // read-back shows status "5" named "Under repair" and the customer's name joined in.
        Assert.Equal(1, Number("UPDATE_VEHICLE_ENTRY", Entry("AAB" + tag, "5"),
            new { entry_no = first, cus_code = customer, Expected_delivery_date = "2030-01-15", EditReason = "plate typo" }));
        var entry = EntryDetails(first);
        Assert.Equal(("AAB" + tag, "5", "Under repair", "Owner" + tag, "plate typo"),
            (entry["plate_no"], entry["status"], entry["status_l2name"], entry["customer_l2name"], entry["EditReason"]));
        // Only the date prefix is compared, because the stored value can carry more text after the
        // date.
        Assert.StartsWith("2030-01-15", entry["Expected_delivery_date"]);

        // The full listing puts newer entries first, so second must appear before first.
        var listed = Rows("GET_VEHICLE_ENTRY_DETAILS").Select(r => long.Parse(r["entry_no"])).ToList();
        Assert.True(listed.IndexOf(second) >= 0 && listed.IndexOf(second) < listed.IndexOf(first));
        // The summary counts entries per status code. The checks use at least one, since other
        // data shares these statuses; first now has status 5 and second is still at status 1.
        var summary = Rows("VEHICLE_ENTRY_SUMMARY").ToDictionary(r => r["status"], r => int.Parse(r["No_of_Entry"]));
        Assert.True(summary["5"] >= 1 && summary["1"] >= 1);

        // Deleting requires only at least one affected row. The other entry must survive it.
        Assert.True(Number("DELETE_VEHICLE_ENTRY", new { entry_no = first }) >= 1);
        Assert.Empty(Rows("GET_VEHICLE_ENTRY_DETAILS_ENTRY_NO", new { entry_no = first }));
        Assert.Single(Rows("GET_VEHICLE_ENTRY_DETAILS_ENTRY_NO", new { entry_no = second }));
    }

    [Fact]
    public void An_entry_keeps_its_status_dates_feedback_and_follow_up()
    {
        long entry_no = NewEntry(Unique("ST"));
        // Two different status calls both write the status field, and the last one wins.
        Assert.Equal(1, Number("UPDATE_VEHICLE_ENTRY_STATUS", new { entry_no, status = "3" }));
        Assert.Equal("3", EntryDetails(entry_no)["status"]);
        Assert.Equal(1, Number("UPDATE_VEHICLE_STATUS", new { entry_no, status = "4" }));
        Assert.Equal(1, Number("UPDATE_CUSTOMER_FEEDBACK", new { entry_no, Customer_Feedback = "very good" }));
        Assert.Equal(1, Number("UPDATE_EXPECTED_DELIVERY_DATE", new { entry_no, Expected_Delivery_Date = "2030-02-01" }));
        Assert.Equal(1, Number("UPDATE_VEHICLE_ENTRY_FOLLOUP_DATE", new { entry_no, Followup_date = "2030-01-20" }));
        Assert.Equal(1, Number("UPDATE_VEHICLE_ENTRY_FOLLOWUP_STATUS", new { entry_no, followup_status = "2" }));
        var entry = EntryDetails(entry_no);
        Assert.Equal(("4", "very good", "2"), (entry["status"], entry["Customer_Feedback"], entry["followup_status"]));
        Assert.StartsWith("2030-02-01", entry["Expected_delivery_date"]);
        Assert.StartsWith("2030-01-20", entry["Followup_date"]);

        // Setting val1 to 1 flags total loss and also forces status "9", named "Total loss",
        // replacing the "4" set earlier.
        Assert.Equal(1, Number("UPDATE_TOTAL_LOSS", new { entry_no, val1 = 1 }));
        entry = EntryDetails(entry_no);
        Assert.Equal(("9", "1", "Total loss"), (entry["status"], entry["Total_Loss"], entry["status_l2name"]));
    }

    [Fact]
    public void Exit_date_is_set_then_cleared_by_the_same_call()
    {
        long entry_no = NewEntry(Unique("EX"));
        // With no exit date the details have no exit_date key at all, rather than an empty value.
        Assert.False(EntryDetails(entry_no).ContainsKey("exit_date"));
        // The same call toggles: the first call stamps today's date and the second clears it
        // again.
        Assert.Equal(1, Number("UPDATE_EXIT_DATE", new { entry_no }));
        Assert.StartsWith(Today, EntryDetails(entry_no)["exit_date"]);
        Assert.Equal(1, Number("UPDATE_EXIT_DATE", new { entry_no }));
        Assert.False(EntryDetails(entry_no).ContainsKey("exit_date"));
    }

    [Fact]
    public void Work_is_completed_when_the_entry_is_saved_with_status_7_and_not_otherwise()
    {
        string plate = Unique("WC");
        long entry_no = NewEntry(plate);
        // Saving with status 5 leaves complete_date unset. Only a save with status 7 stamps today
        // and the name "Work completed".
        Number("UPDATE_VEHICLE_ENTRY", Entry(plate, "5"), new { entry_no, EditReason = "" });
        Assert.False(EntryDetails(entry_no).ContainsKey("complete_date"));
        Number("UPDATE_VEHICLE_ENTRY", Entry(plate, "7"), new { entry_no, EditReason = "" });
        Assert.StartsWith(Today, EntryDetails(entry_no)["complete_date"]);
        Assert.Equal("Work completed", EntryDetails(entry_no)["status_l2name"]);
    }

    /// <summary>
    /// Every filter the search expects. Blank values and "0" flags leave a filter off, which is why
    /// a search by plate alone finds both entries.
    /// </summary>
    static readonly object Search = new
    {
        Entry_no = "", invoice_no = "", Qout_no = "", Plate_no = "", Chassis_no = "", Entry_date1 = "", Entry_date2 = "",
        Loc_id = "", Ins_id = "", Cuscode = "", stat_code = "", complete_date1 = "", complete_date2 = "", arrival_date1 = "",
        arrival_date2 = "", exit_date1 = "", exit_date2 = "", contact_no = "", invoiced = "0", total_loss = "0", car_exit = "0",
        vehbrand = "", vehmodel = "", followup_status = "", delayed = "0", claim_no = "", date_type = "", lang = 1, power_user = 1
    };

    /// <summary>
    /// The call receives the Search defaults and the given filters together. The plates come back
    /// from every plate_no element of the XML result, in result order.
    /// </summary>
    static List<string> Found(object filters) =>
        Call("GET_VEHICLE_SEARCH", Search, filters).Descendants("plate_no").Select(p => p.Value).ToList();

    [Fact]
    public void Vehicles_are_found_by_what_the_search_names()
    {
        string tag = Unique("SR").Replace(" ", "");
        long lost = NewEntry(tag + "-1"), kept = NewEntry(tag + "-2");
        Number("UPDATE_TOTAL_LOSS", new { entry_no = lost, val1 = 1 });

        // The plate filter matches part of a plate, here the shared tag, and lists the newest
        // entry first.
        Assert.Equal(new[] { tag + "-2", tag + "-1" }, Found(new { Plate_no = tag }));
        Assert.Equal(new[] { tag + "-1" }, Found(new { Plate_no = tag, total_loss = "1" }));
        Assert.Equal(new[] { tag + "-2" }, Found(new { Entry_no = kept.ToString() }));
        // Status "1" drops the lost entry, which now has status 9, and the entry date range set to
        // today keeps the other one.
        Assert.Equal(new[] { tag + "-2" }, Found(new { Plate_no = tag, stat_code = "1", Entry_date1 = Today, Entry_date2 = Today }));
        Assert.Empty(Found(new { Plate_no = tag, Entry_date1 = "2000-01-01", Entry_date2 = "2000-12-31" }));

        // IdType "3" looks up by plate and returns the entry number; IdType "1" looks up by entry
        // number and returns the plate.
        Assert.Equal(kept.ToString(), Assert.Single(Rows("Get_vehdetById", new { IdType = "3", SearchId = tag + "-2" }))["entry_no"]);
        Assert.Equal(tag + "-1", Assert.Single(Rows("Get_vehdetById", new { IdType = "1", SearchId = lost }))["plate_no"]);
    }

    [Fact]
    public void Attachments_are_kept_per_entry_and_deleted()
    {
        long Entry_No = NewEntry(Unique("AT"));
        string path = "/files/" + Guid.NewGuid() + ".pdf";
        // The path check is exact. After inserting the path and the same path with ".jpg" added,
        // it still reports 1.
        Assert.Equal(0, Number("CHECK_EXIST_FILE_PATH", new { File_Path = path }));
        Assert.Equal(1, Number("INSERT_ATTACHMENT", new { Title = "Estimate", Atitle = "تقدير", File_Path = path, Entry_No, Image_Path = "" }));
        Assert.Equal(1, Number("INSERT_ATTACHMENT", new { Title = "Photo", Atitle = "صورة", File_Path = path + ".jpg", Entry_No, Image_Path = "/img/1.jpg" }));
        Assert.Equal(1, Number("CHECK_EXIST_FILE_PATH", new { File_Path = path }));

        // Attachments list in insertion order. The image listing returns only the one with a
        // non-empty Image_Path.
        var all = Rows("GET_VEHICLE_ENTRY_ATTACHEMENT", new { Entry_No });
        Assert.Equal(new[] { "Estimate", "Photo" }, all.Select(r => r["Title"]));
        Assert.Equal("Photo", Assert.Single(Rows("GET_VEHICLE_ENTRY_ATTACHEMENT_IMAGE", new { Entry_No }))["Title"]);
        Assert.Equal(1, Number("DELETE_ATTACHMENT", new { id = all[0]["id"] }));
        Assert.Equal("Photo", Assert.Single(Rows("GET_VEHICLE_ENTRY_ATTACHEMENT", new { Entry_No }))["Title"]);
    }

    [Fact]
    public void Entry_documents_are_kept_per_type_and_deleted()
    {
        string tag = Unique("");
        // The type is found again by its tagged name; Single would fail if that name occurred
        // twice.
        Number("INSERT_DOCUEMNT_TYPE", new { Type = "1", Name = "Najm" + tag, Status = "1", Aname = "نجم" });
        string type = Rows("GET_DOCUMENTS_TYPE").Single(r => r["Name"] == "Najm" + tag)["Id"];
        long entry_no = NewEntry(Unique("DC"));
        Assert.Equal(1, Number("INSERT_ENTRY_DOCUMENTS", new { Type_Id = type, File_name = "najm.pdf", Description = "report", Status = "1", Entry_no = entry_no, Create_By = "admin" }));

        var document = Assert.Single(Rows("GET_VEHICLE_ENTRY_DOCUMENTS", new { entry_no }));
        Assert.Equal(("najm.pdf", "Najm" + tag), (document["File_name"], document["NAME"]));
        var status = Rows("GET_VEHICLE_ENTRY_DOCUMENTS_STATUS", new { entry_no });
        // Both the status and details listings return one row per document type, whether or not a
        // document exists. Only the matched type carries a File_name.
        Assert.Equal(Rows("GET_DOCUMENTS_TYPE").Count, status.Count);
        Assert.Equal("najm.pdf", status.Single(r => r.ContainsKey("File_name"))["File_name"]);
        Assert.Equal(type, Assert.Single(Rows("GET_VEHICLE_ENTRY_DOCUMENTS_BY_ID", new { Id = document["Id"] }))["Type_Id"]);
        var details = Rows("GET_VEHICLE_ENTRY_DOCUMENTS_DETAILS", new { entry_no });
        Assert.Equal(Rows("GET_DOCUMENTS_TYPE").Count, details.Count);
        // Create_Date comes back as formatted text: two digits, two digits, four digits, then a
        // time.
        Assert.Matches(@"^\d\d/\d\d/\d{4} \d\d:\d\d:\d\d$", details.Single(r => r["Type_Id"] == type)["Create_Date"]);
        // Received is "1" while a document of the type exists and drops to "0" once it is deleted.
        Assert.Equal("1", Rows("GET_VEHICLE_DOCSTATUS_ENTRY_NO", new { entry_no }).Single(r => r["Id"] == type)["Received"]);

        Assert.Equal(1, Number("DELETE_ENTRY_DOCUMENT", new { id = document["Id"] }));
        Assert.Empty(Rows("GET_VEHICLE_ENTRY_DOCUMENTS", new { entry_no }));
        Assert.Equal("0", Rows("GET_VEHICLE_DOCSTATUS_ENTRY_NO", new { entry_no }).Single(r => r["Id"] == type)["Received"]);
    }
}
