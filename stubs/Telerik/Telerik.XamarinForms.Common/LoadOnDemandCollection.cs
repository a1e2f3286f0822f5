// Stand-in for Telerik UI for Xamarin's LoadOnDemandCollection<T> (Telerik.XamarinForms.Common), written from the app's callers.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Telerik.XamarinForms.Common
{
    /// <summary>
    /// An observable collection that fetches its next page from a loader when a data control
    /// (RadDataGrid's "load more" row) asks for more items.
    /// </summary>
    public class LoadOnDemandCollection<T> : ObservableCollection<T>, ILoadOnDemandSource
    {
        readonly Func<CancellationToken, IEnumerable<T>> loader;

        public LoadOnDemandCollection(Func<CancellationToken, IEnumerable<T>> loader)
        {
            this.loader = loader ?? throw new ArgumentNullException(nameof(loader));
        }

        // The loader runs on a worker thread (it may block, e.g. Task.Delay(..., token).Wait());
        // the items are appended back on the caller's context. Returns how many were added.
        async Task<int> ILoadOnDemandSource.LoadMoreAsync(CancellationToken token)
        {
            var items = await Task.Run(() => loader(token)?.ToList() ?? new List<T>(), token);
            token.ThrowIfCancellationRequested();
            foreach (var item in items)
                Add(item);
            return items.Count;
        }
    }

    /// <summary>What a data control needs from a load-on-demand collection, whatever its item type.</summary>
    internal interface ILoadOnDemandSource
    {
        Task<int> LoadMoreAsync(CancellationToken token);
    }
}
