using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;

/// <summary>
/// The owner (AUTHORIZATION) of a model that has one: the reference described "Owner", which 017's builder adds and
/// 021's readers set.
/// </summary>
internal static class SqlAuthorizableModelExtensions
{
  extension(ISqlAuthorizableModel model)
  {
    public IDbObjectReference Owner
    {
      get { return model.GetReference("Owner"); }
      set
      {
        var reference = value as DbObjectReference;
        if (reference != null && reference.Description == null)
          reference.Description = "Owner";
        model.AddReference(value);
      }
    }
  }
}
