/*
 * Gives AnalyticalTeam the composite key Id plus TenantCode, which member rows reference, and
 * stores DeviceType as its CallMedium name.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using CYVITIX.Analytics.Domain.Models.Teams;
using CYVITIX.Service.Datastore.Postgres.Enums;

namespace CYVITIX.Analytics.Persistence.EntityConfigurations.Teams;

public class AnalyticalTeamConfiguration : IEntityTypeConfiguration<AnalyticalTeam>
{
    public void Configure(EntityTypeBuilder<AnalyticalTeam> builder)
    {
        builder.HasKey(i => new { i.Id, i.TenantCode });

        // Names are stored rather than numbers, so renaming a CallMedium value makes Enum.Parse
        // throw on old rows.
        builder.Property(i => i.DeviceType).IsRequired()
            .HasConversion(
                i => Enum.GetName(typeof(CallMedium), i),
                i => (CallMedium)Enum.Parse(typeof(CallMedium), i)
            );
    }
}
