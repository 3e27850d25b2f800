/*
 * Wraps a SnippetSubstitution for the snippet view model together with a predefined flag fixed at
 * construction, and Name reads the Id of the current Value, so it follows whatever Value is set
 * later.
 */
using Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets;

namespace Snippets.UI.ViewModel.Data
{
	public class Literal : ModelObject
	{
		private readonly bool _predefined;
		private SnippetSubstitution _value;



		public Literal(bool predefined, SnippetSubstitution value)
		{
			_predefined = predefined;
			this.Value = value;
		}
				


		public bool Predefined
		{
			get
			{
				return _predefined;
			}
		}
		
		public string Name
		{
			get
			{
				return this.Value.Id;
			}
		}


		public SnippetSubstitution Value
		{
			get
			{
				return this._value;
			}
			set
			{
				this._value = value;
			}
		}

	}

}
