using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Represents a class that processes the Group By expression.
	/// </summary>
	public class GroupByContext : SelectColumnContext
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="GroupByContext" /> class.
		/// </summary>
		/// <param name="id">An ID of a code context.</param>
		/// <param name="additionalType">Additional, if it is necessary, type of the processed expression.</param>
		public GroupByContext(CodeContexts id, BitSet additionalType = null) : base(id)
		{
			// A null additional type adds nothing.
			bool flag = additionalType != null;
			if (flag)
			{
				base.AddType(additionalType);
			}
			// Turns on column checking, as the select list does.
			base.SetProperty("AllowCheckColumns", true);
		}
	}
}
