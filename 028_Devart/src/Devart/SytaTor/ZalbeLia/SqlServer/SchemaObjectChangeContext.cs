/*
 * Context for a statement that changes a schema object. Schema and Database go to the base, the
 * caller's types are added, and a smart tag kind and parentheses suppression are stored as
 * properties. Clone rebuilds the object from the name and the stored smart tag kind.
 */
using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	public class SchemaObjectChangeContext : CodeContext
	{
		public SchemaObjectChangeContext(string name, int smartTagType, BitSet types)
			: base(name, DeclarationType.Schema, DeclarationType.Database)
		{
			this.AddType(types);
			this.SetProperty(SqlContextProps.AllowedSmartTag, smartTagType);
			this.SetProperty(SqlContextProps.AutoParenthesesSuppressed, true);
		}

		/// <summary>
		/// Defaults the smart tag kind to 0.
		/// </summary>
		public SchemaObjectChangeContext(string name, BitSet types)
			: this (name, 0, types)
		{
		}

		public override object Clone()
		{
			// Passes null for the types and reads the smart tag kind back from this instance's
			// property; CopyTo then runs on the new object before it is returned.
			SchemaObjectChangeContext schemaObjectContext = new SchemaObjectChangeContext(base.Name, this.GetProperty<int>(SqlContextProps.AllowedSmartTag), null);
			CopyTo(schemaObjectContext);
			return schemaObjectContext;
		}
	}
}
