namespace Devart.LinqInsight
{
	/// <summary>
	/// An error in the query editor's text: its offset, length and message.
	/// </summary>
	internal sealed class ErrorToken
	{
		internal ErrorToken(int position, int length, string message)
		{
			Position = position;
			Length = length;
			Message = message;
		}

		public int Position { get; private set; }
		public int Length { get; private set; }
		public string Message { get; private set; }
	}
}
