using System;

namespace Devart.LinqInsight
{
	/// <summary>
	/// Kept as a property of the query editor's buffer: hands the errors of the text on to the
	/// buffer's error tagger.
	/// </summary>
	internal sealed class ErrorTokenHolder
	{
		private readonly Action<ErrorToken[]> update;

		internal ErrorTokenHolder(Action<ErrorToken[]> update)
		{
			this.update = update;
		}

		internal ErrorToken[] Errors { get; private set; }

		internal void KUwqpZWlhq(ErrorToken[] errors)
		{
			Errors = errors;
			update(errors);
		}
	}
}
