/*
 * Set context that also offers functions, filtered through ExcludeFunction, and shows parameter
 * info.
 */
using System;
using System.Drawing;
using Devart.SytaTor.DeclarationRepository;
using SyntaxTree;

namespace Devart.SytaTor.ZalbeLia
{
    public class SetValueContext : SetContext
    {
        #region Constructors

        public SetValueContext(string name)
            : base(name)
        {
            AddType(DeclarationType.Function | DeclarationType.BuiltInFunction, new Predicate<KeywordItem>(ExcludeFunction));
            SetProperty("ParameterInfoAllowed", true);
        }

        public override bool DeclarationFilterPredicate(IDeclaration declaration, ISyntaxContext syntaxContext, Point position)
        {
            // Unlike the DML contexts, this keeps every variable and parameter, whether or not it
            // is a table source, and skips the base filter.
            if (declaration.Type == DeclarationType.Variable || declaration.Type == DeclarationType.Parameter)
            {
                return true;
            }
            return base.DeclarationFilterPredicate(declaration, syntaxContext, position);
        }

        #endregion

        #region Methods

        /// <summary>
        /// This is overridable, so derived contexts can change which function keywords are dropped;
        /// by default it defers to the shared keyword filter.
        /// </summary>
        protected virtual bool ExcludeFunction(KeywordItem keyword)
        {
            return KeywordFilter.ExcludeFunction(keyword);
        }

        #endregion

    }
}
