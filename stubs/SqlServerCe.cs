// Stand-in for SQL Server Compact (System.Data.SqlServerCe and its EF provider
// System.Data.Entity.SqlServerCompact), a Windows engine that can't be had on these machines.
// Only the members the CYSABEX backend and EF call: the provider factory hands out connections,
// and opening one or creating a database fails with a SqlCeException, so the backend runs to its
// own error handling.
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

    public class SqlCeConnection : DbConnection
    {
        public SqlCeConnection()
        {
        }

        public SqlCeConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public override string ConnectionString { get; set; }
        public override string Database => string.Empty;
        public override string DataSource => string.Empty;
        public override string ServerVersion => throw SqlCeException.NotInstalled();
        /// <summary>
        /// This stub always reports Closed, since no connection can open; the real SqlCeConnection
        /// reports its actual state.
        /// </summary>
        public override ConnectionState State => ConnectionState.Closed;
        protected override DbProviderFactory DbProviderFactory => new SqlCeProviderFactory();

        /// <summary>
        /// This stub always throws SqlCeException here, where the real SqlCeConnection opens the
        /// database file that the connection string names.
        /// </summary>
        public override void Open()
        {
            throw SqlCeException.NotInstalled();
        }

        public override void Close()
        {
        }

        public override void ChangeDatabase(string databaseName)
        {
            throw SqlCeException.NotInstalled();
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            throw SqlCeException.NotInstalled();
        }

        protected override DbCommand CreateDbCommand()
        {
            throw SqlCeException.NotInstalled();
        }

        public override DataTable GetSchema(string collectionName, string[] restrictionValues)
        {
            throw SqlCeException.NotInstalled();
        }
    }

    public class SqlCeCommand : IDisposable
    {
        /// <summary>
        /// Both arguments are ignored here, where the real SqlCeCommand keeps them as its
        /// CommandText and Connection.
        /// </summary>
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

        /// <summary>
        /// This stub throws instead of creating the database file, as the real SqlCeEngine does.
        /// </summary>
        public void CreateDatabase()
        {
            throw SqlCeException.NotInstalled();
        }
    }

    public class SqlCeProviderFactory : DbProviderFactory
    {
        public override DbConnection CreateConnection()
        {
            return new SqlCeConnection();
        }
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
