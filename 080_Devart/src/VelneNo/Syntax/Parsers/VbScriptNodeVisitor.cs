/*
 * Extends ReflectionTypeParser with its own partial-counterpart lookup, recursive scoped member
 * collection and show-all rule, and accepts only the "vbscript" language key.
 */
using VelneNo.Syntax;
using VelneNo.Syntax.Parsers;

namespace VelneNo.Syntax.Parsers
{
	class VbScriptNodeVisitor : ReflectionTypeParser
	{
		public VbScriptNodeVisitor(bool b, SourceFile gd) : base(b, gd)
		{
			
		}
		protected override bool IsPartial(SyntaxNode2 coVar)
		{
			// A node counts as partial when the base says so or when a92() returns null.
			return (base.IsPartial(coVar) ? true : coVar.a92() == null);
		}

		protected override SyntaxNode2 FindPartialCounterpart(SourceFile gdVar, SyntaxNode2 coVar)
		{
			SyntaxNode2 co1;
			// For the node from this.ff().bbr(), the counterpart is gdVar.bbr() directly,
			// bypassing the base lookup.
			if (coVar == this.ff().bbr())
			{
				co1 = gdVar.bbr();
				return co1;
			}
			co1 = base.FindPartialCounterpart(gdVar, coVar);
			return co1;
		}

		protected override void AddScopedMembers(CompletionSink bsVar, SyntaxNode2 coVar, string @string, LookupFlags caVar)
		{
			base.AddScopedMembers(bsVar, coVar, @string, caVar);
			if ((coVar.bar() & NodeFlags.Public2) != 0)
			{
				base.AddSymbolEntry(bsVar, coVar, @string, caVar);
			}
			// When bad() is 8 and bao() holds, this recurses into each child from bal(), so nested
			// nodes contribute too.
			if (coVar.bad() == 8 && coVar.bao())
			{
				foreach (SyntaxNode2 obj in coVar.bal())
				{
					this.AddScopedMembers(bsVar, obj, @string, caVar);
				}
			}
		}

		protected override bool ShouldShowAll(SyntaxNode2 coVar)
		{
			bool flag;
			if (base.ShouldShowAll(coVar))
			{
				// The base may allow show-all, yet the node from ff().bbr() is always refused.
				flag = !(coVar == this.ff().bbr());
				return flag;
			}
			flag = false;
			return flag;
		}

		protected override bool IsVisualBasic(string stringBes)
		{
			// Ordinal, case-sensitive match: "VBScript" returns false.
			return (stringBes == "vbscript");
		}
	}
}
