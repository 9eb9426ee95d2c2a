/*
 * Drives the insert, update, list and delete-status web methods for customers, car tools, vehicle
 * brands and models, locations, insurers, company profiles and document types against the shared
 * database. Each test tags its names with a unique suffix and filters every listing by it, so rows
 * left by other tests or runs drop out of what is compared. Each listing's order is compared
 * exactly, so the indexes the tests take from a listing depend on the order the service returns.
 */
using Xunit;
using static LMS.Tests.Lms;

namespace LMS.Tests;

// The master tables that vehicle entries refer to.
public class MasterDataTests
{
    /// <summary>
    /// Keeps the rows whose l2name ends with the test's tag. A row whose l2name is NULL has no such
    /// key, counts as empty, and is dropped.
    /// </summary>
    static List<Dictionary<string, string>> Listed(string method, string tag) =>
        Rows(method).Where(r => r.GetValueOrDefault("l2name", "").EndsWith(tag)).ToList();

    [Fact]
    public void Customers_are_inserted_updated_listed_newest_first_and_hidden_when_deleted()
    {
        // Unique("") yields a space plus eight characters, so names read as "first" followed by
        // that suffix.
        string tag = Unique("");
        Assert.Equal(1, Number("INSERT_CUSTOMER", Customer("first" + tag)));
        Assert.Equal(1, Number("INSERT_CUSTOMER", Customer("second" + tag)));
        var listed = Listed("GET_CUSTOMER", tag);
        Assert.Equal(new[] { "second" + tag, "first" + tag }, listed.Select(r => r["l2name"]));
        // listed[1] is the first customer inserted, since the listing puts the second one ahead of
        // it.
        string id = listed[1]["id"];

        // The id object comes first and Customer has no id property, so both reach the service.
        // The VAT number is left unchanged and is checked to survive the update.
        Assert.Equal(1, Number("UPDATE_CUSTOMER", new { id }, Customer("renamed" + tag, City: "Jeddah")));
        var customer = Assert.Single(Rows("GET_CUSTOMER_BY_ID", new { id }));
        Assert.Equal(("renamed" + tag, "Jeddah", "310000000000003"), (customer["l2name"], customer["City"], customer["Vat_No"]));

        // Status 0 takes the customer out of GET_CUSTOMER, yet GET_CUSTOMER_BY_ID still returns
        // it, as the next two checks expect.
        Assert.Equal(1, Number("UPDATE_CUSTOMER_DELETE_STATUS", new { id, Status = 0 }));
        Assert.Equal(new[] { "second" + tag }, Listed("GET_CUSTOMER", tag).Select(r => r["l2name"]));
        Assert.Single(Rows("GET_CUSTOMER_BY_ID", new { id }));
    }

    [Fact]
    public void Car_tools_are_inserted_updated_and_listed()
    {
        string tag = Unique("");
        Assert.Equal(1, Number("INSERT_CAR_TOOL", new { l1name = "رافعة", l2name = "jack" + tag }));
        Assert.Equal(1, Number("INSERT_CAR_TOOL", new { l1name = "إطار", l2name = "spare wheel" + tag }));
        var listed = Listed("GET_CAR_TOOL", tag);
        Assert.Equal(new[] { "jack" + tag, "spare wheel" + tag }, listed.Select(r => r["l2name"]));

        // listed[0] is jack, the first tool inserted.
        string id = listed[0]["id"];
        Assert.Equal(1, Number("UPDATE_CAR_TOOL", new { id, l1name = "رافعة", l2name = "hydraulic jack" + tag }));
        Assert.Equal("hydraulic jack" + tag, Assert.Single(Rows("GET_CAR_TOOL_BY_ID", new { id }))["l2name"]);
    }

    [Fact]
    public void Vehicle_brands_are_inserted_updated_listed_and_hidden_when_deleted()
    {
        string tag = Unique("");
        Assert.Equal(1, Number("INSERT_VEHICLE_BRAND", new { l1name = "تويوتا", l2name = "Toyota" + tag }));
        Assert.Equal(1, Number("INSERT_VEHICLE_BRAND", new { l1name = "نيسان", l2name = "Nissan" + tag }));
        var listed = Listed("GET_VEHICLE_BRAND", tag);
        Assert.Equal(new[] { "Nissan" + tag, "Toyota" + tag }, listed.Select(r => r["l2name"]));

        // listed[0] is Nissan, the second brand inserted.
        string id = listed[0]["id"];
        Assert.Equal(1, Number("UPDATE_VEHICLE_BRAND", new { id, l1name = "نيسان", l2name = "Datsun" + tag }));
        Assert.Equal("Datsun" + tag, Assert.Single(Rows("GET_VEHICLE_BRAND_BY_ID", new { id }))["l2name"]);
        Assert.Equal(1, Number("UPDATE_VEHICLE_BRNAD_DELETE_STATUS", new { id, Status = 0 }));
        Assert.Equal(new[] { "Toyota" + tag }, Listed("GET_VEHICLE_BRAND", tag).Select(r => r["l2name"]));
    }

    [Fact]
    public void Vehicle_models_belong_to_a_brand_and_are_listed_with_its_name()
    {
        string tag = Unique("");
        Number("INSERT_VEHICLE_BRAND", new { l1name = "تويوتا", l2name = "Toyota" + tag });
        Number("INSERT_VEHICLE_BRAND", new { l1name = "لكزس", l2name = "Lexus" + tag });
        var brands = Listed("GET_VEHICLE_BRAND", tag);
        // Brands come back Lexus then Toyota, so index 1 is Toyota.
        string toyota = brands[1]["id"], lexus = brands[0]["id"];
        Assert.Equal(1, Number("INSERT_VEHICLE_MODEL", new { l1name = "كامري", l2name = "Camry" + tag, veh_brand = toyota }));
        Assert.Equal(1, Number("INSERT_VEHICLE_MODEL", new { l1name = "كورولا", l2name = "Corolla" + tag, veh_brand = toyota }));

        // Only the given brand's models are expected, each carrying that brand's l1name in
        // VEHICLE_BRAND_DESC.
        var models = Rows("GET_VEHICLE_MODEL_BY_BRAND", new { veh_brand = toyota });
        Assert.Equal(new[] { "Camry" + tag, "Corolla" + tag }, models.Select(r => r["l2name"]));
        Assert.All(models, m => Assert.Equal("تويوتا", m["VEHICLE_BRAND_DESC"]));

        string camry = models[0]["id"];
        // Camry is renamed ES and moved to Lexus. Afterwards Lexus has exactly that one model, and
        // the full listing shows each tagged model with its current brand id.
        Assert.Equal(1, Number("UPDATE_VEHICLE_MODEL", new { id = camry, l1name = "إي إس", l2name = "ES" + tag, veh_brand = lexus }));
        Assert.Equal("ES" + tag, Assert.Single(Rows("GET_VEHICLE_MODEL_BY_BRAND", new { veh_brand = lexus }))["l2name"]);
        Assert.Equal("ES" + tag, Assert.Single(Rows("GET_VEHICLE_MODEL_BY_ID", new { id = camry }))["l2name"]);
        Assert.Equal(new[] { ("Corolla" + tag, toyota), ("ES" + tag, lexus) },
            Listed("GET_VEHICLE_MODEL", tag).Select(r => (r["l2name"], r["veh_brand"])));

        // Status 0 drops ES from the listing, leaving Corolla.
        Assert.Equal(1, Number("UPDATE_VEHICLE_MODEL_DELETE_STATUS", new { id = camry, Status = 0 }));
        Assert.Equal(new[] { "Corolla" + tag }, Listed("GET_VEHICLE_MODEL", tag).Select(r => r["l2name"]));
    }

    [Fact]
    public void Locations_are_inserted_updated_listed_and_hidden_when_deleted()
    {
        string tag = Unique("");
        Assert.Equal(1, Number("INSERT_LOCATION", new { l1name = "الرياض", l2name = "Riyadh" + tag }));
        Assert.Equal(1, Number("INSERT_LOCATION", new { l1name = "جدة", l2name = "Jeddah" + tag }));
        var listed = Listed("GET_LOCATION", tag);
        Assert.Equal(new[] { "Jeddah" + tag, "Riyadh" + tag }, listed.Select(r => r["l2name"]));

        // listed[1] is Riyadh, the first location inserted.
        string id = listed[1]["id"];
        Assert.Equal(1, Number("UPDATE_LOCATION", new { id, l1name = "الرياض", l2name = "Riyadh north" + tag }));
        Assert.Equal("Riyadh north" + tag, Assert.Single(Rows("GET_LOCATION_BY_ID", new { id }))["l2name"]);
        Assert.Equal(1, Number("UPDATE_LOCATION_DELETE_STATUS", new { id, Status = 0 }));
        Assert.Equal(new[] { "Jeddah" + tag }, Listed("GET_LOCATION", tag).Select(r => r["l2name"]));
    }

    [Fact]
    public void Insurance_companies_are_kept_with_their_sign_in()
    {
        // Usernames drop the tag's leading space. The two insurers get different usernames so the
        // clash check below has one to find.
        string tag = Unique(""), user = "ins" + tag.Trim(), other = "other" + tag.Trim();
        Assert.Equal(1, Number("INSERT_INSURANCE", Insurance("Tawuniya" + tag, user, "secret")));
        Assert.Equal(1, Number("INSERT_INSURANCE", Insurance("Bupa" + tag, other, "secret")));
        var listed = Listed("GET_INSURANCE", tag);
        Assert.Equal(new[] { "Bupa" + tag, "Tawuniya" + tag }, listed.Select(r => r["l2name"]));
        string id = listed[1]["id"];

        // The check is expected to answer 1 for a username held by another insurer and 0 for the
        // insurer's own username.
        Assert.Equal(1, Number("CHECK_EXIST_USERNAME_INSURANCE", new { id, Username = other }));
        Assert.Equal(0, Number("CHECK_EXIST_USERNAME_INSURANCE", new { id, Username = user }));

        // Only the password changes, from secret to changed. The read-back shows the stored
        // password as sent.
        Assert.Equal(1, Number("UPDATE_INSURANCE", new { id }, Insurance("Tawuniya" + tag, user, "changed")));
        var company = Assert.Single(Rows("GET_INSURANCE_BY_ID", new { id }));
        Assert.Equal(("Tawuniya" + tag, "changed"), (company["l2name"], company["Password"]));
        Assert.Equal(id, Assert.Single(Rows("GET_INSURANCE_BY_USERNAME", new { Username = user, Password = "changed" }))["id"]);
        // CHECK_INSURANCE_ACCESS is expected to answer the insurer's id on a match and 0
        // otherwise, so the old password no longer signs in.
        Assert.Equal(long.Parse(id), Number("CHECK_INSURANCE_ACCESS", new { username = user, password = "changed" }));
        Assert.Equal(0, Number("CHECK_INSURANCE_ACCESS", new { username = user, password = "secret" }));
        Assert.Empty(Rows("GET_INSURANCE_BY_USERNAME", new { Username = user, Password = "secret" }));

        Assert.Equal(1, Number("UPDATE_INSURANCE_DELETE_STATUS", new { id, Status = 0 }));
        Assert.Equal(new[] { "Bupa" + tag }, Listed("GET_INSURANCE", tag).Select(r => r["l2name"]));
    }

    [Fact]
    public void The_company_profile_is_inserted_updated_and_hidden_when_deleted()
    {
        string tag = Unique("");
        // Local field set in which only l2name varies; logo is sent empty and logo_name is read
        // back as given.
        object Company(string l2name) => new
        {
            l1name = "ورشة", l2name, telephone = "0112222222", l1address = "الدمام", l2address = "Dammam", logo = "", logo_name = "logo.png"
        };
        Assert.Equal(1, Number("INSERT_COMPANY", Company("Branch" + tag)));
        var listed = Listed("GET_COMPANY", tag);
        string id = Assert.Single(listed)["id"];
        // The listing also holds companies other than this one.
        Assert.True(Rows("GET_COMPANY").Count > 1);

        Assert.Equal(1, Number("UPDATE_COMPANY", new { id }, Company("East branch" + tag)));
        var company = Assert.Single(Rows("GET_COMPANY_BY_ID", new { id }));
        Assert.Equal(("East branch" + tag, "Dammam", "logo.png"), (company["l2name"], company["l2address"], company["logo_name"]));
        Assert.Equal(1, Number("UPDATE_COMPANY_DELETE_STATUS", new { id, Status = 0 }));
        // After Status 0 the tagged company is gone from GET_COMPANY.
        Assert.Empty(Listed("GET_COMPANY", tag));
    }

    [Fact]
    public void Document_types_are_inserted_updated_and_switched_off()
    {
        string tag = Unique("");
        Assert.Equal(1, Number("INSERT_DOCUEMNT_TYPE", new { Type = "1", Name = "Police report" + tag, Status = "1", Aname = "تقرير المرور" }));
        Assert.Equal(1, Number("INSERT_DOCUEMNT_TYPE", new { Type = "1", Name = "Estimate" + tag, Status = "1", Aname = "تقدير" }));
        // Document types carry Name rather than l2name, so the tag filter is written inline
        // instead of using Listed.
        var types = Rows("GET_DOCUMENTS_TYPE").Where(r => r["Name"].EndsWith(tag)).ToList();
        Assert.Equal(new[] { "Police report" + tag, "Estimate" + tag }, types.Select(r => r["Name"]));

        // Id and the other field names keep the casing the service's parameters use.
        string Id = types[0]["Id"];
        Assert.Equal(1, Number("UPDATE_DOCUEMNT_TYPE", new { Id, Type = "2", Name = "Najm report" + tag, Status = "1", Aname = "تقرير نجم" }));
        // The status change is a separate call after the full update, and the read-back checks
        // that both took effect.
        Assert.Equal(1, Number("UPDATE_DOCUEMNT_TYPE_STATUS", new { Id, Status = "0" }));
        var updated = Rows("GET_DOCUMENTS_TYPE").Single(r => r["Id"] == Id);
        Assert.Equal(("2", "Najm report" + tag, "تقرير نجم", "0"), (updated["Type"], updated["Name"], updated["Aname"], updated["Status"]));
    }
}
