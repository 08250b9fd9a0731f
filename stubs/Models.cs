/*
 * Stand-in for the model classes of CYVITIX.Service.Datastore.Postgres, a package that NuGet does
 * not serve. The analytics entities keep them in jsonb columns and read none of their members, so
 * they have none.
 */
namespace CYVITIX.Service.Datastore.Postgres.Models.Call
{
    public class CallProgressEvent { }
}

namespace CYVITIX.Service.Datastore.Postgres.Models.Campaign
{
    public class Assignee { }
}

namespace CYVITIX.Service.Datastore.Postgres.Models.Insights
{
    public class CallInsights { }
}

namespace CYVITIX.Service.Datastore.Postgres.Models.User
{
    public class UserStatus { }
}
