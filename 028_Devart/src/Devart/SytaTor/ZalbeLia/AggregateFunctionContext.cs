/*
 * Narrows built-in function completion to aggregate functions. Any FunctionDeclaration whose
 * Category is not "Aggregate", compared case-insensitively, is rejected, and every other
 * declaration falls through to the base filter.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	public class AggregateFunctionContext: BuiltInFunctionContext
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
        public AggregateFunctionContext(string name)
            : base(name)
        { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool DeclarationFilterPredicate(IDeclaration declaration, ISyntaxContext syntaxContext, Point position)
        {
            if (declaration is FunctionDeclaration && !string.Equals(((FunctionDeclaration)declaration).Category, "Aggregate", StringComparison.InvariantCultureIgnoreCase))
            {
                return false;
            }
            return base.DeclarationFilterPredicate(declaration, syntaxContext, position);
        }
	}
}
