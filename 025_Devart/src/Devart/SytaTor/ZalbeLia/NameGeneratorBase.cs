/*
 * Base for name generators that resolves the formatter, syntax schema, option group and name
 * converter from the container once at construction. It quotes identifiers according to the
 * QuoteIdentifiers option.
 */
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia
{
    public abstract class NameGeneratorBase
    {
        #region Fields

        protected ICodeFormatter formatter;

        protected LanguageService.SqlSyntaxSchema syntaxSchema;

        protected ZalbeLiaOptionGroup options;

        protected ISchemaObjectNameConverter nameConverter;
        #endregion

        #region .Ctor

        protected NameGeneratorBase(IIocContainer container)
        {
            var mgr = container.ResolveDbLanguage();
            this.formatter = mgr.CreateFormatter();
            this.syntaxSchema = (LanguageService.SqlSyntaxSchema)mgr.SyntaxSchema;
            this.options = (ZalbeLiaOptionGroup)container.Resolve<IZalbeLiaFactory>().Options;
            this.nameConverter = container.Resolve<ISchemaObjectNameConverter>();
        }

        #endregion

        #region Protected methods

        internal string QuoteIdentifier(string name)
        {
            // Names already quoted are returned unchanged. Allways quotes every other name,
            // WhenConcursWithKeyword quotes only those that clash with a keyword, and any other
            // setting leaves the name as it is.
            if (!this.nameConverter.IsQuoted(name))
            {
                switch (this.options.QuoteIdentifiers)
                {
                    case QuoteCondition.Allways:
                        return this.nameConverter.Validate(name, ValidateOptions.NameItSelf);

                    case QuoteCondition.WhenConcursWithKeyword:
                        if (this.IntersectsWithReserved(name))
                        {
                            return this.nameConverter.Validate(name, ValidateOptions.NameItSelf);
                        }
                        break;
                }
            }
            return name;
        }

        protected bool IntersectsWithReserved(string name)
        {
            // Returns false under any other quoting setting.
            if (this.options.QuoteIdentifiers != QuoteCondition.WhenConcursWithKeyword)
                return false;
            // The name is lowercased before the token lookup, and it counts as a clash when its
            // token categories include reserved keyword, future keyword or constant.
            var tokenType = this.syntaxSchema.GetTokenNumber(name.ToLowerInvariant(), 0);
            var category = this.syntaxSchema.GetTokenCategories(tokenType);
            return (category & (TokenCategory.ReservedKeyword | TokenCategory.FutureKeyword | TokenCategory.Constant)) != 0;
        }

        #endregion      
    }
}
