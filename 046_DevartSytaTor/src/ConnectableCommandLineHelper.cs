/*
 * Default adapter that returns the connection string unchanged; it is virtual so subclasses can
 * rewrite it.
 */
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
