/*
 * Maps AnalyticalMember with key Id plus TenantCode and links it to its team by TeamId plus that
 * same TenantCode, so a member's team always has the member's tenant.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using CYVITIX.Analytics.Domain.Models.Teams;
using CYVITIX.Service.Datastore.Postgres.Enums;

namespace CYVITIX.Analytics.Persistence.EntityConfigurations.Teams;

public class AnalyticalMemberConfiguration : IEntityTypeConfiguration<AnalyticalMember>
{
    public void Configure(EntityTypeBuilder<AnalyticalMember> builder)
    {
        builder.HasKey(i => new { i.Id, i.TenantCode });

        builder.HasOne(i => i.Team)
            .WithMany(i => i.Members)
            .HasForeignKey(i => new { i.TeamId, i.TenantCode });

        builder.HasIndex(i => i.UserId);

        // Role is stored as its enum name; renaming a TeamRoleType member makes Enum.Parse throw
        // on existing rows.
        builder.Property(i => i.Role).IsRequired()
            .HasConversion(
                i => Enum.GetName(typeof(TeamRoleType), i),
                i => (TeamRoleType)Enum.Parse(typeof(TeamRoleType), i)
            );
    }
}
