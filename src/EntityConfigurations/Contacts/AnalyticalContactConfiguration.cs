/*
 * Maps contacts with a composite key of Id and TenantCode and saves ContactType as its member
 * name. Reordering the enum leaves stored rows valid, but a stored name that is no longer a member
 * makes Enum.Parse throw on read.
 */
using CYVITIX.Analytics.Domain.Models.Contacts;
using CYVITIX.Service.Datastore.Postgres.Enums;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace CYVITIX.Analytics.Persistence.EntityConfigurations.Contacts;

public class AnalyticalContactConfiguration : IEntityTypeConfiguration<AnalyticalContact>
{
    public void Configure(EntityTypeBuilder<AnalyticalContact> builder)
    {
        builder.HasKey(i => new { i.Id, i.TenantCode });

        // Column configuration
        builder.Property(i => i.ContactType)
            .IsRequired()
            .HasConversion(i => Enum.GetName(typeof(ContactType), i), i => (ContactType)Enum.Parse(typeof(ContactType), i));
    }
}
