/*
 * The default adapter returns the connection string unchanged and ignores the database name and
 * password flag. Subclasses may override it.
 */
using Devart.SytaTor.Interfaces;
using Devart.Shell;

namespace Devart.SytaTor
{
    public class ConnectableCommandLineHelper
    {
        public virtual string AdaptConnectionString(string connectionString, string databaseName, bool includeTypePassword = false)
        {
            return connectionString;
        }
    }
}
