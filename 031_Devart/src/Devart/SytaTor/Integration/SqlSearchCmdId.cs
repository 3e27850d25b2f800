/*
 * Integer command identifiers for the search command set: one search command plus feedback, help,
 * update and about entries.
 */
namespace Devart.SytaTor.Integration
{
  internal static class SqlSearchCmdId
  {
    public const int ObjectSearch = 0x1051;

    public const int LeaveFeedback = 0x0161;
    public const int SuggestFeature = 0x0162;
    public const int MoreTools = 0x0163;
    public const int Help = 0x0164;

    public const int CheckUpdates = 0x0165;
    public const int About = 0x0166;
  }
}
