// Stand-in for the SQL Server Compact 4.0 EF6 provider (which cannot run on Linux): it hands the work to Effort's in-memory database.
using System.Data.Common;
using System.IO;
using Effort.Provider;

namespace System.Data.Entity.SqlServerCompact
{
    // One persistent Effort database per full "Data Source" path, loaded from and saved to "<Data Source>.xml".
    public class SqlCeConnection : EffortConnection
    {
        private bool _written;

        public string FilePath { get; private set; }

        // Takes a SQL CE connection string, or the Effort one it turns into (EF copies connection strings around).
        public override string ConnectionString
        {
            get => base.ConnectionString;
            set
            {
                if (!new DbConnectionStringBuilder { ConnectionString = value ?? "" }.TryGetValue("Data Source", out var source))
                {
                    FilePath = string.IsNullOrEmpty(value) ? null : new EffortConnectionStringBuilder(value).InstanceId;
                    base.ConnectionString = value;
                    return;
                }
                var dataDirectory = AppDomain.CurrentDomain.GetData("DataDirectory") as string ?? AppDomain.CurrentDomain.BaseDirectory;
                FilePath = Path.GetFullPath(((string)source).Replace("|DataDirectory|", dataDirectory + Path.DirectorySeparatorChar));
                base.ConnectionString = new EffortConnectionStringBuilder
                {
                    InstanceId = FilePath, IsTransient = false, DataLoaderType = typeof(DataSetDataLoader), DataLoaderArgument = FilePath + ".xml",
                }.ConnectionString;
            }
        }

        protected override DbProviderFactory DbProviderFactory => SqlCeProviderFactory.Instance;

        // Effort opens a transaction only to write; the tables are saved when the connection closes.
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            _written = true;
            return base.BeginDbTransaction(isolationLevel);
        }

        public override void Close()
        {
            try { if (_written && State == ConnectionState.Open && FilePath != null) SqlCeProviderServices.Instance.Save(this); }
            finally { _written = false; base.Close(); }
        }
    }
}
