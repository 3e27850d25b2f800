using System;
using System.Drawing;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Constraint context for ALTER TABLE statement
	/// </summary>
	public class AlterTableConstraintContext : CodeContext
	{
		#region .ctor
		/// <summary>
		/// Initializes a new instance of the AlterTableConstraintContext class.
		/// </summary>
		/// <param name="id">The id of the context.</param>
		public AlterTableConstraintContext(CodeContexts id)
			: base(id, DeclarationType.Constraints, DeclarationType.Table | DeclarationType.Database, DeclarationType.Table)
		{
			// Turns reference analysis off for this context.
			SetProperty("AnalyzeReference", false);
		}
		#endregion .ctor
		/// <summary>
		/// Offers constraints inside ALTER TABLE, with a table or database as parent.
		/// </summary>
		public override bool DeclarationFilterPredicate(IDeclaration declaration, ISyntaxContext syntaxContext, Point position)
		{
			// Hides a declaration only when it comes from a library, is a foreign key and has a
			// null or empty name; everything else still passes through the base filter.
			return (declaration.Location.Type != LocationType.Dll || !(declaration is IForeignKey &&
				string.IsNullOrEmpty(declaration.Name))) && base.DeclarationFilterPredicate(declaration, syntaxContext, position);
		}
	}

	/// <summary>
	/// Builtin functions context
	/// </summary>
	public class BuiltInFunctionContext : CodeContext
	{
		#region .ctor
		/// <summary>
		/// Initializes a new instance of the BuiltInFunctionContext class.
		/// </summary>
		/// <param name="id">The id of the context.</param>
		public BuiltInFunctionContext(CodeContexts id)
			: base(id, DeclarationType.BuiltInFunction, KeywordFilter.ExcludeFunction)
		{
			// Lets parameter hints show for built-in functions, while function keywords stay
			// excluded from the list.
			SetProperty("ParameterInfoAllowed", true);
		}
		#endregion .ctor
	}
}
