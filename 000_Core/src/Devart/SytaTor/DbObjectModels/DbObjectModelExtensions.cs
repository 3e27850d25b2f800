namespace Devart.SytaTor.DbObjectModels
{
  /// <summary>The strings a model keeps by key (its source text...).</summary>
  public static class DbObjectModelExtensions
  {
    /// <summary>Keeps <paramref name="value"/> under <paramref name="key"/> in the model's properties.</summary>
    public static void SetCachedString(this IDbObjectModel model, byte key, string value, IPropertiesCache cache)
    {
      ((DbObjectModel)model).Properties.SetProperty(key, value);
    }
  }
}
