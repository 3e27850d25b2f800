using System.Collections;

namespace Devart.Shell
{
  /// <summary>
  /// A document kept in a file: its file name, the formats it can be saved in, and saving to a
  /// path in one of them.
  /// </summary>
  public interface IPersistFileFormat
  {
    string FileName { get; set; }

    void GetFormatList(IList formatList, ref int currentFormatIndex);

    void Save(string targetFilePath, int formatIndex, bool saveCopy);
  }
}
