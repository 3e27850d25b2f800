/*
 * Keeps the comparison blocks and the blocks for moved text side by side. Both start as empty
 * ComparedBlocks, can be replaced only within this assembly, and Clear empties both.
 */
namespace Devart.Shell.TextCompare {
    public sealed class ResultsContainer {
        private IComparedBlocks results;
        private IComparedBlocks moveResults;

        public IComparedBlocks Results {
            get { return results; }
            internal set { results = value; }
        }
        public IComparedBlocks MoveResults {
            get { return moveResults; }
            internal set { moveResults = value; }
        }
        public ResultsContainer() {
            Results = new ComparedBlocks();
            MoveResults = new ComparedBlocks();
        }

        public void Clear() {
            Results.Clear();
            MoveResults.Clear();
        }
    }
}
