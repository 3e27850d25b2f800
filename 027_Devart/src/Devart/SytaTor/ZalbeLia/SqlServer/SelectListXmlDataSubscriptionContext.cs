/*
 * Narrows T9mV completion to columns usable as XML data: a column with a known data type must be
 * xml, an untyped reference column passes by position, and everything else falls to the inherited
 * filter.
 */
namespace Devart.SytaTor.ZalbeLia.SqlServer
{
    using System.Drawing;

    using Devart.SytaTor.DeclarationRepository;
    using Devart.SytaTor.ZalbeLia;
    using Devart.Shell.Common;

    using static Devart.SytaTor.DeclarationRepository.DeclarationType;

    internal class SelectListXmlDataSubscriptionContext : T9mV
    {
        public SelectListXmlDataSubscriptionContext(CodeContexts id)
            : base(id)
        {
            // Adds Column with table-source types plus Alias as the last argument, and allows
            // local owner name types.
            this.AddType(Column, null, null, TypesTree.TableSourceTypes | Alias);
            this.SetProperty("AllowLocalOwnerNameType", true);
        }

        public override bool DeclarationFilterPredicate(
            IDeclaration declaration,
            ISyntaxContext syntaxContext,
            Point position)
        {
            TypedDeclaration columnDeclaration = null;
            ReferenceDeclaration referenceDeclaration = null;
            if (declaration.Type == DeclarationType.Column)
            {
                columnDeclaration = declaration as TypedDeclaration;
                if (columnDeclaration != null && columnDeclaration.DataTypeInfo != null)
                {
                    // Comparison ignores case, so "XML" and "xml" both match; a typed column of
                    // any other data type is rejected outright, without the base filter.
                    return string.Equals(columnDeclaration.DataTypeInfo.Name, "xml", System.StringComparison.InvariantCultureIgnoreCase);
                }

                referenceDeclaration = declaration as ReferenceDeclaration;
                if (referenceDeclaration != null)
                {
                    // A column with no data type info but a reference is kept only when
                    // GetRelativePos gives a negative value for the caret position.
                    return referenceDeclaration.GetRelativePos(position) < 0;
                }
            }

            // Columns that are neither typed nor references, and all non-column declarations,
            // reach here.
            return base.DeclarationFilterPredicate(declaration, syntaxContext, position);
        }

        public override object Clone()
        {
            // Rebuilds from Id alone, then calls CopyTo from this instance onto the new context.
            SelectListXmlDataSubscriptionContext codeContext = new SelectListXmlDataSubscriptionContext(this.Id);
            this.CopyTo(codeContext);
            return codeContext;
        }
    }
}
