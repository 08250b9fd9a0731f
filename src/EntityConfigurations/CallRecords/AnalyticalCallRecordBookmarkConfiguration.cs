/*
 * Maps bookmarks under a tenant-scoped key and links each to its call record's Bookmarks by
 * CallRecordId and TenantCode.
 */
using CYVITIX.Analytics.Domain.Models.CallRecords;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace CYVITIX.Analytics.Persistence.EntityConfigurations.CallRecords;

public class AnalyticalCallRecordBookmarkConfiguration : IEntityTypeConfiguration<AnalyticalCallRecordBookmark>
{
    public void Configure(EntityTypeBuilder<AnalyticalCallRecordBookmark> builder)
    {
        builder.HasKey(i => new { i.Id, i.TenantCode });

        builder.HasOne(i => i.CallRecord)
            .WithMany(i => i.Bookmarks)
            .HasForeignKey(i => new { i.CallRecordId, i.TenantCode });

        // TenantCode and CallRecordId are included in the index, so a lookup by template can
        // return the call keys without reading the table.
        builder.HasIndex(i => i.BookmarkTemplateId)
            .IncludeProperties(i => new { i.TenantCode, i.CallRecordId });
    }
}
