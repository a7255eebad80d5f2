/*
 * Collects disposables so they can be released together, or one at a time through Remove. Remove
 * disposes an item only if it was still in the list and reports whether it was.
 */
using System;
using Resto.Front.Api.DalneNex.Extension;

namespace Resto.Front.Api.DalneNex.Service.Project
{
    internal sealed class CompositeDisposable : IDisposable
    {
        private System.Collections.Generic.List<IDisposable> _disposables;

        public CompositeDisposable()
        {
            _disposables = new System.Collections.Generic.List<IDisposable>();
        }

        internal void Add(IDisposable item)
        {
            if(item == null)
                throw new ArgumentNullException(nameof(item));

            _disposables.Add(item);
        }

        internal bool Remove(IDisposable item)
        {
            if(item == null)
                throw new ArgumentNullException(nameof(item));

            if (_disposables.Remove(item))
            {
                item.Dispose();
                return true;
            }

            return false;
        }

        public void Dispose()
        {
            // Items are disposed in the order added; if one throws, the later ones are not
            // disposed and the exception is logged instead of rethrown.
            try
            {
                foreach (var disposable in _disposables)
                    disposable.Dispose();

                _disposables = null;
            }
            catch (Exception ex)
            {
                PluginLog.DebugError(PluginContext.Log, ex);
            }
        }
    }
}
