namespace VelneNo.Syntax.Parsers {
    using System;

    /// <summary>
    /// Every method ignores its arguments and returns a fixed value, so null, empty or malformed
    /// input never throws and never changes the result. Text results are always string.Empty rather
    /// than null, so callers can use them without a null check; only ResolveNull yields null.
    /// ReadZeroInt returns 0 for any radix, including invalid ones, and the flag checks are always
    /// false.
    /// </summary>
    internal class DefaultValues {

        /// <summary>
        /// Returns an empty string
        /// </summary>
        /// <returns>string.Empty</returns>
        public static string GetEmptyText(string syntaxDefinition) => string.Empty;

        /// <summary>
        /// Returns null
        /// </summary>
        /// <returns>null</returns>
        public static object ResolveNull(String syntaxDefinition) => null;

        /// <summary>
        /// Always returns false
        /// </summary>
        /// <returns>false</returns>
        public static bool TestObjectFlag(Object anObject) => false;

        /// <summary>
        /// Always returns false
        /// </summary>
        /// <returns>false</returns>
        public static bool CheckObjectFlag(Object anObject) => false;

        /// <summary>
        /// Always returns 0.0
        /// </summary>
        /// <returns>0.0</returns>
        public static double ReadZeroDouble(object theNumber) => 0;

        /// <summary>
        /// Always returns 0.0f
        /// </summary>
        /// <returns>0.0f</returns>
        public static float ParseZeroFloat(string theText) => 0.0f;

        /// <summary>
        /// Always returns 0
        /// </summary>
        /// <returns>0</returns>
        public static int ReadZeroInt(string theText, int radix) => 0;

        /// <summary>
        /// Returns string.Empty
        /// </summary>
        /// <returns>string.Empty</returns>
        public static string DescribeEmptyObject(Object anObject) => String.Empty;

        /// <summary>
        /// Returns string.Empty
        /// </summary>
        /// <returns>string.Empty</returns>
        public static string EchoEmptyText(string sideEffect) => String.Empty; 
    }
}
