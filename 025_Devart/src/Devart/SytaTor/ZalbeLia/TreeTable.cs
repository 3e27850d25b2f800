/*
 * Column layout for one table. It keeps an ordered column list plus a second list holding only the
 * Sparse-sized columns, in the same relative order. Both lists are exposed through read-only
 * wrappers over the live lists. AddColumn and InsertColumn keep the two lists aligned. Changing a
 * column's SizeType after it has been added does not move it into or out of StrechColumns.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Devart.SytaTor.ZalbeLia {
    public class TreeTable {
        private List<TreeTableColumn> columns;
        private ReadOnlyCollection<TreeTableColumn> readOnlyColumns;
        private List<TreeTableColumn> strechColumns;
        private ReadOnlyCollection<TreeTableColumn> readOnlyStrechColumns;

        internal int Level;

        internal int ActualPosition;
        internal int ActualWidth;
        internal int PreferredWidth;

        internal bool IsArranged;

        public TreeTable() {
            this.columns = new List<TreeTableColumn>();
            // The wrappers view the live lists, so the Columns and StrechColumns properties
            // reflect later adds and inserts.
            this.readOnlyColumns = new ReadOnlyCollection<TreeTableColumn>(this.columns);
            this.strechColumns = new List<TreeTableColumn>();
            this.readOnlyStrechColumns = new ReadOnlyCollection<TreeTableColumn>(this.strechColumns);
        }

        public ReadOnlyCollection<TreeTableColumn> Columns {
            get {
                return this.readOnlyColumns;
            }
        }

        public ReadOnlyCollection<TreeTableColumn> StrechColumns {
            get {
                return this.readOnlyStrechColumns;
            }
        }

        public void AddColumn(TreeTableColumn column) {
            this.columns.Add(column);

            if (column.SizeType == ColumnSizeType.Sparse) {
                strechColumns.Add(column);
            }
        }

        public void InsertColumn(int index, TreeTableColumn column) {
            this.columns.Insert(index, column);

            if (column.SizeType == ColumnSizeType.Sparse) {
                // Finds the next Sparse column after the new one, so the new column can go just
                // before it in strechColumns. For example, with columns [A sparse, B, C sparse],
                // inserting X sparse at 1 gives [A, X, B, C]. The search from index 2 finds C,
                // which sits at index 1 in [A, C], so the stretch list becomes [A, X, C].
                int sparseIndex = this.columns.FindIndex(index + 1, delegate(TreeTableColumn match) {
                    return match.SizeType == ColumnSizeType.Sparse;
                });

                // No Sparse column follows the new one, so it goes at the end of the stretch list.
                if (sparseIndex < 0) {
                    strechColumns.Add(column);
                } else {
                    TreeTableColumn sparseColumn = columns[sparseIndex];
                    // Matches by reference, so the exact column instance is found even if names
                    // repeat.
                    int strechIndex = strechColumns.FindIndex(delegate(TreeTableColumn match) {
                        return match == sparseColumn;
                    });

                    strechColumns.Insert(strechIndex, column);
                }
            }
        }

        /// <summary>
        /// A linear, case-sensitive search by name that returns the first match, or null if no
        /// column matches.
        /// </summary>
        public TreeTableColumn GetColumn(string columnName) {
            for (int i = 0; i < this.columns.Count; i++) {
                TreeTableColumn column = this.columns[i];

                if (column.Name == columnName) {
                    return column;
                }
            }

            return null;
        }
    }
}
