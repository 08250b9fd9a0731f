/*
 * The campaign lead counts.
 */
using CYVITIX.Analytics.Domain.Models.CallEvents;
using CYVITIX.Analytics.Domain.Models.Contacts;
using CYVITIX.Analytics.Persistence.Queries.CallEvents;
using CYVITIX.Service.Datastore.Postgres.Enums;

namespace CYVITIX.Analytics.Persistence.Tests;

public class CallEventQueryTests : IClassFixture<Database>
{
    readonly Database db;

    public CallEventQueryTests(Database db) => this.db = db;

    [Fact]
    public async Task CountCampaignLeadsAsync_counts_each_live_lead_or_contact_once()
    {
        // The other tenant's contact reuses the id customer but is a Lead, so a join that ignores
        // the tenant would count it.
        db.Save(
            new AnalyticalContact { Id = "lead", TenantCode = "mine", ContactType = ContactType.Lead },
            new AnalyticalContact { Id = "contact", TenantCode = "mine", ContactType = ContactType.Contact },
            new AnalyticalContact { Id = "customer", TenantCode = "mine", ContactType = ContactType.Customer },
            new AnalyticalContact { Id = "deleted", TenantCode = "mine", ContactType = ContactType.Lead, IsDeleted = true },
            new AnalyticalContact { Id = "customer", TenantCode = "other", ContactType = ContactType.Lead });
        // Events cover a repeated lead, a second user, a Customer, a deleted lead, another
        // campaign and another tenant.
        var events = new (string Contact, string User, string Campaign, string Tenant)[]
        {
            ("lead", "u", "c", "mine"), ("lead", "u", "c", "mine"), ("lead", "v", "c", "mine"),
            ("contact", "v", "c", "mine"), ("customer", "u", "c", "mine"), ("deleted", "u", "c", "mine"),
            ("contact", "u", "elsewhere", "mine"), ("customer", "u", "c", "other"),
        };
        // Event ids are the positions 0 to 7.
        db.Save(events.Select((e, i) => new AnalyticalCallEvent
            { Id = i.ToString(), ContactId = e.Contact, UserId = e.User, CampaignId = e.Campaign, TenantCode = e.Tenant }).ToArray());

        using var read = db.NewContext();
        var query = new AnalyticalCallEventQuery(read);

        // Campaign c reaches lead and contact in tenant mine; customer is a Customer and deleted
        // is deleted, giving 2.
        Assert.Equal(2, await query.CountCampaignLeadsAsync("mine", "c"));
        // User u reached lead twice, which counts once; u's contact event is in campaign
        // elsewhere, giving 1.
        Assert.Equal(1, await query.CountCampaignLeadsAsync("mine", "c", "u"));
    }
}
