/*
 * Code context with schema and database as base types, plus the types given by the caller, a smart
 * tag setting and suppressed automatic parentheses.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	internal class SchemaObjectChangeContext : CodeContext
	{
		public SchemaObjectChangeContext(CodeContexts name, int smartTagType, BitSet types)
			: base(name, DeclarationType.Schema, DeclarationType.Database)
		{
			AddType(types);
			SetProperty("AllowedSmartTag", smartTagType);
			SetProperty("AutoParenthesesSuppressed", true);
		}

		public SchemaObjectChangeContext(CodeContexts name, BitSet types)
			: this(name, 0, types)
		{
		}

		public override object Clone()
		{
			// Builds the copy with the same id and smart tag value but null types, then CopyTo
			// fills it from this instance.
			SchemaObjectChangeContext context = new SchemaObjectChangeContext(Id, GetProperty<int>("AllowedSmartTag"), null);
			CopyTo(context);
			return context;
		}
	}
}
