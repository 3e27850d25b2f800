/*
 * Sets up a table-source context for APPLY clauses. On top of SqlTableSourceContext it adds column
 * completion and owner-name handling, and it narrows which columns pass the filter. Non-column
 * declarations still go through the inherited filter chain.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	public class SqlApplyTableSourceContext : SqlTableSourceContext
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SqlApplyTableSourceContext(string name)
			: base(name)
		{
			// Columns are added here, with table sources and aliases given as the extra
			// declaration type set.
			base.AddType(DeclarationType.Column, null, null, DeclarationType.TableSource | DeclarationType.Alias, null);
			base.SetProperty("AllowLocalOwnerNameType", true);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool DeclarationFilterPredicate(IDeclaration declaration, ISyntaxContext syntaxContext, Point position)
		{
			TypedDeclaration typedDeclaration = null;
			ReferenceDeclaration referenceDeclaration = null;
			// Columns are settled here and never reach the base filter. The one exception is a
			// column that is neither typed with type info nor a reference; that case falls
			// through.
			if (declaration.Type == DeclarationType.Column)
			{
				typedDeclaration = (declaration as TypedDeclaration);
				if (typedDeclaration != null && typedDeclaration.DataTypeInfo != null)
				{
					// A typed column that has data type info passes only if its type is xml,
					// compared case-insensitively. For example, "XML" passes and "int" is
					// rejected.
					return string.Equals(typedDeclaration.DataTypeInfo.Name, "xml", StringComparison.InvariantCultureIgnoreCase);
				}
				referenceDeclaration = (declaration as ReferenceDeclaration);
				if (referenceDeclaration != null)
				{
					// This branch is reached only when the column lacks typed info. A reference
					// column passes only when its relative position to the caret is negative.
					return (referenceDeclaration.GetRelativePos(position) < 0);
				}
			}
			return base.DeclarationFilterPredicate(declaration, syntaxContext, position);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override object Clone()
		{
			// Constructing the copy reruns the AddType and SetProperty calls; CopyTo then carries
			// over this instance's state.
			SqlApplyTableSourceContext sqlApplyTableSourceContext = new SqlApplyTableSourceContext(base.Name);
			this.CopyTo(sqlApplyTableSourceContext);
			return sqlApplyTableSourceContext;
		}
	}
}
