/*
 * Base for list item view models: equality and hashing use ItemId, and ordering compares the
 * ItemSort keys in turn, falling back to ItemId.
 */
using System;
using System.Collections.Generic;

namespace fendaLia.CowsAndMore.Pl.WpfUtils
{
    public abstract class ViewModelItemBase: ViewModelBase, IEqualityComparer<ViewModelItemBase>, IComparable<ViewModelItemBase>
    {
        public abstract IComparable ItemId { get; }
        public abstract IComparable[] ItemSort { get; }
        public abstract ViewModelBase ItemParent { get; internal set; }


        public bool Equals(ViewModelItemBase x, ViewModelItemBase y)
        {
            return object.Equals(x.ItemId, y.ItemId);
        }
        public int GetHashCode(ViewModelItemBase obj)
        {
            return obj.ItemId.GetHashCode();
        }

        public int CompareTo(ViewModelItemBase other)
        {
            if (other == null)
            {
                // A null item sorts after any item.
                return -1;
            }

            // Fallback when either side has no sort keys or the two sides have different key
            // counts.
            if(ItemSort == null || other.ItemSort == null || ItemSort.Length != other.ItemSort.Length)
            {
                return this.ItemId.CompareTo(other.ItemId);
            }

            int result = 0;
            // Keys are compared in order until one differs; for example, {2,"a"} against {2,"b"}
            // is decided by the second key and gives a negative result.
            for (int i = 0; i < ItemSort.Length; i++)
            {
                result = this.ItemSort[i].CompareTo(other.ItemSort[i]);
                if(result != 0)
                {
                    break;
                }
            }

            return result;
        }
    }
}
