/*
 * Holds the service control module key, a literal that does not match the class name and is
 * unaffected by renaming the class.
 */
namespace Devart.SytaTor.Features
{
    public static class ServiceControl
    {
        public const string Module = "ServiceContrl";
    }
}
