/*
 * Select column context that also offers join conditions.
 */
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	public class JoinConditionContext : SelectColumnContext
	{
		public JoinConditionContext(string name)
			: base(name)
		{
			AddType(DeclarationType.JoinCondition);
		}

		/// <summary>
		/// Builds a new instance from the name, then passes it to CopyTo.
		/// </summary>
		public override object Clone()
		{
			var result = new JoinConditionContext(Name);
			CopyTo(result);
			return result;
		}
	}
}
