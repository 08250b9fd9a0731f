/*
 * Maps action items under a tenant-scoped key and ties each to its call record through
 * CallRecordId plus TenantCode, so an item can only reference a call of its own tenant; ActionType
 * is indexed.
 */
using CYVITIX.Analytics.Domain.Models.CallRecords;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace CYVITIX.Analytics.Persistence.EntityConfigurations.CallRecords;

public class AnalyticalActionItemConfiguration : IEntityTypeConfiguration<AnalyticalActionItem>
{
    public void Configure(EntityTypeBuilder<AnalyticalActionItem> builder)
    {
        builder.HasKey(i => new { i.Id, i.TenantCode });

        builder.HasOne(i => i.CallRecord)
            .WithMany(i => i.ActionItems)
            .HasForeignKey(i => new { i.CallRecordId, i.TenantCode });

        builder.HasIndex(i => i.ActionType);
    }
}
