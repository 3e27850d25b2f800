using Newtonsoft.Json.Linq;

namespace Devart.Data.MailChimp
{
    /// <summary>
    /// Uses the base paging and result extraction unchanged.
    /// </summary>
    internal class PassThroughReader : PagedDataReader
    {
        internal PassThroughReader(IApiConnection connection, Devart.Data.EntityBase entity, Devart.Data.FieldCollection fields, ApiRequestSettings settings, Devart.Data.CommandContext command)
            : base(connection, entity, fields, settings, command)
        { }
    }
}
