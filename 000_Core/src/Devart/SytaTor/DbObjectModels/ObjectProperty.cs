namespace Devart.SytaTor.DbObjectModels
{
  /// <summary>The keys of the strings a model keeps through SetCachedString (2: its definition, as the readers store it).</summary>
  public enum ObjectProperty : byte
  {
    SourceText = 2
  }
}
