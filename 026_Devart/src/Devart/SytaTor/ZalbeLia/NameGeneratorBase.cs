/*
 * Base class for name generators. The constructor pulls a formatter, SQL syntax schema, option
 * group and name converter from the container. QuoteIdentifierIfNeeded then uses the options and
 * the schema's token categories to decide whether an unquoted name must be quoted.
 */
using System;
using Devart.Shell;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor;
using System.Runtime.CompilerServices;

namespace Devart.SytaTor.ZalbeLia
{
    public abstract class NameGeneratorBase
    {
        #region Auxiliary

        protected ICodeFormatter formatter;
        protected SqlSyntaxSchema syntaxSchema;
        protected ZalbeLiaOptionGroup options;
        protected ISchemaObjectNameConverter nameConverter;
        #endregion Auxiliary
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected NameGeneratorBase(IIocContainer container)
        {
            var dbLanguageService = container.ResolveDbLanguage();
            formatter = dbLanguageService.CreateFormatter();
            syntaxSchema = (SqlSyntaxSchema)dbLanguageService.SyntaxSchema;
            options = (ZalbeLiaOptionGroup)container.Resolve<IZalbeLiaFactory>().Options;
            this.nameConverter = container.Resolve<ISchemaObjectNameConverter>();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string QuoteIdentifierIfNeeded(string name)
        {
            if (!this.nameConverter.IsQuoted(name))
            {
                // Names that are already quoted are returned unchanged. Otherwise a name is quoted
                // either always or only when it collides with a reserved token, depending on the
                // option.
                if ((options.QuoteIdentifiers == QuoteCondition.Allways) || IntersectsWithReserved(name))
                {
                    return this.nameConverter.Validate(name, ValidateOptions.AlwaysQuote);
                }
            }
            return name;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected bool IntersectsWithReserved(string name)
        {
            // The reserved-token check runs only in WhenConcursWithKeyword mode; in Allways mode
            // the caller quotes anyway.
            if (options.QuoteIdentifiers != QuoteCondition.WhenConcursWithKeyword)
            {
                return false;
            }
            ushort token_num = syntaxSchema.GetTokenNumber(name.ToLowerInvariant(), (ushort)0);
            TokenCategory token_categories = syntaxSchema.GetTokenCategories(token_num);
            // The name counts as reserved when its token categories share any bit with the 0x1150
            // mask.
            return (((int)token_categories) & 0x1150) != 0;
        }
    }
}
