/*
 * Expression context that widens the constant expression context with synonyms, databases and
 * system data types.
 */
using System;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.Utils;
using Devart.Shell.Common;
using Antlr3.Runtime;
using SyntaxTree;

namespace Devart.SytaTor.ZalbeLia
{
	public class ExpressionContext : ConstantExpressionContext
	{
		#region Constructors

		public ExpressionContext(string name)
			: base(name)
		{
			this.AddType(DeclarationType.Synonym | DeclarationType.Database | DeclarationType.SystemDataType);
		}
        public override bool DeclarationFilterPredicate(IDeclaration declaration, ISyntaxContext syntaxContext, System.Drawing.Point position)
        {
            if (declaration.Type == DeclarationType.SystemDataType)
            {
                var d = declaration as CompositeDeclaration;

                if (d != null)
                { 
                    var properties = d.Properties;

                    // A system data type that is a composite is offered only if its properties
                    // support HasStaticMembers and that flag is true. A system data type that is
                    // not a CompositeDeclaration falls through to the base filter.
                    return properties != null && properties.IsPropertySupported("HasStaticMembers") && properties.GetProperty<bool>("HasStaticMembers");
                }
            }

            return base.DeclarationFilterPredicate(declaration, syntaxContext, position);
        }

		#endregion
	}
}
