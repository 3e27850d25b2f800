/*
 * Adds no behaviour to the base paged reader; requests, paging and row extraction all come from
 * the inherited implementation.
 */
using Newtonsoft.Json.Linq;

namespace Devart.Data.MailChimp
{
    internal class PassThroughReader : PagedDataReader
    {
        internal PassThroughReader(IApiConnection connection, Devart.Data.ISchemaProvider entity, Devart.Data.ColumnInfoCollection fields, ApiRequestSettings settings, Devart.Data.IParameterCollection command)
            : base(connection, entity, fields, settings, command)
        { }
    }
}
