/*
 * Select column context that, unlike its base, keeps aggregate functions in the suggestions.
 */
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	public class HavingContext: SelectColumnContext
	{
		#region Constructors

		public HavingContext(string name)
			: base(name)
		{
		}

		protected override bool AllowAggregateFunction { get { return true; } }

		#endregion

    }
}
