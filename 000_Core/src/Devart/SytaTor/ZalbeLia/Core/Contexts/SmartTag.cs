namespace Devart.SytaTor.ZalbeLia.Core.Contexts
{
    /// <summary>
    /// The smart tags a code context allows (its "AllowedSmartTag" property, read as an int):
    /// a name in a select list, a name with an alias in an insert target (the column picker
    /// offers the values list for it, as 2), an object name in a create statement.
    /// </summary>
    public static class SmartTag
    {
        public const int None = 0;

        public const int SmartName = 1;

        public const int SmartNameAlias = 2;

        public const int SmartObjectName = 3;
    }
}
