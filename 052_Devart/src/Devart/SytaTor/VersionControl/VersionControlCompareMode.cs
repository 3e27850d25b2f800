/*
 * Three compare modes for version control: schema, data and warning.
 */
namespace Devart.SytaTor.VersionControl
{
  /// <exclude />
  public enum VersionControlCompareMode
  {
    Schema,
    Data,
    Warning,
  }
}
