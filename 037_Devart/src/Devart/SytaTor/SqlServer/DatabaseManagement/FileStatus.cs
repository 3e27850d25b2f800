/*
 * Outcome of a file check: missing file, missing directory, or present.
 */
namespace Devart.SytaTor.SqlServer.DatabaseManagement
{
  public enum FileStatus
  {
    NotFound,
    DirectoryNotFound,
    Exists
  }
}
