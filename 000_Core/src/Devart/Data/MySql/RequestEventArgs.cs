using System;

namespace Devart.Data.MySql
{
  /// <summary>
  /// Data of a connection's request event: when and by which thread the statement ran, the
  /// event's kind, the statement, its schema and client host, and the request data, which the
  /// handler may replace (SetData) before the connection reads it back (GetData).
  /// </summary>
  internal class RequestEventArgs : EventArgs
  {
    private RequestData data;

    public RequestEventArgs(string logDateTime, string threadId, int eventType, string statement, string schemaName, string clientHost, RequestData data)
    {
      LogDateTime = logDateTime;
      ThreadId = threadId;
      EventType = eventType;
      Statement = statement;
      SchemaName = schemaName;
      ClientHost = clientHost;
      this.data = data;
    }

    public string LogDateTime { get; private set; }
    public string ThreadId { get; private set; }
    public int EventType { get; private set; }
    public string Statement { get; private set; }
    public string SchemaName { get; private set; }
    public string ClientHost { get; private set; }

    public RequestData GetData()
    {
      return data;
    }

    public void SetData(RequestData value)
    {
      data = value;
    }
  }
}
