using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Represents completion results for specified alias.
	/// </summary>
	public class AliasedResult : CompletionResult
	{
		/// <summary>
		/// Instantiates a new <see cref="AliasedResult"/> instance.
		/// </summary>
		/// <param name="text">Generated text.</param>
		/// <param name="alias">Alias.</param>
		/// <param name="caretOffset">Required caret offset.</param>
		public AliasedResult(string text, string alias, int caretOffset) : base(text, caretOffset)
		{
			// The alias is stored alongside the generated text and is not checked against it.
			Alias = alias;
		}

		#region AliasTables

		/// <summary>
		/// Gets the alias.
		/// </summary>
		public string Alias { get; private set; }
		#endregion
	}
}
