// Stand-in for the SQL Server Compact 4.0 EF6 provider (which cannot run on Linux): it hands the work to Effort's in-memory database.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Effort.DataLoaders;

namespace System.Data.Entity.SqlServerCompact
{
    // Effort data loader over the DataSet XML (with schema) that SqlCeProviderServices saves; Argument is the file path.
    public class DataSetDataLoader : IDataLoader, ITableDataLoaderFactory
    {
        private DataSet _data;

        public string Argument { get; set; }

        public ITableDataLoaderFactory CreateTableDataLoaderFactory()
        {
            _data = new DataSet();
            if (File.Exists(Argument)) _data.ReadXml(Argument, XmlReadMode.ReadSchema);
            return this;
        }

        public ITableDataLoader CreateTableDataLoader(TableDescription table) => new TableLoader { Table = _data.Tables[table.Name], Description = table };

        public void Dispose() { }

        private sealed class TableLoader : ITableDataLoader
        {
            public DataTable Table;
            public TableDescription Description;

            public IEnumerable<object[]> GetData() => Table?.Rows.Cast<DataRow>().Select(row => Description.Columns
                .Select(c => Table.Columns.Contains(c.Name) && row[c.Name] != DBNull.Value ? row[c.Name] : null).ToArray()) ?? Enumerable.Empty<object[]>();
        }
    }
}
