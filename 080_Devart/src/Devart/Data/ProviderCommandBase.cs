/*
 * Base for provider commands that keeps the command, its transaction as context, and a metadata
 * source. The metadata source falls back to the command's Parameters when none is given. Disposing
 * clears all three references.
 */
namespace Devart.Data
{
  internal abstract class ProviderCommandBase<T0> : DbCommandBase
    where T0 : IDataCommand
  {
    private T0 connection;
    private IColumnCollection metadataSource;
    private IDataLoader context;

    internal ProviderCommandBase(T0 command, IColumnCollection metadataSource = null)
    {
      this.metadataSource = metadataSource == null ? command.Parameters : metadataSource;
      this.context = command.Transaction;
      this.connection = command;
    }

    internal T0 GetConnection()
    {
      return connection;
    }

    internal IColumnCollection GetMetadataSource()
    {
      return metadataSource;
    }

    internal IDataLoader GetContext()
    {
      return context;
    }

    protected override void ReleaseResources(bool disposing)
    {
      if (disposing)
      {
        metadataSource = null;
        context = null;
        connection = default(T0);
      }
    }
  }
}
