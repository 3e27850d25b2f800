namespace Devart.Shell
{
  /// <summary>A text editor whose characters a user may colour through a colorizer; null gives the editor's own colours.</summary>
  public interface ICustomizableTextEditor
  {
    SymbolColorizerDelegate Colorizer { get; set; }
  }
}
