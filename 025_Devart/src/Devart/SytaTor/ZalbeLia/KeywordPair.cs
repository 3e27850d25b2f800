/*
 * Pairs a start token array with an end token array; both are stored as given and only readable
 * from outside, though the arrays themselves stay shared with the caller.
 */
using Devart.SytaTor.ZalbeLia;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia
{
    public class KeywordPair
    {
        public KeywordPair(int[] start, int[] end)
        {
            Start = start;
            End = end;
        }
        private int[] start;
        public int[] Start
        {
            get
            {
                return start;
            }
            private set
            {
                start = value;
            }
        }
        private int[] end;
        public int[] End
        {
            get
            {
                return end;
            }
            private set
            {
                end = value;
            }
        }
    }
}
