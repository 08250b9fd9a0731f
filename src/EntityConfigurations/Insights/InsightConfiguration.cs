/*
 * Maps insights under a key of Id plus TenantCode, so one Id may recur across tenants, and indexes
 * ContactId.
 */
using CYVITIX.Analytics.Domain.Models.Insights;
using CYVITIX.Service.Datastore.Postgres.Enums;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace CYVITIX.Analytics.Persistence.EntityConfigurations.Insights;

public class InsightConfiguration : IEntityTypeConfiguration<Insight>
{
    public void Configure(EntityTypeBuilder<Insight> builder)
    {
        builder.HasKey(i => new { i.Id, i.TenantCode });

        // Stored as the member name, so renaming a PhoneInsightStatus member makes older rows fail
        // Enum.Parse on read.
        builder.Property(i => i.InsightStatus)
            .IsRequired()
            .HasConversion(i => Enum.GetName(typeof(PhoneInsightStatus), i), i => (PhoneInsightStatus)Enum.Parse(typeof(PhoneInsightStatus), i));

        builder.HasIndex(i => i.ContactId);
    }
}
