/*
 * Adds two extension helpers: a whole-entry membership test on comma-separated strings, and an
 * in-place insertion sort for ObservableCollection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace RALMETEC.Broker.Plugin.Model
{
    public static class StringExt
    {
        public static Boolean ContainsUserId(this String self,string userId)
        {
            if (String.IsNullOrEmpty(userId))
            {
                return false;
            }
            // Wrapping both sides in commas matches whole entries only, so "12,34" contains "34"
            // but not "3". A null self formats to ",,", which yields false.
            var selfWithComma = String.Format(",{0},", self);
            var userIdWithComma = String.Format(",{0},", userId);
            if (selfWithComma.Contains(userIdWithComma))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
    public static class ObservableCollectionExt
    {
        public static void Sort<T>(this ObservableCollection<T> Collection, IComparer<T> comparer)
        {
            // Elements move through the indexer, so each shift raises a Replace notification. The
            // cost grows quadratically with Count.
            for (int i = 1; i < Collection.Count; i++)
            {
                T temp = Collection[i];
                int j;
                // Any positive Compare result shifts items; equal items are left in place.
                for (j = i; j > 0 && comparer.Compare(Collection[j - 1], temp) > 0; j--)
                {
                    Collection[j] = Collection[j - 1];
                }
                Collection[j] = temp;
            }
        }
    }
}
