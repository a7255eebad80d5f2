/*
 * Registers the SQL Server Compact 4.0 provider with Entity Framework, so contexts using this
 * configuration can open .sdf files.
 */
using System.Data.Entity;
using System.Data.Entity.SqlServerCompact;

namespace Resto.Front.Api.DalneNex.Service.Storages
{
    internal class DBContextConfig : DbConfiguration
    {
        public DBContextConfig()
        {
            SetProviderServices("System.Data.SqlServerCe.4.0", SqlCeProviderServices.Instance);
        }
    }
}
