/*
 * Flattens a customer listing into address rows. The base class extracts the customer records, and
 * each record's addresses array is unpacked so that every address becomes its own row.
 */
#region USING

using Newtonsoft.Json.Linq;

#endregion

namespace Devart.Data.Magento2
{
    internal class AllCustomerAddressesResultSet: MagentoResultSet
    {
        internal AllCustomerAddressesResultSet(IMagentoService nativeService, IMetadataObject mdObject,
            FieldInfoCollection fields, MagentoQuery query, IParameters parameters)
            : base(nativeService, mdObject, fields, query, parameters)
        {
        }

        /// <summary>
        /// Each record is expected to carry an addresses array. For example, customers with two and
        /// one addresses give three rows. A null base result gives an empty array, never null.
        /// </summary>
        protected override JArray ExtractRecords(JToken queryResponse)
        {
            var result = new JArray();

            var records = base.ExtractRecords(queryResponse);
            if (records != null)
                foreach (var item in records)
                    foreach (var address in item["addresses"])
                        result.Add(address);

            return result;
        }       
    }
}
