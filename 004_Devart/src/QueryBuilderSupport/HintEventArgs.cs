using System;

namespace QueryBuilderSupport
{
	/// <summary>
	/// Carries the hint text back from HintNeeded handlers.
	/// </summary>
	internal class HintEventArgs : EventArgs
	{
		private string hint;

		public string Hint
		{
			get
			{
				return hint;
			}
			set
			{
				hint = value;
			}
		}

		public HintEventArgs()
		{
		}
	}
}
