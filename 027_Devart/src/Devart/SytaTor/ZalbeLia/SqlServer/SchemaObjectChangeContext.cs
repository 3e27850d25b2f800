using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	internal class SchemaObjectChangeContext : CodeContext
	{
		/// <summary>
		/// Offers schemas and the given types, owned by a database; automatic parentheses are
		/// suppressed.
		/// </summary>
		public SchemaObjectChangeContext(string name, int smartTagType, BitSet types)
			: base(name, DeclarationType.Schema, DeclarationType.Database)
		{
			AddType(types);
			SetProperty("AllowedSmartTag", smartTagType);
			SetProperty("AutoParenthesesSuppressed", true);
		}

		public SchemaObjectChangeContext(string name, BitSet types)
			: this(name, 0, types)
		{
		}

		public override object Clone()
		{
			// The types are passed as null because CopyTo is expected to bring over the copied
			// state.
			SchemaObjectChangeContext context = new SchemaObjectChangeContext(base.Name, GetProperty<int>("AllowedSmartTag"), null);
			CopyTo(context);
			return context;
		}
	}
}
