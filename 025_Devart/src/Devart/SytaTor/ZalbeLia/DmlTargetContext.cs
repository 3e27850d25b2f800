/*
 * Context for the target of a data-modification statement that offers variables, parameters,
 * tables, views, synonyms and databases, and marks itself as a columns owner. Variables and
 * parameters are kept only when they are table sources.
 */
using System;
using System.Drawing;
using Devart.SytaTor.LanguageService;
using Devart.Shell.Common;
using Antlr3.Runtime;
using Devart.SytaTor.DeclarationRepository;
using SyntaxTree;

namespace Devart.SytaTor.ZalbeLia
{
    public class DmlTargetContext : CodeContext
    {
        #region Constructors

        public DmlTargetContext(string name)
            : base(name, DeclarationType.Variable | DeclarationType.Parameter | DeclarationType.Table | DeclarationType.View | DeclarationType.Synonym | DeclarationType.Database)
        {
            this.SetProperty("IsColumnsOwner", true);
        }

        #endregion

        #region Methods

        public override bool DeclarationFilterPredicate(IDeclaration declaration, ISyntaxContext syntaxContext, Point position)
        {
            // A variable or parameter that is not a table source is dropped here, and other types
            // fall through to the base filter.
            if (declaration.Type == DeclarationType.Variable || declaration.Type == DeclarationType.Parameter)
            {
                return declaration.IsTableSource();
            }
            return base.DeclarationFilterPredicate(declaration, syntaxContext, position);
        }

        #endregion
    }
}
