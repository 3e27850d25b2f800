/*
 * Sets up the general SQL Server table-source context. It adds variables, parameters, table-valued
 * and built-in table functions, plus function keywords other than UPDATE. Its filter lets
 * xml-typed variables and parameters through. Everything else falls to
 * SqlCommonTableSourceContext, which keeps a variable or parameter only when it is a table source.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	public class SqlTableSourceContext : SqlCommonTableSourceContext
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SqlTableSourceContext(string name)
			: base(name)
		{
			// The second argument is a keyword predicate. Only keywords accepted by
			// IsTableFunctionKeyword are taken along with these types.
			base.AddType(DeclarationType.Variable | DeclarationType.Parameter | DeclarationType.TableValuedFunction | DeclarationType.BuiltInTableFunction, IsTableFunctionKeyword);
			base.SetProperty("ParameterInfoAllowed", true);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsTableFunctionKeyword(KeywordItem keyword)
		{
			// The comparison with "UPDATE" is exact and case-sensitive. Any other keyword that is
			// a function passes.
			return keyword.IsFunction && keyword.Text != "UPDATE";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool DeclarationFilterPredicate(IDeclaration declaration, ISyntaxContext syntaxContext, Point position)
		{
			if (declaration.Type == DeclarationType.Variable || declaration.Type == DeclarationType.Parameter)
			{
				// An xml-typed variable or parameter is accepted here even though it is not a
				// table source. Without this step, the base filter would reject it.
				if (IsXmlTyped(declaration as ITypedDeclaration))
				{
					return true;
				}
			}
			return base.DeclarationFilterPredicate(declaration, syntaxContext, position);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override object Clone()
		{
			SqlTableSourceContext sqlTableSourceContext = new SqlTableSourceContext(base.Name);
			this.CopyTo(sqlTableSourceContext);
			return sqlTableSourceContext;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsXmlTyped(ITypedDeclaration declaration)
		{
			// This returns false when there is no typed declaration or no type info, so an untyped
			// variable goes to the base filter.
			return declaration != null && declaration.DataTypeInfo != null && string.Equals(declaration.DataTypeInfo.Name, "xml", StringComparison.InvariantCultureIgnoreCase);
		}
	}
}
