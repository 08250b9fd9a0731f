/*
 * Maps call records, the parent of action items, audit events and bookmarks, under Id plus
 * TenantCode. ContactType is saved as its member name. CallEvents is kept as a JSON list in a
 * jsonb column, with one shared empty list as both default and fallback.
 */
using System.Text.Json;
using CYVITIX.Analytics.Domain.Models.CallRecords;
using CYVITIX.Service.Datastore.Postgres.Enums;
using CYVITIX.Service.Datastore.Postgres.Models.Call;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using CYVITIX.Analytics.Persistence.Extensions;

namespace CYVITIX.Analytics.Persistence.EntityConfigurations.CallRecords;

public class AnalyticalCallRecordConfiguration : IEntityTypeConfiguration<AnalyticalCallRecord>
{
    static readonly JsonSerializerOptions SerializerOptions = new() { WriteIndented = false };
    static readonly List<CallProgressEvent> FallbackCallEvents = new();
    
    public void Configure(EntityTypeBuilder<AnalyticalCallRecord> builder)
    {
        // Equality is by JSON text, with a copy as the snapshot, so EF notices events added to the
        // same CallEvents list as well as a different list assigned.
        ValueComparer<List<CallProgressEvent>> comparer = SerializerOptions.JsonValueComparer<List<CallProgressEvent>>();
        
        builder.HasKey(i => new { i.Id, i.TenantCode });
        
        builder.Property(i => i.ContactType)
            .IsRequired()
            .HasConversion(i => Enum.GetName(typeof(ContactType), i), i => (ContactType)Enum.Parse(typeof(ContactType), i));
        
        // Covering index: queries by campaign can read ContactType and Status from the index
        // alone.
        builder.HasIndex(i => i.CallCampaignId)
            .IncludeProperties(i => new { i.ContactType, i.Status });
        
        builder.Property(i => i.CallEvents)
            .IsRequired()
            .HasColumnType("jsonb")
            .HasDefaultValue(FallbackCallEvents)
            .HasConversion<string>(i => JsonSerializer.Serialize(i, SerializerOptions),
                i => JsonSerializer.Deserialize<List<CallProgressEvent>>(i, SerializerOptions) ?? FallbackCallEvents)
            .Metadata.SetValueComparer(comparer);
    }
}
