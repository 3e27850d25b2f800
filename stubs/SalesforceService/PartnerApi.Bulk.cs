// Stand-in for the Salesforce Bulk API (the asynchronous data load service that the provider's loader calls under
// "/services/async/41.0/" on the partner service's host, 103 SalesforceConnection's PostBulkRequest): bodies gzipped
// or plain, the session id in X-SFDC-Session (else the error InvalidSessionId). It answers the job's creation (a
// jobInfo: its operation and object), its state change and reading, a batch of XML sObjects (each made by the job's
// operation as the partner service's create, update and delete make records; a query job's batch is its SOQL, run on
// the records; the batch Completed at once), the job's batch list and a batch's results (id, success, created, errors;
// a query's result list and its records), in the service's XML; errors as its error element.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace SalesforceService
{
  public sealed partial class PartnerApi
  {
    private static readonly XNamespace A = "http://www.force.com/2009/06/asyncapi/dataload";
    private readonly Dictionary<string, XElement> jobs = new Dictionary<string, XElement>();
    private readonly Dictionary<string, XElement> results = new Dictionary<string, XElement>();

    private void Bulk(Stream tls, string requestLine, Dictionary<string, string> headers, byte[] body)
    {
      string[] path = requestLine.Split(' ')[1].Split('?')[0].Trim('/').Split('/').Skip(3).ToArray();
      string value;
      if (headers.TryGetValue("content-encoding", out value) && value == "gzip")
        using (var unzip = new GZipStream(new MemoryStream(body), CompressionMode.Decompress))
        using (var plain = new MemoryStream())
        {
          unzip.CopyTo(plain);
          body = plain.ToArray();
        }
      int status = 200;
      XElement answer;
      try
      {
        if (!headers.TryGetValue("x-sfdc-session", out value) || value != sessionId)
          throw new ServiceFault("InvalidSessionId", "Invalid session id");
        lock (records)
          answer = BulkAnswer(path, Encoding.UTF8.GetString(body));
      }
      catch (Exception e)
      {
        status = 400;
        answer = new XElement(A + "error", new XElement(A + "exceptionCode", e is ServiceFault ? ((ServiceFault)e).Code : "InvalidBatch"), new XElement(A + "exceptionMessage", e.Message));
      }
      byte[] data = Encoding.UTF8.GetBytes(answer.ToString(SaveOptions.DisableFormatting));
      Write(tls, "HTTP/1.1 " + status + (status == 200 ? " OK" : " Bad Request") + "\r\nContent-Type: application/xml\r\nContent-Length: " + data.Length + "\r\n\r\n");
      tls.Write(data, 0, data.Length);
      tls.Flush();
    }

    // job | job/{id} | job/{id}/batch | job/{id}/batch/{batch id}/result[/{result id}]
    private XElement BulkAnswer(string[] path, string text)
    {
      XElement body = text.StartsWith("<") ? XElement.Parse(text) : null;
      if (path.Length == 1)
      {
        string id = "750" + (++lastId).ToString("D12");
        return jobs[id] = new XElement(A + "jobInfo", new XElement(A + "id", id), new XElement(A + "operation", (string)body.Element(A + "operation")),
          new XElement(A + "object", (string)body.Element(A + "object")), new XElement(A + "state", "Open"), new XElement(A + "contentType", "XML"));
      }
      XElement job;
      if (!jobs.TryGetValue(path[1], out job))
        throw new ServiceFault("InvalidJob", "Unable to find job id: " + path[1]);
      if (path.Length == 2)
      {
        if (body != null)
          job.Element(A + "state").Value = (string)body.Element(A + "state");
        return job;
      }
      if (path.Length == 3 && text.Length == 0)
        return new XElement(A + "batchInfoList", job.Elements(A + "batchInfo"));
      if (path.Length == 3)
      {
        if (job.Element(A + "state").Value != "Open")
          throw new ServiceFault("InvalidJobState", "Job not open");
        string operation = job.Element(A + "operation").Value, id = "751" + (++lastId).ToString("D12");
        List<XElement> done = operation == "query" ? new List<XElement>() : body.Elements(A + "sObject").Select(o => BulkSave(operation, job.Element(A + "object").Value, o)).ToList();
        results[id] = operation == "query" ? BulkQuery(id, text) : new XElement(A + "results", done);
        var info = new XElement(A + "batchInfo", new XElement(A + "id", id), new XElement(A + "jobId", path[1]), new XElement(A + "state", "Completed"),
          new XElement(A + "numberRecordsProcessed", done.Count), new XElement(A + "numberRecordsFailed", done.Count(r => r.Element(A + "success").Value == "false")));
        job.Add(info);
        return info;
      }
      return results[path[path.Length - 1] == "result" ? path[3] : path[5]];
    }

    // A query batch's SOQL (columns, object, WHERE) run on the records: its result list names one result, the records
    // (type and Id first, as the service gives them).
    private XElement BulkQuery(string batch, string soql)
    {
      var query = new Soql(soql);
      string name = fields.Keys.First(k => string.Equals(k, query.From, StringComparison.OrdinalIgnoreCase)), result = "752" + (++lastId).ToString("D12");
      results[result] = new XElement(A + "queryResult", new XAttribute(XNamespace.Xmlns + "xsi", Xsi), records[name].Where(r => query.Where == null || query.Where(r)).Select(r =>
        new XElement(A + "records", new XAttribute(Xsi + "type", "sObject"), new XElement(A + "type", name),
        query.Columns.Contains("Id", StringComparer.OrdinalIgnoreCase) ? new XElement(A + "Id", r["Id"]) : new XElement(A + "Id", new XAttribute(Xsi + "nil", true)),
        query.Columns.Where(c => !string.Equals(c, "Id", StringComparison.OrdinalIgnoreCase)).Select(c => Get(r, c) == null ? new XElement(A + c, new XAttribute(Xsi + "nil", true)) : new XElement(A + c, Get(r, c))))));
      return new XElement(A + "result-list", new XElement(A + "result", result));
    }

    // One sObject by the partner service's own create, update or delete; its result in the bulk service's form.
    private XElement BulkSave(string operation, string name, XElement item)
    {
      var partner = new XElement(S + "sObjects", new XElement(S + "type", name), item.Elements().Select(e => new XElement(S + e.Name.LocalName, e.Attributes().Where(a => !a.IsNamespaceDeclaration), e.Nodes())));
      XElement result = operation == "delete" || operation == "hardDelete" ? Delete((string)partner.Element(S + "Id")) : Save(operation == "insert" ? "create" : "update", partner);
      Func<XElement, XElement> rename = null;
      rename = e => new XElement(A + e.Name.LocalName, e.Attributes(), e.HasElements ? e.Elements().Select(rename) : (object)e.Value);
      return new XElement(A + "result", result.Elements().Select(rename), new XElement(A + "created", operation == "insert" && result.Element(P + "success").Value == "true"));
    }
  }
}
