/*
 * Flattens the line items nested inside each parent record returned by the base result set into
 * standalone rows, each stamped with its parent's id, and can narrow them to one line by id.
 * Retrieve replaces the inherited iterator and count with these flattened lines, fetching further
 * batches while a batch yields nothing.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Xml.Linq;

namespace Devart.Data.FreshBooks
{
    internal class FreshBooksLinesResultSet : FreshBooksResultSet
    {
        internal FreshBooksLinesResultSet(Query query, IParameters parameters, FreshBooksMetadataObject mdObject, FreshBooksService service, FieldInfoCollection fields)
            : base(query, parameters, mdObject, service, fields)
        {
        }

        protected override bool Retrieve()
        {
            bool firstRetrieve = true;

            // A second pass happens only when a batch gave no usable line and moreResults reports
            // more batches.
            while (firstRetrieve)
            {
                bool hasMoreRecords = base.Retrieve();
                if (!hasMoreRecords)
                    break;

                count = 0;
                firstRetrieve = false;
                List<XElement> lines = new List<XElement>();
                // For example, parent "Invoice" gives the element name "invoice_id".
                string parentIdName = mdObject.Parent.ToLower() + "_id";
                while (iterator.MoveNext())
                {
                    XElement parentId = iterator.Current.Element(XName.Get(parentIdName, ns));
                    XElement linesNode = iterator.Current.Element(XName.Get(mdObject.AggregateField, ns));

                    // Select is lazy, so these edits to each line run when AddRange enumerates the
                    // result.
                    IEnumerable<XElement> result = linesNode.Elements().Select(x =>
                    {
                        x.AddFirst(new XElement(XName.Get(parentIdName, ns), parentId.Value));
                        bool isStringId = mdObject.Parent == "Estimate";
                        if (isStringId)
                        {
                            XElement lineIdNode = x.Element(XName.Get("line_id", ns));
                            lineIdNode.Value = parentId.Value + "_" + lineIdNode.Value;
                        }
                        return x;
                    });

                    lines.AddRange(result);
                }
                if (!string.IsNullOrEmpty(filterId))
                {
                    // SingleOrDefault throws if two lines share the filtered id.
                    XElement record = lines.SingleOrDefault(x => (string) x.Element(XName.Get("line_id", ns)).Value == filterId);
                    if (record != null)
                    {
                        List<XElement> recordList = new List<XElement>();
                        recordList.Add(record);
                        iterator = recordList.GetEnumerator();
                        // Clearing moreResults stops further paging once the requested line is
                        // found.
                        moreResults = false;
                        count = 1;
                    }
                    else
                        firstRetrieve = moreResults;
                }
                else
                {
                    iterator = lines.GetEnumerator();
                    count = lines.Count;
                    if (count == 0)
                        firstRetrieve = moreResults;
                }
                
            }

            // True only when the iterator now holds at least one line.
            return count > 0;
        }
    }
}
