/*
 * The phone insight status found for a contact.
 */
using CYVITIX.Service.Datastore.Postgres.Enums;

namespace CYVITIX.Analytics.Domain.Models.Insights;

public class Insight
{
    public string Id { get; set; }
    public string TenantCode { get; set; }
    public string ContactId { get; set; }
    public PhoneInsightStatus InsightStatus { get; set; }
}
