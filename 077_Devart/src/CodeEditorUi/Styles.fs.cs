/*
 * Keeps a running count and a checkpoint copy of it, and reports None, Modified or Saved by
 * comparing the two.
 */
namespace CodeEditorUi {
	internal class RetryCounter {
		private int count;
		private int savedCount;
		public RetryCounter(int b) {
			count = b;
		}
		[System.Runtime.
   CompilerServices.
   SpecialName
  ]
  public SlotState GetState() {
			if (count == 0 && savedCount == 0) {
				return SlotState.None;
			}
			if (count != savedCount) {
				return SlotState.Modified;
			}
			return SlotState.Saved;
		}
  public void TrackIncrement(bool b) {
			// Compares the count before the increment: with checkpoint 3 and count 2, the
			// checkpoint is cleared unless b is true.
			if (savedCount > count++ && !b) {
				savedCount = 0;
			}
		}
  public bool TryDecrement() {
			return --count <= 0;
		}
  public void SaveCheckpoint() {
			if (count > 0) {
				savedCount = count;
			}
		}
	}
}
