/*
 * Enums choosing how search text is matched and which find or replace operation runs.
 */
namespace Devart.Shell {

  public enum SearchPattern {
    Regex,
    Wildcard,
    Simple,
  }

  public enum SearchMode {
    Find,
    Replace,
    FindInFiles,
    ReplaceInFiles
  }
}
