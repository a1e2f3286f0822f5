// Stand-in for Telerik UI for Xamarin's auto-complete types (Telerik.XamarinForms.Input.AutoComplete), written from the app's callers.
using System;
using System.Collections;

namespace Telerik.XamarinForms.Input.AutoComplete
{
    /// <summary>Plain: a pick fills Text. Tokens: a pick is added to RadAutoCompleteView.Tokens.</summary>
    public enum SuggestionsDisplayMode
    {
        Plain,
        Tokens,
    }

    public class SuggestionItemSelectedEventArgs : EventArgs
    {
        internal SuggestionItemSelectedEventArgs(object dataItem) => DataItem = dataItem;

        /// <summary>The picked item of ItemsSource.</summary>
        public object DataItem { get; }
    }

    public class FilteredItemsChangedEventArgs : EventArgs
    {
        internal FilteredItemsChangedEventArgs(IEnumerable filteredItems) => FilteredItems = filteredItems;

        public IEnumerable FilteredItems { get; }
    }
}
