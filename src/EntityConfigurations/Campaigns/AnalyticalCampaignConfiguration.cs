/*
 * Maps campaigns under a tenant-scoped key and saves DiallingPreference and Priority as member
 * names. Assignees is kept as one JSON array in a jsonb column. The static serializer options and
 * the empty fallback array are shared by every call of Configure.
 */
using CYVITIX.Analytics.Domain.Models.Campaigns;
using CYVITIX.Service.Datastore.Postgres.Models.Campaign;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using CYVITIX.Analytics.Persistence.Extensions;
using System.Text.Json;
using CYVITIX.Service.Datastore.Postgres.Enums;
using Priority = cyvitix.analytics.domain.Enums.Priority;

namespace CYVITIX.Analytics.Persistence.EntityConfigurations.Campaigns;

public class AnalyticalCampaignConfiguration : IEntityTypeConfiguration<AnalyticalCampaign>
{
    static readonly JsonSerializerOptions SerializerOptions = new() { WriteIndented = false };
    static readonly Assignee[] Fallback = Array.Empty<Assignee>();
    
    public void Configure(EntityTypeBuilder<AnalyticalCampaign> builder)
    {
        // Equality is by JSON text, with a copy as the snapshot, so editing an element in place is
        // seen as a change to Assignees.
        ValueComparer<Assignee[]> comparer = SerializerOptions.JsonValueComparer<Assignee[]>();
        
        builder.HasKey(i => new { i.Id, i.TenantCode });
        
        builder.Property(i => i.DiallingPreference)
            .IsRequired()
            .HasConversion(i => Enum.GetName(typeof(DiallingPreference), i), i => (DiallingPreference)Enum.Parse(typeof(DiallingPreference), i));

        builder.Property(i => i.Priority)
            .IsRequired()
            .HasConversion(i => Enum.GetName(typeof(Priority), i), i => (Priority)Enum.Parse(typeof(Priority), i));

        builder.Property(i => i.Assignees)
            .IsRequired()
            .HasColumnType("jsonb")
            .HasDefaultValue(Fallback)
            .HasConversion<string>(i => JsonSerializer.Serialize(i, SerializerOptions),
                i => JsonSerializer.Deserialize<Assignee[]>(i, SerializerOptions) ?? Fallback)
            .Metadata.SetValueComparer(comparer);
    }
}
