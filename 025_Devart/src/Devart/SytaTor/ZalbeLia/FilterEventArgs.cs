/*
 * Event data for a filter change: the previous and new filter text and a list of rows.
 * ActivateSelection and SelectedIndex are writable, so a handler can set them on the same
 * instance.
 */
using System;
using System.Collections.Generic;

namespace Devart.SytaTor.ZalbeLia {
    public class FilterEventArgs : EventArgs {
        private string oldFilter;
        private string newFilter;
        /// <summary>
        /// Holds the list passed to the constructor, not a copy, so handlers see the caller's list
        /// itself.
        /// </summary>
        private IList<TreeTableRow> filteredRows;

        public FilterEventArgs(string oldFilter, string newFilter, IList<TreeTableRow> filteredRows) {
            this.oldFilter = oldFilter;
            this.newFilter = newFilter;
            this.filteredRows = filteredRows;
        }

        public string OldFilter {
            get {
                return oldFilter;
            }
        }

        public string NewFilter {
            get {
                return newFilter;
            }
        }

        public IList<TreeTableRow> FilteredRows {
            get {
                return filteredRows;
            }
        }

        public bool ActivateSelection {
            get;
            set;
        }

        /// <summary>
        /// Auto-property; it stays 0 until set.
        /// </summary>
        public int SelectedIndex {
            get;
            set;
        }
    }
}
