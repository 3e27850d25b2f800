/*
 * Event data that holds a LoadUpResult fixed at construction through a private setter, plus a
 * start time callers may set later.
 */
using System;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia.Highlight {
	internal class LoadUpEventArgs : EventArgs {
		/// <summary>
		/// Stays -1 until SetStartTime is called.
		/// </summary>
		private int startTime = -1;
		private LoadUpResult result;
		public LoadUpEventArgs(LoadUpResult result) {
			SetResult(result);
		}

		public int GetStartTime() {
			return startTime;
		}

		public void SetStartTime(int value) {
			startTime = value;
		}

		public LoadUpResult GetResult() {
			return result;
		}

		private void SetResult(LoadUpResult value) {
			result = value;
		}
	}
}
