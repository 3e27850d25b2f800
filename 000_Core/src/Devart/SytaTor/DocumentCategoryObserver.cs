using System;

namespace Devart.SytaTor
{
  /// <summary>
  /// Follows the connection a document works on, so the document can keep its category in step with it.
  /// </summary>
  public class DocumentCategoryObserver : IDisposable
  {
    private readonly object document;
    private IDataConnection connection;

    public DocumentCategoryObserver(object document)
    {
      this.document = document;
    }

    /// <summary>The connection followed now, or null.</summary>
    public IDataConnection Connection
    {
      get { return this.connection; }
    }

    public void Subscribe(IDataConnection connection)
    {
      this.connection = connection;
    }

    public void Unsubscribe()
    {
      this.connection = null;
    }

    public void Dispose()
    {
      this.Unsubscribe();
    }
  }
}
