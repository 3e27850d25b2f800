namespace Devart.Data.QuickBooks
{
  /// <summary>
  /// One error of a QuickBooks fault answer (099 QuickBooksConnection reads them from the XML and
  /// JSON fault bodies): its code, message, detail and the element it names.
  /// </summary>
  internal sealed class Fault
  {
    public Fault(int code, string message, string detail, string element)
    {
      Code = code;
      Message = message;
      Detail = detail;
      Element = element;
    }

    public int Code { get; private set; }

    public string Message { get; private set; }

    public string Detail { get; private set; }

    public string Element { get; private set; }
  }
}
