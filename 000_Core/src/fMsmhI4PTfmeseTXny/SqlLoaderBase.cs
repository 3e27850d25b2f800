using Devart.SytaTor;

namespace fMsmhI4PTfmeseTXny
{
  /// <summary>
  /// 028's SQL Server object loader base (its database reader, DatabaseListQuery, is 021's DatabaseReader): the
  /// metadata query base of 021's readers, CollectionQueryBase, under the name its loaders use.
  /// </summary>
  internal abstract class SqlLoaderBase : CollectionQueryBase
  {
    protected SqlLoaderBase(string name)
      : base(name)
    {
    }

    /// <summary>True where the server keeps a Query Store (the server information's QueryStore).</summary>
    protected bool HasQueryStore()
    {
      IServerInformation info = GetServerInfo();
      return info != null && info.IsPropertySupported("QueryStore");
    }

    /// <summary>Keeps a model read (under the second kind too where one is given).</summary>
    protected void RegisterModel(IDbObjectModel model, DbObjectType secondType) { AddModel(model, secondType); }
  }
}
