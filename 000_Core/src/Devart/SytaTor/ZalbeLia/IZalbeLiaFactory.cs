using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia
{
  /// <summary>A provider's code completion factory: its option group tells how completion works for the provider's SQL.</summary>
  public interface IZalbeLiaFactory
  {
    IOptionGroup Options { get; }

    /// <summary>The provider's code context of that kind (what a name there may refer to).</summary>
    ICodeContext CreateContext(CodeContexts contextType);
  }
}
