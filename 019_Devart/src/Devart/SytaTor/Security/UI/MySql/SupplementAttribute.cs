namespace Devart.SytaTor.Security.UI.MySql
{
    /// <summary>
    /// Internal supplement class.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [System.AttributeUsage(
        System.AttributeTargets.Class |
        System.AttributeTargets.Struct |
        System.AttributeTargets.Enum |
        System.AttributeTargets.Constructor |
        System.AttributeTargets.Method |
        System.AttributeTargets.Property |
        System.AttributeTargets.Field |
        System.AttributeTargets.Event |
        System.AttributeTargets.Interface |
        System.AttributeTargets.Delegate)]
    internal sealed class SupplementAttribute : System.Attribute
    {
        /// <summary>
        /// For the internal use in "SytaTor MySql Security".
        /// </summary>
        public bool FirstOption;

        /// <summary>
        /// For the internal use in "SytaTor MySql Security".
        /// </summary>
        public bool SecondOption;
    }
}
