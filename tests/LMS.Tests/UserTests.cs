/*
 * Creates users and checks their listing, update, language, password sign-in and page privileges.
 * It then reads the fixed reference lists: statuses, entry types, follow-up statuses, items and
 * language texts. Usernames are unique per test with the space removed, and user listings are
 * filtered to them.
 */
using Xunit;
using static LMS.Tests.Lms;

namespace LMS.Tests;

// Users, their sign-in and their pages, and the reference lists.
public class UserTests
{
    /// <summary>
    /// Status is posted as 1 or 0, and the listing is expected to show it as Active or InActive.
    /// The email address is built from the username.
    /// </summary>
    static object User(string username, string password = "pass1", int Status = 1, string Name = "Sara") => new
    {
        username, password, perm_group = "1", Name, Mobile_no = "0555555555", Email_address = username + "@workshop.example",
        Created_by = "admin", Approval_limit = "10000", Status
    };

    [Fact]
    public void Users_are_inserted_updated_listed_and_keep_their_language()
    {
        string user = Unique("u").Replace(" ", ""), other = Unique("u").Replace(" ", "");
        Assert.Equal(1, Number("INSERT_USER", User(user)));
        Assert.Equal(1, Number("INSERT_USER", User(other, Status: 0)));
        var listed = Rows("GET_USER").Where(r => r["username"] == user || r["username"] == other).ToList();
        // The creation date is expected as dd/MM/yyyy. The listing leaves the password out, while
        // GET_USER_BY_USERNAME includes it.
        Assert.Equal(new[] { (user, "Active"), (other, "InActive") }, listed.Select(r => (r["username"], r["Status"])));
        Assert.Matches(@"^\d\d/\d\d/\d{4}$", listed[0]["Create_date"]);
        Assert.All(listed, r => Assert.DoesNotContain("password", r.Keys));

        // User carries no id, so the update finds the user by username.
        Assert.Equal(1, Number("UPDATE_USER", User(user, "pass2", Name: "Sara Ahmed")));
        var updated = Assert.Single(Rows("GET_USER_BY_USERNAME", new { username = user }));
        Assert.Equal(("Sara Ahmed", "pass2", "Active"), (updated["Name"], updated["password"], updated["Status"]));

        // The language is saved with the username as user_id and read back through the sign-in
        // query.
        Assert.Equal(1, Number("SAVE_USER_LANG", new { user_id = user, def_lang = "ar" }));
        Assert.Equal("ar", Assert.Single(Rows("GET_USER_INFORMATION", new { Username = user, Password = "pass2" }))["def_lang"]);
    }

    [Fact]
    public void Users_sign_in_with_their_password_only()
    {
        string user = Unique("u").Replace(" ", "");
        Number("INSERT_USER", User(user));
        // A wrong password answers 0 here, and the information query below returns no row for it.
        Assert.Equal(1, Number("CHECK_USER_ACCESS", new { username = user, password = "pass1" }));
        Assert.Equal(0, Number("CHECK_USER_ACCESS", new { username = user, password = "wrong" }));
        var information = Assert.Single(Rows("GET_USER_INFORMATION", new { Username = user, Password = "pass1" }));
        Assert.Equal((user, "Sara", "1"), (information["username"], information["Name"], information["perm_group"]));
        Assert.Empty(Rows("GET_USER_INFORMATION", new { Username = user, Password = "wrong" }));
    }

    [Fact]
    public void Pages_are_assigned_limited_and_taken_back()
    {
        string user = Unique("u").Replace(" ", "");
        Number("INSERT_USER", User(user));
        // The group's pages must not include any of the listed ids.
        var grouped = Rows("GET_PAGE_BY_USER_PRIVILEGE_GROUP").Select(r => int.Parse(r["ID"])).ToList();
        Assert.NotEmpty(grouped);
        Assert.DoesNotContain(grouped, id => new[] { 1, 2, 6, 7, 8, 10, 15 }.Contains(id));
        // The count of unassigned pages before any grant, compared again after two grants.
        int pages = Rows("GET_NOT_ASSIGNED_PAGE_BY_USER_ID", new { username = user }).Count;
        Assert.Empty(Rows("GET_ASSIGNED_PAGE_BY_USER_ID", new { username = user }));

        Assert.Equal(1, Number("INSERT_USER_PRIVILEGE", new { USERNAME = user, TYPE_ID = "1", VALUE_ID = "3" }));
        Assert.Equal(1, Number("INSERT_USER_PRIVILEGE", new { USERNAME = user, TYPE_ID = "1", VALUE_ID = "9" }));
        // Page 9 is given a user limit, which comes back as USER_LIMIT on its assigned row.
        Assert.Equal(1, Number("UPDATE_USER_LIMIT_PRIVIELGE", new { ID = "9", USER_LIMIT = "5000", USERNAME = user }));
        var assigned = Rows("GET_ASSIGNED_PAGE_BY_USER_ID", new { username = user });
        // Assigned pages come back with state "checked", and the unassigned count drops by exactly
        // the two grants.
        Assert.Equal(new[] { ("3", "checked"), ("9", "checked") }, assigned.Select(r => (r["ID"], r["state"])));
        Assert.Equal(5000, decimal.Parse(assigned[1]["USER_LIMIT"]));
        var notAssigned = Rows("GET_NOT_ASSIGNED_PAGE_BY_USER_ID", new { username = user }).Select(r => r["ID"]).ToList();
        Assert.Equal(pages - 2, notAssigned.Count);
        Assert.DoesNotContain("3", notAssigned);

        // Only page 3 is taken back, leaving 9 as the single assigned page.
        Assert.Equal(1, Number("DELETE_PRIVIELGE", new { VALUE_ID = 3, USERNAME = user }));
        Assert.Equal("9", Assert.Single(Rows("GET_ASSIGNED_PAGE_BY_USER_ID", new { username = user }))["ID"]);
    }

    [Fact]
    public void Reference_lists_are_read()
    {
        var statuses = Rows("GET_STATUS");
        // Statuses are expected in sno order, compared as numbers.
        Assert.Equal(statuses.OrderBy(s => int.Parse(s["sno"])), statuses);
        Assert.Equal("Work completed", statuses.Single(s => s["id"] == "7")["l2name"]);
        Assert.Equal("Total loss", statuses.Single(s => s["id"] == "9")["l2name"]);
        Assert.Equal(new[] { "1", "2" }, Rows("GET_ENTRYTYPE").Select(r => r["id"]));
        Assert.NotEmpty(Rows("GET_FOLLOWUP_STATUS").Select(r => r["Status_Name"]));
        // Every item is expected to have a positive price.
        Assert.All(Rows("GET_ITEM"), item => Assert.True(decimal.Parse(item["price"]) > 0));

        // Arabic texts come from column l1 and English from l2, each keyed by sKey. ToDictionary
        // throws on a duplicate key.
        var arabic = Rows("GET_LANGUGE_DETAILS", new { type = "AR" }).ToDictionary(r => r["sKey"], r => r["l1"]);
        var english = Rows("GET_LANGUGE_DETAILS", new { type = "EN" }).ToDictionary(r => r["sKey"], r => r["l2"]);
        Assert.Equal(("العميل", "Customer"), (arabic["customer"], english["customer"]));
    }
}
