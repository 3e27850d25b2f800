using System;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Represents a class that processes the Join condition.
	/// </summary>
	public class JoinConditionContext : SelectColumnContext
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="JoinConditionContext" /> class.
		/// </summary>
		/// <param name="id">An ID of a code context.</param>
		public JoinConditionContext(CodeContexts id) : base(id)
		{
			// Also suggests whole join conditions.
			base.AddType(DeclarationType.JoinCondition);
		}
 
		/// <summary>
		/// Rebuilds from the id and then copies the base state, so the clone keeps JoinCondition in
		/// its types.
		/// </summary>
		public override object Clone()
		{
			JoinConditionContext joinConditionContext = new JoinConditionContext(this.Id);
			base.CopyTo(joinConditionContext);
			return joinConditionContext;
		}
	}
}
