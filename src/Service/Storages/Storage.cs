/*
 * Keeps the single VAT rate record in the local database. Both methods take the same per-instance
 * lock, so calls through one Storage run one at a time, and each call opens and disposes its own
 * context. Saving inserts the record when none exists, skips the write when the items are
 * unchanged, and otherwise replaces every item. Reading returns the first record with its items,
 * detached from tracking.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Runtime.CompilerServices;
using Resto.Front.Api.DalneNex.Extension;
using Resto.Front.Api.DalneNex.Interfaces;
using Resto.Front.Api.DalneNex.Models.Vat;

namespace Resto.Front.Api.DalneNex.Service.Storages
{
    internal sealed class Storage : IStorage
    {
        private readonly ILog _log;
        /// <summary>
        /// The lock belongs to each instance, so two Storage instances do not block each other.
        /// </summary>
        private readonly object _lock;

        public Storage(IPluginContextWrapper pluginContext)
        {
            _log = pluginContext.Log;
            _lock = new object();
        }

        public void SaveVatRateEntity(VatRateResponse vatRateResponse)
        {
            lock (_lock)
            {
                PluginLog.StartMethod(_log);

                using (var dbContext = new PluginDbContext())
                {
                    // Only the first record is used. Include loads its items so they can be
                    // compared and replaced.
                    var existsVatRateEntity = dbContext.VatRateEntities
                        .Include(x => x.Items)
                        .FirstOrDefault();

                    if (existsVatRateEntity == null)
                    {
                        existsVatRateEntity = VatRateEntity.Create(vatRateResponse.Items);
                        dbContext.VatRateEntities.Add(existsVatRateEntity);
                    }
                    else
                    {
                        // SequenceEqual compares the items pairwise in order, using the item
                        // type's own equality. The same items in a different order count as a
                        // change and trigger a rewrite.
                        if (vatRateResponse.Items.SequenceEqual(existsVatRateEntity.Items))
                        {
                            PluginLog.FinishMethod(_log);

                            return;
                        }

                        // The stored items are deleted and replaced as a whole. A null collection is
                        // created first so the new items can be added.
                        dbContext.Set<VatItem>().RemoveRange(existsVatRateEntity.Items?.ToList() ?? new System.Collections.Generic.List<VatItem>());
                        existsVatRateEntity.Items ??= new System.Collections.Generic.List<VatItem>();
                        foreach (var item in vatRateResponse.Items) existsVatRateEntity.Items.Add(item);
                    }

                    // One SaveChanges writes the insert, or the removal and re-adding, together.
                    dbContext.SaveChanges();

                    PluginLog.FinishMethod(_log);
                }
            }
        }

        public VatRateEntity GetVatRateEntity()
        {
            lock (_lock)
            {
                PluginLog.StartMethod(_log);

                using (var dbContext = new PluginDbContext())
                {
                    var vatRateEntity = dbContext.VatRateEntities
                        .AsNoTracking()
                        .Include(x => x.Items)
                        .FirstOrDefault();

                    PluginLog.FinishMethod(_log, "data", vatRateEntity);

                    return vatRateEntity;
                }
            }
        }
    }
}
