/*
 * Holds the service variables module key, a literal that differs from the class name, so its text
 * must be kept exactly.
 */
namespace Devart.SytaTor.Features
{
    public static class ServiceVariables
    {
        public const string Module = "ServiceVeribles";
    }
}
