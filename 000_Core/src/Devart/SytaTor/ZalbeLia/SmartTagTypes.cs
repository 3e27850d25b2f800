namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// The kinds of smart tag a place allows (a smart tag context's AllowedType, a tag's TagType):
    /// Star expands an asterisk into the columns, Column a column list, All a call's parameters,
    /// Full a name into its full name, Alias an alias.
    /// </summary>
    public static class SmartTagTypes
    {
        public const int None = 0;

        public const int Star = 1;

        public const int Alias = 2;

        public const int Column = 3;

        public const int All = 4;

        public const int Full = 5;
    }
}
