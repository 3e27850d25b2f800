using System.Text;

namespace Devart.Shell
{
  /// <summary>
  /// Something that reads or writes text in a chosen encoding.
  /// </summary>
  public interface ISupportEncoding
  {
    Encoding Encoding { get; set; }
  }
}
