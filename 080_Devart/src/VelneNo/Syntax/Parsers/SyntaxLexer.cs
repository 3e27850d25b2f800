/*
 * Overrides CreateMember so each call yields a new ClassDescriptor given this collection.
 */
using VelneNo.Common;

namespace VelneNo.Syntax.Parsers
{
	internal class SyntaxLexer : ListMembersCollection
	{
		public override TooltipBuilder CreateMember()
		{
			return new ClassDescriptor(this);
		}
	}
}
