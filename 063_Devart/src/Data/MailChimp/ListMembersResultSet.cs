// ReSharper disable once CheckNamespace

namespace Devart.Data.MailChimp
{
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Represents query result returned by the list_member_* services.
    /// </summary>
    internal class ListMembersResultSet : MailChimpResultSet
    {
        internal ListMembersResultSet(IMailChimpService nativeService, IMetadataObject mdObject, FieldInfoCollection fields,
            MailChimpQuery query, IParameters parameters) : base(nativeService, mdObject, fields, query, parameters)
        {
            // Single-result queries switch returningMode on. The base class consumes this flag.
            returningMode = query.SingleResult;
        }

        internal ListMembersResultSet(IMailChimpService nativeService, IMetadataObject mdObject, FieldInfoCollection fields,
            JArray records)
            : base(nativeService, mdObject, fields, records)
        {
        }

        protected override JToken GetToken(int i)
        {
            var fieldInfo = FieldsInfo[i];
            var field = (MailChimpMetadataField) mdObject.GetField(fieldInfo.Name);
            // Id is not read from the record. It is rebuilt from list_id and unique_email_id, so
            // it always matches those two columns. For example, list "a1" and member "b2" give
            // "a1$b2".
            if (field.Name == "Id") // parts of list_member primary key are synchronized with the Unique_Email_Id and List_Id properties
            {
                return new JValue((string)currentRecord["list_id"] + "$" + (string)currentRecord["unique_email_id"]);
            }
            else
            {
                return base.GetToken(i);
            }
        }
    }
}
