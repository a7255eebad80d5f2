// Stand-in for the SQL Server Compact 4.0 EF6 provider (which cannot run on Linux): it hands the work to Effort's in-memory database.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Common.CommandTrees.ExpressionBuilder;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Infrastructure.DependencyResolution;
using System.IO;
using System.Linq;
using Effort.Provider;

namespace System.Data.Entity.SqlServerCompact
{
    /// <summary>
    /// Unlike the real provider, which creates an .sdf file, creating a database here builds it in
    /// Effort's memory and only remembers its store model under the connection's file path. Save
    /// later reads every table back through a generated scan query and writes them as XML beside
    /// that path.
    /// </summary>
    public class SqlCeProviderServices : EffortProviderServices
    {
        public const string ProviderInvariantName = "System.Data.SqlServerCe.4.0";
        public static new readonly SqlCeProviderServices Instance = new SqlCeProviderServices();
        private static readonly ConcurrentDictionary<string, StoreItemCollection> Models = new ConcurrentDictionary<string, StoreItemCollection>();

        private SqlCeProviderServices()
        {
            EffortProviderConfiguration.RegisterProvider();
            AddDependencyResolver(new SingletonDependencyResolver<IDbConnectionFactory>(new SqlCeConnectionFactory(ProviderInvariantName)));
            AddDependencyResolver(new SingletonDependencyResolver<DbProviderFactory>(SqlCeProviderFactory.Instance, ProviderInvariantName));
            AddDependencyResolver(new SingletonDependencyResolver<IProviderInvariantName>(new InvariantName(), SqlCeProviderFactory.Instance));
        }

        protected override void DbCreateDatabase(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            base.DbCreateDatabase(connection, commandTimeout, storeItemCollection);
            if (connection is SqlCeConnection sqlCe && sqlCe.FilePath != null) Models[sqlCe.FilePath] = storeItemCollection;
        }

        // Dumps every table but EF's __MigrationHistory to "<Data Source>.xml", as the .sdf file would keep them.
        internal void Save(SqlCeConnection connection)
        {
            if (!Models.TryGetValue(connection.FilePath, out var model)) return;
            lock (Models) Save(connection, model);
        }

        private void Save(SqlCeConnection connection, StoreItemCollection model)
        {
            var workspace = new MetadataWorkspace(() => new EdmItemCollection(), () => model, () => null);
            var data = new DataSet("SqlCeDatabase");
            foreach (var set in model.GetItems<EntityContainer>().SelectMany(c => c.EntitySets))
            {
                var table = data.Tables.Add(set.Table ?? set.Name);
                if (table.TableName == "__MigrationHistory") { data.Tables.Remove(table); continue; }
                var row = set.Scan().BindAs("row");
                var columns = row.Project(DbExpressionBuilder.NewRow(set.ElementType.Properties.Select(p => new KeyValuePair<string, DbExpression>(p.Name, row.Variable.Property(p)))));
                var tree = new DbQueryCommandTree(workspace, DataSpace.SSpace, columns, false, true);
                using (var command = CreateDbCommandDefinition(model.ProviderManifest, tree).CreateCommand())
                {
                    command.Connection = connection;
                    using (var reader = command.ExecuteReader())
                    {
                        for (var i = 0; i < reader.FieldCount; i++)
                        {
                            var column = table.Columns.Add(reader.GetName(i), reader.GetFieldType(i));
                            if (column.DataType == typeof(DateTime)) column.DateTimeMode = DataSetDateTime.Unspecified;
                        }
                        var values = new object[reader.FieldCount];
                        while (reader.Read()) { reader.GetValues(values); table.Rows.Add(values); }
                    }
                }
            }
            var file = connection.FilePath + ".xml";
            data.WriteXml(file + ".tmp", XmlWriteMode.WriteSchema);
            if (File.Exists(file)) File.Replace(file + ".tmp", file, null); else File.Move(file + ".tmp", file);
        }

        private sealed class InvariantName : IProviderInvariantName
        {
            public string Name => ProviderInvariantName;
        }
    }
}
