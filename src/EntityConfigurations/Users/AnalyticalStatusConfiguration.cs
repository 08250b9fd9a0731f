/*
 * Gives AnalyticalStatus a composite primary key of Id and TenantCode, so one Id can appear once
 * per tenant.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using CYVITIX.Analytics.Domain.Models.Users;

namespace CYVITIX.Analytics.Persistence.EntityConfigurations.Users;

public class AnalyticalStatusConfiguration : IEntityTypeConfiguration<AnalyticalStatus>
{
    public void Configure(EntityTypeBuilder<AnalyticalStatus> builder)
    {
        builder.HasKey(i => new { i.Id, i.TenantCode });
    }
}
