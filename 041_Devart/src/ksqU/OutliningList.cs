namespace ksqU
{
    using System.Collections.Generic;

    internal class OutliningList : List<Devart.Shell.ICollapsableRegion>
    {
        #region fields

        private List<int> lineIndexes = new List<int>();

        #endregion fields

        /// <summary>
        /// Builds the line-to-region table once, the first time it is called. Lines in no region
        /// map to -1, lines past the table return -1, and each line from a region's top to its
        /// bottom maps to that region.
        /// </summary>
        public int GetRegionIndex(int line)
        {
            if (this.lineIndexes.Count == 0)
            {
                int figure = 0;
                for (int i = 0; i < this.Count; i++)
                {
                    for (; figure < this[i].Span.Top; ++figure)
                    {
                        // Insert at the end of the list behaves as Add, because figure always
                        // equals the current count.
                        this.lineIndexes.Insert(figure, -1);
                    }
                    this.lineIndexes.Insert(figure, i);
                    ++figure;

                    for (; figure <= this[i].Span.Bottom; ++figure)
                    {
                        this.lineIndexes.Insert(figure, i);
                    }
                }
            }

            if (this.lineIndexes.Count <= line)
                return -1;

            int n = this.lineIndexes[line];
            return n;
        }
    }
}
