/*
 * Holds a connection of type T0 together with the data context and metadata cache taken from it,
 * so derived commands can reach all three. Disposal drops every reference.
 */
namespace Devart.Data
{
  internal abstract class CommandContextBase<T0> : CommandBase
    where T0: DataConnection
  {
    private T0 m_spDriver;
    private DataContext m_dataSource;
    private IMetadataCache m_metadataCache;

    internal CommandContextBase(T0 driver, DataContext dataSource = null)
    {
      // A context passed by the caller takes precedence over the driver's own.
      m_dataSource = dataSource == null ? driver.GetDataContext() : dataSource;
      m_metadataCache = driver.GetMetadataCache();
      m_spDriver = driver;
    }

    internal T0 Context
    {
      get { return m_spDriver; }
    }

    internal DataContext DataSource
    {
      get { return m_dataSource; }
    }

    internal IMetadataCache MetadataCache
    {
      get { return m_metadataCache; }
    }

    protected override void ReleaseState(bool disposing)
    {
      if (disposing)
      {
        m_dataSource = null;
        m_metadataCache = null;
        m_spDriver = default(T0);
      }
    }
  }
}
