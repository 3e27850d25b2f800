/*
 * Holds the services shared by the name generators, resolved once in the constructor from the
 * container and the global option group. It also decides when an identifier must be quoted, either
 * because the QuoteIdentifiers option demands it or because the name collides with a keyword.
 */
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Options;
using Devart.Shell;
using Devart.SytaTor.CodeDom;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Common.Generators
{
    public abstract class NameGeneratorBase
    {
        protected readonly ICodeFormatter formatter;
        protected readonly SqlSyntaxSchema syntaxSchema;
        protected readonly ZalbeLiaOptionGroup options;
        protected readonly ISchemaObjectNameConverter nameConverter;

        protected NameGeneratorBase(IIocContainer container)
        {
            formatter = container.Resolve<ICodeFormatter>();
            syntaxSchema = (SqlSyntaxSchema)container.Resolve<ISyntaxSchema>();
            options = (ZalbeLiaOptionGroup)ServiceManager.Options.GetOptionGroup("ZalbeLiaOptions");
            nameConverter = container.Resolve<ISchemaObjectNameConverter>();
        }

        /// <summary>
        /// Identifiers that are already quoted come back unchanged. Otherwise quoting is forced
        /// when the option is Always or the name is a keyword.
        /// </summary>
        internal string QuoteName(string identifier)
        {
	        if (!nameConverter.IsQuoted(identifier))
	        {
		        if (options.QuoteIdentifiers == QuoteCondition.Allways || IntersectsWithKeyword(identifier))
			    {
				    return nameConverter.Validate(identifier, ValidateOptions.ForceQuote);
			    }
	        }
		    return identifier;
	    }

		protected bool IntersectsWithKeyword(string name)
        {
            // Only the WhenConcursWithKeyword mode checks keywords, and names shorter than two
            // characters are never treated as keywords.
            if (options.QuoteIdentifiers != QuoteCondition.WhenConcursWithKeyword || name.Length < 2)
            {
                return false;
            }

            // The name is lowercased before the token lookup, so the keyword match does not depend
            // on case.
            var category = this.syntaxSchema.GetTokenCategories(this.syntaxSchema.GetTokenNumber(name.ToLowerInvariant()), null);

			return (category & TokenCategory.Keyword) != 0;
        }
    }
}
