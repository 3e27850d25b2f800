using System;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// An XMLTYPE value as an object's attribute holds it (written from its callers, the object image
  /// serializer and the type converter): the session's XML value, or its text, which a makes into the
  /// connection's XML value (the provider's, made from the text on the server) before the image is written.
  /// </summary>
  internal class XmlAttributeValue
  {
    private OracleXmlValue value;
    private readonly string text;
    private OracleConnection connection;

    public XmlAttributeValue(OracleXmlValue value, OracleConnection connection)
    {
      this.value = value;
      this.connection = connection;
    }

    public XmlAttributeValue(string text)
    {
      this.text = text;
    }

    internal void a(OracleConnection target)
    {
      if (value == null)
      {
        ConnectionContext2 session = target.GetSession();
        if (session == null)
          throw new InvalidOperationException("The connection is not open.");
        value = session.GetProvider().CreateTransaction(session, text);
      }
      connection = target;
    }

    internal OracleXmlValue c()
    {
      return value;
    }

    public override string ToString()
    {
      return text ?? string.Empty;
    }
  }
}
