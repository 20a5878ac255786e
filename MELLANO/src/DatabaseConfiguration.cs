/*
 * Sets Entity Framework 6 options for the System.Data.SqlClient provider. The execution strategy,
 * provider factory and provider services are all registered under that one invariant name.
 */
using System.Data.Entity;
using System.Data.Entity.SqlServer;
using System.Data.SqlClient;

namespace MELLANO
{
    public class DatabaseConfiguration : DbConfiguration
    {
        public DatabaseConfiguration()
            : base()
        {
            // DefaultExecutionStrategy runs each operation once and does not retry transient SQL
            // failures.
            SetExecutionStrategy("System.Data.SqlClient", () => new System.Data.Entity.Infrastructure.DefaultExecutionStrategy());
            SetProviderFactory("System.Data.SqlClient", SqlClientFactory.Instance);
            SetProviderServices("System.Data.SqlClient", SqlProviderServices.Instance);
        }
    }
}
