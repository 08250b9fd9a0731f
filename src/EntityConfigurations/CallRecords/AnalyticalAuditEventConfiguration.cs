/*
 * Maps audit events like action items: a composite key, and a link to the call record's
 * AuditEvents through CallRecordId and TenantCode. AuditEventType is saved as its member name.
 */
using CYVITIX.Analytics.Domain.Models.CallRecords;
using CYVITIX.Service.Datastore.Postgres.Enums;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace CYVITIX.Analytics.Persistence.EntityConfigurations.CallRecords;

public class AnalyticalAuditEventConfiguration : IEntityTypeConfiguration<AnalyticalAuditEvent>
{
    public void Configure(EntityTypeBuilder<AnalyticalAuditEvent> builder)
    {
        builder.HasKey(i => new { i.Id, i.TenantCode });

        builder.HasOne(i => i.CallRecord)
            .WithMany(i => i.AuditEvents)
            .HasForeignKey(i => new { i.CallRecordId, i.TenantCode });

        builder.Property(i => i.AuditEventType)
            .IsRequired()
            .HasConversion(i => Enum.GetName(typeof(AuditEventType), i), i => (AuditEventType)Enum.Parse(typeof(AuditEventType), i));

        // The index is on the text column, so filters by event type compare names, and renaming a
        // member leaves old rows under the former name.
        builder.HasIndex(i => i.AuditEventType);
    }
}
