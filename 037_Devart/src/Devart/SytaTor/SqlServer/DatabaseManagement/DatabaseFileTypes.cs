/*
 * Database file kinds, numbered 0 to 3 from Data to Mod.
 */
namespace Devart.SytaTor.SqlServer.DatabaseManagement
{
    public enum DatabaseFileTypes { Data, Secondary, Log, Mod }
}
