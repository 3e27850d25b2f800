/*
 * Table source context that adds columns, with table source and alias as a further type argument,
 * lets local owner name types through, and narrows which columns it shows.
 */
using System;
using System.Drawing;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	internal class SqlApplyTableSourceContext : SqlTableSourceContext
	{
		public SqlApplyTableSourceContext(CodeContexts name)
			: base(name)
		{
			AddType(DeclarationType.Column, null, null, DeclarationType.TableSource | DeclarationType.Alias, null);
			SetProperty("AllowLocalOwnerNameType", true);
		}

		public override bool DeclarationFilterPredicate(IDeclaration declaration, ISyntaxContext syntaxContext, Point position)
		{
			// A column with known data type passes only if the type is named xml in any letter
			// case; one without it passes, if it is a reference, only when GetRelativePos gives a
			// negative value. Other columns and all other types go to the base.
			if (declaration.Type == DeclarationType.Column)
			{
				TypedDeclaration columnDeclaration = declaration as TypedDeclaration;
				if (columnDeclaration != null && columnDeclaration.DataTypeInfo != null)
				{
					return string.Equals(columnDeclaration.DataTypeInfo.Name, "xml", StringComparison.InvariantCultureIgnoreCase);
				}
				ReferenceDeclaration reference = declaration as ReferenceDeclaration;
				if (reference != null)
				{
					return reference.GetRelativePos(position) < 0;
				}
			}
			return base.DeclarationFilterPredicate(declaration, syntaxContext, position);
		}

		public override object Clone()
		{
			// Rebuilt through the constructor so the added types and property are set, then CopyTo
			// brings over this instance's state.
			SqlApplyTableSourceContext context = new SqlApplyTableSourceContext(Id);
			CopyTo(context);
			return context;
		}
	}
}
