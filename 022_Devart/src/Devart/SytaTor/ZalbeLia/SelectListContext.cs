namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Represents a class that processes the Select statement.
	/// </summary>
	public class SelectListContext : SelectColumnContext
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SelectListContext" /> class.
		/// </summary>
		/// <param name="id">An ID of a code context.</param>
		public SelectListContext(CodeContexts id) : base(id)
		{
			// This property takes 1 here and 2 in InsertDmlTargetContext.
			base.SetProperty("AllowedSmartTag", 1);
			// Turns on column checking for this list.
			base.SetProperty("AllowCheckColumns", true);
		}
	}
}
