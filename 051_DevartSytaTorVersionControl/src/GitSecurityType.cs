/*
 * Classifies a Git remote's access protocol; Https shares Http's value, 2.
 */
namespace Devart.SytaTor.VersionControl
{
    public enum GitSecurityType
    {
        None,
        Ssh,
        Http,
        Invalid,
        Https = Http,
    }
}
