/*
 * Reads the single SMS settings row and the active integration settings, logs an SMS and an
 * integration result for a new vehicle entry, marks that entry as integrated, and records one
 * screen usage event.
 */
using Xunit;
using static LMS.Tests.Lms;

namespace LMS.Tests;

// SMS settings and log, the accounting integration, screen usage tracking.
public class SettingsTests
{
    [Fact]
    public void SMS_settings_are_read_and_messages_logged()
    {
        var sms = Assert.Single(Rows("GET_SMS"));
        Assert.StartsWith("http", sms["sms_url"]);
        Assert.NotEmpty(sms["sms_complete_en"]);
        Assert.NotEmpty(sms["sms_complete_ar"]);
        long entry = NewEntry(Unique("SM"));
        // The English entry message from the settings row is logged against the new entry.
        Assert.Equal(1, Number("INSERT_SMS_LOG", new { Entry_no = entry, Mobilenumer = "0500000001", Message = sms["sms_Entry_en"], Response = "OK" }));
    }

    [Fact]
    public void The_accounting_integration_is_read_logged_and_marked_on_the_entry()
    {
        var settings = Assert.Single(Rows("GET_INTEGRATION_DETIALS", new { INTEGRATION_ACTIVE_ID = "1" }));
        Assert.StartsWith("http", settings["api_url"]);
        // An INTEGRATION_ACTIVE_ID with no settings row returns no rows.
        Assert.Empty(Rows("GET_INTEGRATION_DETIALS", new { INTEGRATION_ACTIVE_ID = "99" }));

        long entry = NewEntry(Unique("IG"));
        Assert.Equal(1, Number("INSERT_INTEGRATION_LOG", new { Veh_Entry_no = entry, Integrate_status = "1", Integarte_Message = "sent", User_id = "admin", Error_Message = "", Entry_Type = "1" }));
        // Marking the entry sets Integrate_Status and stamps Integrate_date with today's date,
        // both checked through the entry details.
        Assert.Equal(1, Number("UPDATE_VEH_ENTRY_INTEGRATION", new { entry_no = entry, Integrate_Status = "1" }));
        var details = EntryDetails(entry);
        Assert.Equal("1", details["Integrate_Status"]);
        Assert.StartsWith(Today, details["Integrate_date"]);
    }

    [Fact]
    public void Screen_usage_is_tracked()
    {
        // INSERT_OBJECT_TRACK answers with an empty root, so Text is used; Number would fail to
        // parse it.
        Assert.Equal("", Text("INSERT_OBJECT_TRACK", new
        {
            Entry_Window = "VehicleEntry", Object_Name = "txtPlate", Focus_Time = "10:00:00", Leave_Time = "10:00:05",
            Username = "admin", Trn_No = "1", trn_date = Today, trn_type = "1", Entry_No = "1"
        }));
    }
}
