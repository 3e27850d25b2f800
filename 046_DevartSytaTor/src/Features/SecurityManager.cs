/*
 * Holds the security manager module key, built with nameof so it equals the class name.
 */
namespace Devart.SytaTor.Features
{
    public static class SecurityManager
    {
        public const string Module = nameof(SecurityManager);
    }
}
