/*
 * Select column context for select list expressions that allows aggregate functions and column
 * checks, and supplies sequences as an extra range.
 */
using System.Collections.Generic;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	public class SelectListExpressionContext : SelectColumnContext
	{
        List<CodeContextTypes> additionalRanges;
		public SelectListExpressionContext(string name)
			: base(name)
		{
			this.SetProperty("AllowCheckColumns", true);
		}

		protected override bool AllowAggregateFunction { get { return true; } }

        protected override List<CodeContextTypes> AdditionalRanges
        {
            get
            {

                // The list is built on the first read and reused by later reads of the same
                // instance.
                if (additionalRanges == null)
                {
                    additionalRanges = new List<CodeContextTypes>()
                {
                    new CodeContextTypes(DeclarationType.Sequence, null, null, null, null, true)
                };
                }
                return additionalRanges;

		}
	}
    }
}
