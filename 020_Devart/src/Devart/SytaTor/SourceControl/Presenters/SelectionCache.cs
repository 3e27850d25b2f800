/*
 * Tracks which source control items are checked by storing one string key per item, built by
 * joining its type, name and owner or schema. Both AddItem overloads feed the same list, so a
 * database object and a view model match when their joined strings are equal. IsAllItemsChecked
 * makes ContainsItem true for every item. Locked freezes the selection by turning Reset and
 * AddItem into no-ops, while ContainsItem keeps answering.
 */
using System.Collections.Generic;
using Devart.SytaTor;

namespace Devart.SytaTor.SourceControl.Presenters
{
    internal class SelectionCache
    {
        private bool isAllItemsChecked;
        private bool locked;
        private List<string> checkedCollection = new List<string>(10);

        public bool IsAllItemsChecked
        {
            get { return this.isAllItemsChecked; }
            set { this.isAllItemsChecked = value; }
        }

        public bool Locked
        {
            get { return this.locked; }
            set { this.locked = value; }
        }

        public void Reset()
        {
            if (this.Locked)
                return;

            this.IsAllItemsChecked = false;
            checkedCollection.Clear();
        }

        public void AddItem(ISourceControlItemViewModel item)
        {
            if (this.Locked)
                return;

            // Duplicates are not filtered, so adding an item twice stores two equal keys;
            // ContainsItem still just matches them.
            this.checkedCollection.Add(FormatSackItem(item));
        }

        public void AddItem(IDbObject item)
        {
            if (this.Locked)
                return;

            this.checkedCollection.Add(formatDBItem(item));
        }

        public bool ContainsItem(ISourceControlItemViewModel item)
        {
            // When IsAllItemsChecked is set, the list is not searched, so its contents are ignored
            // until Reset clears the flag.
            return this.IsAllItemsChecked || this.checkedCollection.Contains(FormatSackItem(item));
        }

        private string FormatSackItem(ISourceControlItemViewModel a)
        {
            return a.Type + a.ObjectName + a.Owner;
        }

        private string formatDBItem(IDbObject a)
        {
            return a.ObjectType + a.Name + a.SchemaName;
        }
    }
}
