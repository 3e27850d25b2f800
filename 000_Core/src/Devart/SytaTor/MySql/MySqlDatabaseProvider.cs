using Devart.Shell;

namespace Devart.SytaTor.MySql
{
  /// <summary>
  /// The studio's MySQL provider in the provider list (035's ProviderCollection reads it from the MySQL
  /// container): its id, the module that makes its factory, and its name.
  /// </summary>
  internal class MySqlDatabaseProvider : DatabaseProvider
  {
    public MySqlDatabaseProvider()
      : base(Constants.MySqlProviderId, Constants.ModuleIdMySqlProvider, "MySQL")
    {
    }
  }
}
