/*
 * Maps DailyUserInsight with key Id plus TenantCode and allows one row per user and date. It
 * stores two CallInsights objects and a UserStatus list as compact System.Text.Json text in jsonb
 * columns. Each column falls back to a shared instance when the stored JSON reads as null.
 */
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using CYVITIX.Analytics.Persistence.Extensions;
using CYVITIX.Analytics.Domain.Models.Insights;
using CYVITIX.Service.Datastore.Postgres.Models.Insights;
using CYVITIX.Service.Datastore.Postgres.Models.User;

namespace CYVITIX.Analytics.Persistence.EntityConfigurations.Insights;

public class DailyUserInsightConfiguration : IEntityTypeConfiguration<DailyUserInsight>
{
    private static readonly JsonSerializerOptions SerializerOptions = new()
    {
        WriteIndented = false
    };

    /// <summary>
    /// These shared instances serve as column defaults and as the result of null deserialization,
    /// so every such entity gets the same object.
    /// </summary>
    private static readonly CallInsights FallbackCallInsights = new();
    private static readonly List<UserStatus> FallbackUserStatus = new();

    public void Configure(EntityTypeBuilder<DailyUserInsight> builder)
    {
        builder.HasKey(i => new { i.Id, i.TenantCode });

        // TenantCode is not part of this index, so a user has at most one row per date across all
        // tenants.
        builder.HasIndex(i => new { i.UserId, i.Date })
            .IsUnique();

        // Both comparers compare the JSON text and keep a copy as the snapshot, so a change made in
        // place to the loaded object or list is saved.
        var callInsightsComparer = SerializerOptions.JsonValueComparer<CallInsights>();

        var userStatusesComparer = SerializerOptions.JsonValueComparer<List<UserStatus>>();

        builder.Property(i => i.InboundCallInsight).IsRequired()
            .HasColumnType("jsonb")
            .HasDefaultValue(FallbackCallInsights)
            .HasConversion(
                i => JsonSerializer.Serialize(i, SerializerOptions),
                i => JsonSerializer.Deserialize<CallInsights>(i, SerializerOptions) ?? FallbackCallInsights)
            .Metadata.SetValueComparer(callInsightsComparer);

        builder.Property(i => i.OutboundCallInsight).IsRequired()
            .HasColumnType("jsonb")
            .HasDefaultValue(FallbackCallInsights)
            .HasConversion(
                i => JsonSerializer.Serialize(i, SerializerOptions),
                i => JsonSerializer.Deserialize<CallInsights>(i, SerializerOptions) ?? FallbackCallInsights)
            .Metadata.SetValueComparer(callInsightsComparer);

        builder.Property(i => i.UserStatuses).IsRequired()
            .HasColumnType("jsonb")
            .HasDefaultValue(FallbackUserStatus)
            .HasConversion(
                i => JsonSerializer.Serialize(i, SerializerOptions),
                i => JsonSerializer.Deserialize<List<UserStatus>>(i, SerializerOptions) ?? FallbackUserStatus)
            .Metadata.SetValueComparer(userStatusesComparer);
    }
}
