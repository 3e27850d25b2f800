namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Represents a class that processes the Having expression.
	/// </summary>
	public class HavingContext : SelectColumnContext
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="HavingContext" /> class.
		/// </summary>
		/// <param name="id">An ID of a code context.</param>
		public HavingContext(CodeContexts id) : base(id)
		{
		}

		/// <summary>
		/// Aggregates are valid in HAVING.
		/// </summary>
		protected override bool AllowAggregateFunction
		{
			get
			{
				return true;
			}
		}
	}
}
