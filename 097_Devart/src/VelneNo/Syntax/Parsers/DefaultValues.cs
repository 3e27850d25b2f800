/*
 * Supplies fixed fallback results: each static method ignores its argument and returns false,
 * zero, an empty string or null, depending on its return type.
 */
namespace VelneNo.Syntax.Parsers
{
    internal class DefaultValues
    {
        public static bool ReadFlag(object value) => 
            false;

        public static bool ConvertFlag(object value) => 
            false;

        public static double ConvertNumber(object value) => 
            0.0;

        public static float ParseSingle(string text) => 
            0f;

        /// <summary>
        /// The result is 0 for every input; defaultValue is not read, so passing a different
        /// default does not change what comes back.
        /// </summary>
        public static int ParseInteger(string text, int defaultValue) => 
            0;

        public static string ToText(object value) => 
            string.Empty;

        public static string ParseText(string text) => 
            string.Empty;

        public static object ConvertObject(string text) => 
            null;

        public static string ConvertText(string text) => 
            string.Empty;
    }
}
