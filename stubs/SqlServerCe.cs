// Stand-in for SQL Server Compact (System.Data.SqlServerCe and its EF provider
// System.Data.Entity.SqlServerCompact), a Windows engine that can't be had on these machines.
// Only the members the CYSABEX backend calls: opening a connection or creating a database fails
// with a SqlCeException, so the backend runs to its own error handling.
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.SqlServerCe;

namespace System.Data.SqlServerCe
{
    public class SqlCeException : Exception
    {
        public SqlCeException(string message)
            : base(message)
        {
        }

        internal static SqlCeException NotInstalled()
        {
            return new SqlCeException("The SQL Server Compact engine is not installed on this machine.");
        }
    }

    public class SqlCeConnection : IDisposable
    {
        public SqlCeConnection(string connectionString)
        {
        }

        public void Open()
        {
            throw SqlCeException.NotInstalled();
        }

        public DataTable GetSchema(string collectionName, string[] restrictionValues)
        {
            throw SqlCeException.NotInstalled();
        }

        public void Dispose()
        {
        }
    }

    public class SqlCeCommand : IDisposable
    {
        public SqlCeCommand(string commandText, SqlCeConnection connection)
        {
        }

        public int ExecuteNonQuery()
        {
            throw SqlCeException.NotInstalled();
        }

        public void Dispose()
        {
        }
    }

    public class SqlCeEngine
    {
        public SqlCeEngine(string connectionString)
        {
        }

        public void CreateDatabase()
        {
            throw SqlCeException.NotInstalled();
        }
    }

    public class SqlCeProviderFactory : DbProviderFactory
    {
    }
}

namespace System.Data.Entity.SqlServerCompact
{
    public class SqlCeProviderServices : DbProviderServices
    {
        public static SqlCeProviderServices Instance { get; } = new SqlCeProviderServices();

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, System.Data.Entity.Core.Common.CommandTrees.DbCommandTree commandTree)
        {
            throw SqlCeException.NotInstalled();
        }

        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            throw SqlCeException.NotInstalled();
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            throw SqlCeException.NotInstalled();
        }
    }
}
