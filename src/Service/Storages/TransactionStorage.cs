/*
 * Stores and looks up transaction records, each tying an order id, order number, invoice number
 * and receipt text together. Every method opens its own PluginDbContext and runs under the
 * instance's lock, so calls on the same instance never overlap. Reads use AsNoTracking and return
 * detached records, while ResolveOriginalOrderId loads a record with tracking, links a partial
 * order id to it and saves. GetByOrderId finds records by either their own order id or a linked
 * partial one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Resto.Front.Api.DalneNex.Extension;
using Resto.Front.Api.DalneNex.Interfaces;

namespace Resto.Front.Api.DalneNex.Service.Storages
{
    internal sealed class TransactionStorage : ITransactionStorage
    {
        private readonly ILog _log;
        /// <summary>
        /// Guards every method, but as a lock object per instance, so separate instances do not
        /// exclude each other.
        /// </summary>
        private readonly object _lock;

        public TransactionStorage(IPluginContextWrapper pluginContext)
        {
            _log = pluginContext.Log;
            _lock = new object();
        }

        public void Save(Guid orderId, int orderNumber, int invoiceNumber, string receiptTxt)
        {
            lock (_lock)
            {
                _log.StartMethod();

                using var dbContext = new PluginDbContext();
                var transaction = Transaction.Create(orderId, orderNumber, invoiceNumber, receiptTxt);
                _log.DebugInfo("transaction", transaction);
                dbContext.Transactions.Add(transaction);
                
                // Nothing is written until SaveChanges, and an exception there leaves the record
                // unsaved and reaches the caller.
                dbContext.SaveChanges();
                
                _log.FinishMethod();
            }
        }

        public Transaction? GetByInvoiceNumber(int invoiceNumber)
        {
            lock (_lock)
            {
                _log.StartMethod();
                using var dbContext = new PluginDbContext();
                // Returns the first match with no set order, or null when no record has that
                // invoice number.
                var transaction = dbContext.Transactions.AsNoTracking()
                    .FirstOrDefault(x => x.InvoiceNumber == invoiceNumber);
                _log.FinishMethod("transaction", transaction);
                return transaction;
            }
        }

        public Transaction? GetLast()
        {
            lock (_lock)
            {
                _log.StartMethod();

                using var dbContext = new PluginDbContext();
                // The record with the greatest Id wins, and the result is null when the table is
                // empty.
                var transaction = dbContext.Transactions
                    .AsNoTracking()
                    .OrderByDescending(x => x.Id)
                    .FirstOrDefault();

                _log.FinishMethod("transaction", transaction);
                return transaction;
            }
        }

        public void ResolveOriginalOrderId(Guid? originalOrderId, Guid partialOrderId)
        {
            lock (_lock)
            {
                _log.StartMethod();
                
                if(originalOrderId == null)
                {
                    _log.FinishMethod("pastOrderId is null");
                    return;
                }
                
                using var dbContext = new PluginDbContext();
                // This query is tracked, so the change made below is saved; when several records
                // share the order, the one with the greatest Id is linked.
                var transaction = dbContext.Transactions
                    .Where(x => x.OrderId == originalOrderId)
                    .OrderByDescending(x => x.Id)
                    .FirstOrDefault();
                
                if(transaction == null)
                {
                    _log.FinishMethod("transaction is null");
                    return;
                }
                transaction.AddPartialOrderId(partialOrderId);
                dbContext.SaveChanges();

                _log.FinishMethod("transaction", transaction);
            }
        }

        public IReadOnlyCollection<Transaction> GetByOrderId(Guid? orderId)
        {
            lock (_lock)
            {
                _log.StartMethod();
                
                if(orderId == null)
                {
                    _log.FinishMethod("orderId is null");
                    return Array.Empty<Transaction>();
                }
                
                using var dbContext = new PluginDbContext(); 
                // The query is built lazily, and ToList below runs it before the context is
                // disposed at the end of the scope.
                var transactions = dbContext.Transactions.AsNoTracking().Where(x => x.OrderId == orderId || x.PartialOrderId == orderId);
                _log.FinishMethod("transaction", transactions);
                return transactions.ToList();
            }
        }
    }
}
