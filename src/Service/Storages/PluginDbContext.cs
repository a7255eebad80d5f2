/*
 * Entity Framework context over a SQL Server Compact file that stores VAT rate entities and
 * transactions. The file sits in a folder named after the assembly, under the data storage
 * directory supplied by the plugin integration. Each new context rebuilds the connection string,
 * creates the folder when it is missing, and creates the database when it is absent.
 */
using System.Data.Entity;
using System.IO;
using System.Reflection;
using Resto.Front.Api.DalneNex;
using Resto.Front.Api.DalneNex.Extension;

namespace Resto.Front.Api.DalneNex.Service.Storages
{
    [DbConfigurationType(typeof(DBContextConfig))]
    internal class PluginDbContext : DbContext
    {
        private const string ConnectionStringFormat = "Persist Security Info = False; Data Source = {0}; File Mode = 'Read Write'; Max Database Size = 2048; SSCE:Default Lock Timeout=300000; Flush interval = 1";

        public DbSet<VatRateEntity> VatRateEntities { get; set; }

        public DbSet<Transaction> Transactions { get; set; }

        private static string ConnectionString => string.Format(ConnectionStringFormat, DatabaseFileFullPath);

        private static string DatabaseFileFullPath => Path.Combine(StorageFolderPath, DbFileName);

        private static string _storageFolderPath;

        /// <summary>
        /// The path is built once and cached. CreateDirectory still runs on every read, so a folder
        /// removed while running is made again; it does nothing when the folder exists.
        /// </summary>
        private static string StorageFolderPath
        {
            get
            {
                if (string.IsNullOrEmpty(_storageFolderPath))
                {
                    _storageFolderPath = Path.Combine(RootFolderName, SubFolderName);
                }
                Directory.CreateDirectory(_storageFolderPath);
                return _storageFolderPath;
            }
        }

        private static string SubFolderName => typeof(PluginDbContext).Assembly.GetName().Name;

        private static string DbFileName => $"{ Assembly.GetExecutingAssembly().GetName().Name }.sdf";

        private static string RootFolderName => PluginContext.Integration.GetDataStorageDirectoryPath();

        /// <summary>
        /// The connection string is built twice here, once for the base constructor and once for
        /// the log, and each build touches the folder.
        /// </summary>
        public PluginDbContext() : base(ConnectionString)
        {
            PluginLog.DebugInfo(PluginContext.Log, $"ConnectionString", ConnectionString);

            // Creates the file and schema on first use. Later constructions find the database
            // already there.
            Database.CreateIfNotExists();
        }
    }
}
