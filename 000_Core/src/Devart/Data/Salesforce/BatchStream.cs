// The body of one bulk batch upload: the open request to the batch's address and its request stream (written from SalesforceConnection's CreateBatches and AddBatch).
namespace Devart.Data.Salesforce
{
  using System.IO;
  using System.Net;

  internal sealed class BatchStream
  {
    private readonly Stream stream;

    public BatchStream(HttpWebRequest request, Stream stream, string objectName, BulkFieldInfo[] fields)
    {
      Request = request;
      this.stream = stream;
      ObjectName = objectName;
      Fields = fields;
    }

    public HttpWebRequest Request { get; }
    public string ObjectName { get; }
    public BulkFieldInfo[] Fields { get; }

    // Ends the upload body, so that the response can be read.
    public void Close() => stream?.Close();
  }
}
