/*
 * Provides one shared dialect whose quote prefix and suffix are both empty strings; the private
 * constructor leaves the static Instance as the only instance.
 */
namespace Devart.Common.Devart.Data.SqlShim1294312
{
    internal class EmptyDialect : h
    {
        private EmptyDialect()
        {
        }
        public override string QuotePrefix()
        {
            return "";
        }
        public override string QuoteSuffix()
        {
            return "";
        }
        public static EmptyDialect Instance = new EmptyDialect();
    }
}
