namespace Devart.SytaTor.Repository
{
  /// <summary>The statements a model's script is generated as.</summary>
  public enum ScriptGenerator : byte
  {
    Create,
    Alter,
    Drop
  }
}
