/*
 * Catch-all code context with no id or declaration type that adds function and data type
 * declarations when the keyword list expects many of them.
 */
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;

namespace FoDi
{
    internal class GeneralCodeContext : CodeContext
    {
        public GeneralCodeContext()
            : base(CodeContexts.None, DeclarationType.None, null, null)
        {
        }

        protected override void SetKeywords(IKeywordList keywords)
        {
            // Thresholds are strict: 21 expected functions add built-in functions and 20 do not;
            // data types need 16 or more.
            if (keywords.ExpectedFunctionsNumber > 20)
                AddType(DeclarationType.BuiltInFunction, KeywordFilter.ExcludeFunction);
            if (keywords.ExpectedDataTypesNumber > 15)
                AddType(DeclarationType.SystemDataTypes, KeywordFilter.ExcludeDataType);

            base.SetKeywords(keywords);

            if (keywords.IsIdentifierExpected)
                SetProperty("DeclarationExpected", true);
        }
    }
}
