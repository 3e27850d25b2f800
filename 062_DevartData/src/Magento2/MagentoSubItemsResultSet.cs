/*
 * Flattens each parent record's nested array into separate rows. The array's property name comes
 * from the metadata object's SubItemName rather than from a fixed key.
 */
#region USING

using Newtonsoft.Json.Linq;

#endregion

namespace Devart.Data.Magento2
{
    internal class MagentoSubItemsResultSet: MagentoResultSet
    {
        internal MagentoSubItemsResultSet(IMagentoService nativeService, IMetadataObject mdObject,
            FieldInfoCollection fields, MagentoQuery query, IParameters parameters)
            : base(nativeService, mdObject, fields, query, parameters)
        { }

        /// <summary>
        /// Every record is expected to carry that array. For example, parents with three and two
        /// sub-items give five rows. A null base result gives an empty array.
        /// </summary>
        protected override JArray ExtractRecords(JToken queryResponse)
        {
            var result = new JArray();

            var records = base.ExtractRecords(queryResponse);
            if (records != null)
                foreach (var item in records)
                    foreach (var attribute in item[mdObject.SubItemName])
                        result.Add(attribute);

            return result;
        }       
    }
}
