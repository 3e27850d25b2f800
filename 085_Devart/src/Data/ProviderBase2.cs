/*
 * Abstract provider base that turns connection options into sessions, optional proxy descriptors
 * and schemas; derived providers supply the connection factory and the provider name passed to
 * each new schema.
 */
using Devart.Common;

namespace Devart.Data
{
  internal abstract class ProviderBase2 : ProviderServicesBase
  {
    protected ProviderBase2() {
    }

    internal abstract IConnection CreateConnection(ISettingsSource settings);

    protected abstract string GetProviderName { get; }

    protected override SessionBase CreateSession(ConnectionOptionsBase options, object state, SessionOptions sessionOptions) {
      return new ProviderSession(this, options);
    }

    protected override ConnectionDescriptor CreateConnectionInfo(ConnectionOptionsBase options) {
      ISettingsSource settings = (ISettingsSource)options;
      // Without a proxy no descriptor is built and null is returned; otherwise the proxy host,
      // port, user and password come from the settings.
      if (settings.UseProxy)
        return new ConnectionDescriptor(false, settings.ProxyHost, settings.ProxyPort, settings.ProxyUser, settings.ProxyPassword, false, true);
      return null;
    }

    protected override SchemaBase CreateSchema(SessionBase session) {
      return new ProviderSchema(GetProviderName);
    }
  }
}
