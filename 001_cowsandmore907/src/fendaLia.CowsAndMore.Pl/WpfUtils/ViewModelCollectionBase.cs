/*
 * Observable collection of view model items with a name that is never null: a null or blank name
 * becomes an empty string. AddRange adds items one at a time, so each item raises its own change
 * notification.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace fendaLia.CowsAndMore.Pl.WpfUtils
{
    public class ViewModelCollectionBase<TElement> : ObservableCollection<TElement> where TElement: ViewModelItemBase
    {

        public ViewModelCollectionBase(string collectionName = null)
        {
            if (string.IsNullOrWhiteSpace(collectionName))
            {
                this.CollectionName = "";
            }
            else
            {
                this.CollectionName = collectionName;
            }
        }

        public string CollectionName { get; set; }

        public void AddRange(IEnumerable<TElement> collection)
        {
            foreach (TElement single in collection)
            {
                Add(single);
            }
        }
    }
}
