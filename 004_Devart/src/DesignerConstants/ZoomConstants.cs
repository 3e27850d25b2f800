/*
 * Lists twelve zoom factors in descending order, from 400 down to 10.
 */
namespace DesignerConstants
{
    /// <summary>
    /// Zoom constants.
    /// </summary>
    internal static class ZoomConstants
    {
        public static readonly int[] ZoomFactors = { 400, 300, 200, 150, 125, 100, 75, 66, 50, 33, 25, 10 };
    }
}
