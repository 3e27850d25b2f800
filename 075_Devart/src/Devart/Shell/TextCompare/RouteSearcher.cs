/*
 * Base for dynamic programming searches that align two sequences and return the alignment as a
 * list of comparison states. GetComparisonStates builds the first matrix row and lets a subclass
 * fill the rest through GetRouteInternal. It then backtracks through the stored directions from
 * the bottom-right corner.
 */
using System.Collections.Generic;

namespace Devart.Shell.TextCompare {
    internal abstract class RouteSearcher<T> {
        protected const byte DiagonalDirection = 0;
        protected const byte LeftDirection = 1;
        protected const byte UpDirection = 2;
        protected const byte SkipDirection = 3;

        protected const uint MaxCostValue = 400;
        protected const uint CostStep = 8;
        protected const uint InitialCost = 0x80000000;

        /// <summary>
        /// The backtrack reads 2-bit directions from rows 1 to n1 of packedDirections, so the
        /// override fills those cells, starting from the first row passed in costdirs1.
        /// </summary>
        protected abstract void GetRouteInternal(T[] items1, T[] items2, uint[] costdirs1, uint[] costdirs2, byte[][] packedDirections);

        protected abstract bool Equals(T item1, T item2);

        protected abstract uint GetInsertCost(T item);

        protected ComparisonState[] GetComparisonStates(T[] items1, T[] items2) {
            int n1 = items1.Length;
            int n2 = items2.Length;
            if (n1 + n2 == 0)
                return new ComparisonState[0];

            uint[] curMatrixLine = new uint[n2 + 1];
            uint[] prevMatrixLine = new uint[n2 + 1];

            byte[][] packedDirections = new byte[n1 + 1][];
            // Directions take 2 bits, four per byte, so n2 / 4 + 1 bytes cover columns 0 to n2.
            // Example: n2 = 10 gives 3 bytes, which is 12 slots for 11 columns.
            int length = n2 / 4 + 1;

            for (int i = 0; i <= n1; i++) {
                packedDirections[i] = new byte[length];
            }
            // The first row starts at InitialCost and adds the insert cost of each target item,
            // with UpDirection OR'd into every value. Row 0 of the directions is all Up, so a
            // route that reaches it only inserts target items.
            uint i2 = InitialCost;
            curMatrixLine[0] = i2 | UpDirection;
            for (int j = 1; j <= n2; j++) {
                i2 += GetInsertCost(items2[j - 1]);
                curMatrixLine[j] = i2 | UpDirection;
            }

            ArrayPacker.Fill2BitsArrayWithValue(packedDirections[0], UpDirection);

            GetRouteInternal(items1, items2, curMatrixLine, prevMatrixLine, packedDirections);

            List<ComparisonState> res = new List<ComparisonState>(n1 + n2);
            int index1 = n1;
            int index2 = n2;
            // Diagonal yields Equal or Changed depending on Equals. Left yields InsertSource,
            // which, like a diagonal, consumes one item on each side; Up consumes a target item
            // and Skip a source item. The walk stops when either index reaches 0, the rest is
            // filled with deletions or insertions, and the list is reversed into forward order.
            // Example: n1 = 0 and n2 = 3 read Up once, then add two more target insertions.
            do {
                ComparisonState direction;
                switch (ArrayPacker.GetValueFrom2BitsArray(packedDirections[index1], index2)) {
                    case DiagonalDirection:
                        direction = Equals(items1[index1 - 1], items2[index2 - 1]) ? ComparisonState.Equal : ComparisonState.Changed;
                        break;
                    case LeftDirection:
                        direction = ComparisonState.InsertSource;
                        break;
                    case UpDirection:
                        direction = ComparisonState.InsertTatget;
                        break;
                    case SkipDirection:
                        direction = ComparisonState.DeleteLine;
                        break;
                    default:
                        direction = ComparisonState.Changed;
                        break;
                }

                res.Add(direction);
                if (direction == ComparisonState.DeleteLine) {
                    index1--;
                }
                else if (direction == ComparisonState.InsertTatget) {
                    index2--;
                }
                else {
                    index1--;
                    index2--;
                }

            } while (index1 != 0 && index2 != 0);

            while (index1-- > 0) {
                res.Add(ComparisonState.DeleteLine);
            }

            while (index2-- > 0) {
                res.Add(ComparisonState.InsertTatget);
            }
            res.Reverse();
            return res.ToArray();
        }
    }
}
