/*
 * Turns the service's category tree into a flat result set. Single-record queries use the base
 * retrieval unchanged. List queries fetch the root category once and walk its children_data
 * recursively, so the whole tree arrives as a single page with no further paging.
 */
#region Using Directives

using Devart.Data.Rest;
using Newtonsoft.Json.Linq;

#endregion

namespace Devart.Data.Magento2
{
    internal class CategoriesResultSet : MagentoResultSet
    {
        string[] categoryListFields = { "Id", "ParentId", "Name", "IsActive", "IsActive", "Position", "Level", "ProductCount" };

        internal CategoriesResultSet(IMagentoService nativeService, IMetadataObject mdObject, FieldInfoCollection fields, MagentoQuery query, IParameters parameters)
            : base(nativeService, mdObject, fields, query, parameters)
        { }

        protected override bool Retrieve()
        {
            if (query.SingleResult)
                return base.Retrieve();

            // hasMoreRecords is cleared because the full tree comes back in one response, and
            // position -1 puts the cursor before the first record.
            JArray categoryList = new JArray();
            var queryResponse = nativeService.Execute(query, parameters) as JObject;
            hasMoreRecords = false;
            position = -1;

            // The root object itself is not added; only its descendants become rows.
            if (queryResponse != null)
            {
                var children_data = queryResponse["children_data"] as JArray;
                if (children_data != null)
                    foreach (JObject category in children_data)
                        VisitCategory(category, categoryList);
            }

            // An empty or missing tree returns false with count 0 and leaves records as they were.
            if (categoryList.Count == 0)
            {
                count = 0;
                return false;
            }
            
            records = categoryList;
            count = records.Count;           
            return true;
        }

        /// <summary>
        /// Adds the category before recursing into its children, which gives depth-first pre-order.
        /// For example, a root with children A (which has child A1) and B yields A, A1, B.
        /// </summary>
        private void VisitCategory(JObject category, JArray categoryList)
        {
            categoryList.Add(category);

            var childrenData = category["children_data"] as JArray;
            if (childrenData != null)
                foreach (JObject childrenDatum in childrenData)
                    VisitCategory(childrenDatum, categoryList);
        }
  
    }
}
