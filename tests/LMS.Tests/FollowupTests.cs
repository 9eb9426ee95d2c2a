/*
 * Runs the follow-up, reminder, notification and dashboard stored procedures through the Lms
 * helpers. Each test makes its own vehicle entry, and some make a unique user, so that its rows
 * can be picked out by entry number, plate or username among rows left by other tests. Counts that
 * span the whole database are read first and checked as deltas. Rows come back as maps from column
 * name to text, so numbers are compared as strings or parsed.
 */
using Xunit;
using static LMS.Tests.Lms;

namespace LMS.Tests;

// Follow-ups, the notifications they raise, and the dashboards.
public class FollowupTests
{
    /// <summary>
    /// The property names become the procedure's parameter names; User_List is "9", the VALUE_ID
    /// granted to the test user below, and create_date is sent empty.
    /// </summary>
    static object Followup(long entry_no, string description, string created_by = "admin", string entry_type = "1") => new
    {
        entry_no, description, status = "5", created_by, entry_type, create_date = "", User_List = "9", Log_Type = "1"
    };

    [Fact]
    public void Follow_ups_are_listed_per_entry_user_insurer_type_and_for_the_admin()
    {
        // Spaces are stripped from the unique names so that they can serve as usernames.
        string plate = Unique("FU"), user = Unique("u").Replace(" ", ""), insurer = Unique("i").Replace(" ", "");
        long entry = NewEntry(plate, "5");
        // Grants the user VALUE_ID "9", the User_List both follow-ups carry; the by-user queries
        // expect this user to see both and "nobody" to see none.
        Number("INSERT_USER_PRIVILEGE", new { USERNAME = user, TYPE_ID = "1", VALUE_ID = "9" });
        // The insurer's username becomes the creator of the type "2" follow-up, which is the only
        // one the insurance-user query returns.
        Number("INSERT_INSURANCE", Insurance("Insurer", insurer, "p"));
        Assert.Equal(1, Number("INSERT_VEHICLE_FOLLOWUP", Followup(entry, "Called the customer")));
        Assert.Equal(1, Number("INSERT_VEHICLE_FOLLOWUP", Followup(entry, "Approval asked", insurer, "2")));

        var all = Rows("GET_VEHICLE_FOLLOWUP", new { entry_no = entry });
        // The list is newest first and numbered from 1 in that order, so the later "Approval
        // asked" is no 1.
        Assert.Equal(new[] { ("1", "Approval asked"), ("2", "Called the customer") }, all.Select(r => (r["no"], r["description"])));
        // The status comes back as a text label, not as the "5" that was sent.
        Assert.Equal("تحت الإصلاح", all[0]["status"]);
        // The date must read as two-digit day and month, a four-digit year and a 24-hour time with
        // seconds.
        Assert.Matches(@"^\d\d/\d\d/\d{4} \d\d:\d\d:\d\d$", all[0]["create_date"]);
        Assert.Equal(2, Rows("GET_VEHICLE_FOLLOWUP_BY_USER", new { entry_no = entry, username = user }).Count);
        Assert.Empty(Rows("GET_VEHICLE_FOLLOWUP_BY_USER", new { entry_no = entry, username = "nobody" }));
        Assert.Equal(2, Number("GET_VEHICLE_FOLLOWUP_BY_USER_COUNT", new { entry_no = entry, username = user }));
        Assert.Equal(0, Number("GET_VEHICLE_FOLLOWUP_BY_USER_COUNT", new { entry_no = entry, username = "nobody" }));
        Assert.Equal("Approval asked", Assert.Single(Rows("GET_VEHICLE_FOLLOWUP_BY_INSURANCE_USER", new { entry_no = entry, username = insurer }))["description"]);
        Assert.Equal("Called the customer", Assert.Single(Rows("GET_VEHICLE_FOLLOWUP_BY_ENTRY_NO_TYPE", new { entry_no = entry, entry_type = "1" }))["description"]);
        // The by-type query spans all entries, so it is narrowed to this entry; the plate shows
        // that the entry's own columns are joined in.
        Assert.Equal(plate, Rows("GET_VEHICLE_FOLLOWUP_BY_TYPE", new { entry_type = "2" }).Single(r => r["entry_no"] == entry.ToString())["plate_no"]);
        var admin = Rows("GET_VEHICLE_FOLLOWUP_BY_ADMIN").Where(r => r["entry_no"] == entry.ToString()).ToList();
        // Three rows are expected for this entry, two of type 1 and one of type 2; they are sorted
        // because the query's order is not asserted.
        Assert.Equal(new[] { "1", "1", "2" }, admin.Select(r => r["TYPE"]).OrderBy(t => t));
    }

    [Fact]
    public void A_follow_up_raises_a_reminder_until_it_is_read_or_the_vehicle_leaves()
    {
        string plate = Unique("NT");
        long entry = NewEntry(plate);
        // A baseline, since other tests leave unread reminders behind.
        long before = Number("GET_VEHICLE_REMINDER_NOTIFICATION_COUNT");
        Number("INSERT_VEHICLE_FOLLOWUP", Followup(entry, "Parts arrive tomorrow"));
        Number("INSERT_VEHICLE_FOLLOWUP", Followup(entry, "Parts arrived"));
        Assert.Equal(before + 2, Number("GET_VEHICLE_REMINDER_NOTIFICATION_COUNT"));
        var reminders = Rows("GET_VEHICLE_REMINDER_NOTIFICATION").Where(r => r["entry_no"] == entry.ToString()).ToList();
        // Newest first, so the first reminder is the one marked read below.
        Assert.Equal(new[] { "Parts arrived", "Parts arrive tomorrow" }, reminders.Select(r => r["description"]));
        Assert.Equal(plate, reminders[0]["plate_no"]);

        // Marking one reminder read by its Id lowers the count by exactly one and leaves the older
        // reminder listed.
        Assert.Equal(1, Number("UPDATE_FOLLOWUP_READ_MSG", new { id = reminders[0]["Id"] }));
        Assert.Equal(before + 1, Number("GET_VEHICLE_REMINDER_NOTIFICATION_COUNT"));
        Assert.Equal("Parts arrive tomorrow", Rows("GET_VEHICLE_REMINDER_NOTIFICATION").Single(r => r["entry_no"] == entry.ToString())["description"]);
        // Setting the exit date removes the entry's remaining unread reminder as well, so the
        // count falls back to the baseline.
        Number("UPDATE_EXIT_DATE", new { entry_no = entry });
        Assert.Equal(before, Number("GET_VEHICLE_REMINDER_NOTIFICATION_COUNT"));
    }

    [Fact]
    public void Entries_and_quotations_whose_follow_up_date_has_come_are_notified()
    {
        string plate = Unique("ND");
        long entry = NewEntry(plate);
        long quot = Number("INSERT_QUOTATION_ENTRY", Quotation(entry));
        // A fresh entry and quotation with no follow-up date are not notified.
        Assert.DoesNotContain(Rows("GET_NOTIFICATIONS"), r => r["plate_no"] == plate);
        Number("UPDATE_VEHICLE_ENTRY_FOLLOUP_DATE", new { entry_no = entry, Followup_date = Today });
        // A future follow-up date does not notify the quotation yet, while today's date notifies
        // the entry.
        Number("UPDATE_VEHICLE_QUOTATION_FOLLOUP_DATE", new { quot_no = quot, Followup_date = "2030-01-01" });
        Assert.Equal(new[] { "Vehicle Entry" }, Rows("GET_NOTIFICATIONS").Where(r => r["plate_no"] == plate).Select(r => r["Entry_Type"]));
        Number("UPDATE_VEHICLE_QUOTATION_FOLLOUP_DATE", new { quot_no = quot, Followup_date = Today });
        // Both kinds are listed once their dates have come; they are sorted because their order is
        // not asserted.
        Assert.Equal(new[] { "Quotation", "Vehicle Entry" }, Rows("GET_NOTIFICATIONS").Where(r => r["plate_no"] == plate).Select(r => r["Entry_Type"]).OrderBy(t => t));
    }

    /// <summary>
    /// Each dashboard procedure returns one row of counters; Assert.Single fails on any other row
    /// count.
    /// </summary>
    static Dictionary<string, int> Counts(string method) => Assert.Single(Rows(method)).ToDictionary(c => c.Key, c => int.Parse(c.Value));

    [Fact]
    public void The_workshop_dashboards_count_vehicles_by_stage_payment_and_follow_up()
    {
        // Snapshots taken before any change; each step below expects exactly one counter to move.
        var stages = Counts("GET_VEHICLE_STATUS");
        var paid = Counts("GET_PIAD_STATUS");
        var followups = Counts("GET_FOLLOUWUP_STATUS");
        long entry = NewEntry(Unique("DB"));
        Assert.Equal(stages["Pending_qout"] + 1, Counts("GET_VEHICLE_STATUS")["Pending_qout"]);
        long quot = Number("INSERT_QUOTATION_ENTRY", Quotation(entry));
        Assert.Equal(stages["Pending_Approve"] + 1, Counts("GET_VEHICLE_STATUS")["Pending_Approve"]);
        Number("INSERT_VEHICLE_APPROVAL", Approval(quot.ToString(), entry));
        // Each stage moves the vehicle out of the previous counter, as the tuple check after
        // invoicing confirms.
        Assert.Equal(stages["Under_Repair"] + 1, Counts("GET_VEHICLE_STATUS")["Under_Repair"]);
        Number("UPDATE_INVOICE_DATE", new { quot_no = quot, invoice_date = Today, user_id = "cashier" });
        var now = Counts("GET_VEHICLE_STATUS");
        // After invoicing, Vehicl_In stays one up and Invoiced is one up, while the three earlier
        // stage counters are back at their baselines.
        Assert.Equal((stages["Vehicl_In"] + 1, stages["Pending_qout"], stages["Pending_Approve"], stages["Under_Repair"], stages["Invoiced"] + 1),
            (now["Vehicl_In"], now["Pending_qout"], now["Pending_Approve"], now["Under_Repair"], now["Invoiced"]));

        Assert.Equal((paid["Total_Invoice"] + 1, paid["Unpaid_Invoice"] + 1), (Counts("GET_PIAD_STATUS")["Total_Invoice"], Counts("GET_PIAD_STATUS")["Unpaid_Invoice"]));
        // Paying the full net amount of 1150 moves the invoice from unpaid to paid.
        Number("INSERT_INVOICE_PAYMENT", new { quot_no = quot, veh_entry_no = entry, net_amount = "1150", Paid_amount = "1150", Paid_Date = Today, Created_By = "cashier", Invoice_Number = quot });
        Assert.Equal((paid["Unpaid_Invoice"], paid["Paid_Invoice"] + 1), (Counts("GET_PIAD_STATUS")["Unpaid_Invoice"], Counts("GET_PIAD_STATUS")["Paid_Invoice"]));

        // Follow-up status "2" is counted under "Approval".
        Number("UPDATE_VEHICLE_ENTRY_FOLLOWUP_STATUS", new { entry_no = entry, followup_status = "2" });
        Assert.Equal(followups["Approval"] + 1, Counts("GET_FOLLOUWUP_STATUS")["Approval"]);
    }

    [Fact]
    public void The_staff_dashboards_show_who_did_each_stage_and_when()
    {
        // The yyyyMMdd form is the one the search procedures take for their From, To, dt1 and dt2
        // bounds.
        string user = Unique("u").Replace(" ", ""), day = DateTime.Now.ToString("yyyyMMdd");
        Number("INSERT_USER", new { username = user, password = "p", perm_group = "1", Name = "Staff", Mobile_no = "", Email_address = "", Created_by = "admin", Approval_limit = "0", Status = 1 });
        // The second object names the new user as the creator, so each stage can be traced back to
        // this user.
        long entry = Number("INSERT_VEHICLE_ENTRY", Entry(Unique("SD")), new { CreatedBy = user });
        long quot = Number("INSERT_QUOTATION_ENTRY", Quotation(entry), new { created_by = user });
        Number("INSERT_VEHICLE_APPROVAL", Approval(quot.ToString(), entry), new { Created_By = user });
        Number("UPDATE_QUOTATION_APPROVALDATE", new { Id = "", Approval_Date = Today, quot_no = quot });
        Number("UPDATE_INVOICE_DATE", new { quot_no = quot, invoice_date = Today, user_id = user });

        var days = Rows("GET_VEHICLE_ENTRY_DASHBORD").Single(r => r["entry_no"] == entry.ToString());
        // Every stage happens on the same day, so each day gap is 0.
        Assert.Equal(("0", "0", "0"), (days["Qout_Day"], days["Approve_Day"], days["Inv_day"]));
        Assert.Contains(Rows("GET_VEHICLE_ENTRY_DASHBORD_SEARCH", new { From = day, To = day }), r => r["entry_no"] == entry.ToString());
        // A range in the year 2000 must leave out an entry made today.
        Assert.DoesNotContain(Rows("GET_VEHICLE_ENTRY_DASHBORD_SEARCH", new { From = "20000101", To = "20001231" }), r => r["entry_no"] == entry.ToString());

        var by = Rows("GET_USER_VEHICLE_ENTRY_DASHBORD").Single(r => r["entry_no"] == entry.ToString());
        Assert.Equal((user, user, user, user, quot.ToString()), (by["Create_User"], by["Quotation_User"], by["Approve_USER"], by["Invoice_User"], by["quot_no"]));
        Assert.Contains(Rows("GET_USER_VEHICLE_ENTRY_DASHBORD_SEARCH", new { From = day, To = day }), r => r["entry_no"] == entry.ToString());
        Assert.DoesNotContain(Rows("GET_USER_VEHICLE_ENTRY_DASHBORD_SEARCH", new { From = "20000101", To = "20001231" }), r => r["entry_no"] == entry.ToString());

        var performance = Rows("GET_STAFF_PERFORMANCE_DASHBOARD").Single(r => r["username"] == user);
        var byDate = Rows("GET_USER_ENTRIES_BY_DATE", new { dt1 = day, dt2 = day }).Single(r => r["username"] == user);
        // The user is new, so the all-time and today-only counts are both exactly 1 per stage.
        foreach (var counts in new[] { performance, byDate })
            Assert.Equal(("1", "1", "1", "1"), (counts["No_of_Entry"], counts["No_of_Qoute"], counts["No_of_Approve"], counts["No_of_Invoice"]));
        // Outside the range the user is still listed, with 0 entries.
        Assert.Equal("0", Rows("GET_USER_ENTRIES_BY_DATE", new { dt1 = "20000101", dt2 = "20001231" }).Single(r => r["username"] == user)["No_of_Entry"]);
    }
}
