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

    /// <summary>The category of the followed connection, when it is subscribed to and each time it changes.</summary>
    public event EventHandler<Devart.Shell.EventArgs<Guid>> CategoryChanged;

    public void Subscribe(IDataConnection connection)
    {
      this.Unsubscribe();
      this.connection = connection;
      if (connection == null)
        return;
      connection.CategoryChanged += this.OnConnectionCategoryChanged;
      this.OnConnectionCategoryChanged(connection, EventArgs.Empty);
    }

    public void Unsubscribe()
    {
      if (this.connection != null)
        this.connection.CategoryChanged -= this.OnConnectionCategoryChanged;
      this.connection = null;
    }

    private void OnConnectionCategoryChanged(object sender, EventArgs e)
    {
      EventHandler<Devart.Shell.EventArgs<Guid>> handler = this.CategoryChanged;
      if (handler != null && this.connection != null)
        handler(this, new Devart.Shell.EventArgs<Guid>(this.connection.CategoryId));
    }

    public void Dispose()
    {
      this.Unsubscribe();
    }
  }
}
