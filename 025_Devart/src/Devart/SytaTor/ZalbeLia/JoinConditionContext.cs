/*
 * Select column context that also offers join conditions. Clone builds a fresh instance by name
 * and then copies this context's state onto it, so the copy stays a JoinConditionContext.
 */
using System;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	public class JoinConditionContext : SelectColumnContext
	{
		#region Constructors

		public JoinConditionContext(string name)
			: base(name)
		{
			this.AddType(DeclarationType.JoinCondition);
		}
		#endregion

        public override Object Clone()
        {
            var clone = new JoinConditionContext(this.Name);

            this.CopyTo(clone);

            return clone;
        }
    }
}
