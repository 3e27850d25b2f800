/*
 * Derives from RootListMembers; each CreateMember call returns a new ClassDescriptor given this
 * instance.
 */
using VelneNo.Common;

namespace VelneNo.Syntax.Parsers
{
	internal class SyntaxParser : RootListMembers
	{
		public override TooltipBuilder CreateMember()
		{
			return new ClassDescriptor(this);
		}
	}
}
