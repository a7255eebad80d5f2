// Stand-in for the SQL Server Compact 4.0 EF6 provider (which cannot run on Linux): it hands the work to Effort's in-memory database.
using System.Data.Common;
using Effort.Provider;

namespace System.Data.Entity.SqlServerCompact
{
    public sealed class SqlCeProviderFactory : DbProviderFactory
    {
        public static readonly SqlCeProviderFactory Instance = new SqlCeProviderFactory();

        private SqlCeProviderFactory() { }

        public override DbConnection CreateConnection() => new SqlCeConnection();
        public override DbCommand CreateCommand() => EffortProviderFactory.Instance.CreateCommand();
        public override DbParameter CreateParameter() => EffortProviderFactory.Instance.CreateParameter();
        public override DbConnectionStringBuilder CreateConnectionStringBuilder() => new DbConnectionStringBuilder();
    }
}
