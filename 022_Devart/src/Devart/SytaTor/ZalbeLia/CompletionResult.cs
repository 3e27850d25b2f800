using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Represents generated text with caret offset.
	/// </summary>
	public class CompletionResult
	{
		/// <summary>
		/// Instantiates a new <see cref="CompletionResult"/> instance.
		/// </summary>
		/// <param name="text">Generated text.</param>
		/// <param name="caretOffset">Required caret offset.</param>
		public CompletionResult(string text, int caretOffset)
		{
			// CaretOffset is kept exactly as given; no range check ties it to the length of Text.
			Text = text;
			CaretOffset = caretOffset;
		}


		#region CaretOffset

		/// <summary>
		/// Gets required caret offset.
		/// </summary>
		public int CaretOffset { get; private set; }
		
		#endregion

		#region Text

		/// <summary>
		/// Gets generated text.
		/// </summary>
		public string Text { get; private set; }

		#endregion
	}
}
