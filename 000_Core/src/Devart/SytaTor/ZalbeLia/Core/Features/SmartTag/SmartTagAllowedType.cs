namespace Devart.SytaTor.ZalbeLia.Core.Features.SmartTag
{
    /// <summary>
    /// What a smart tag context (ISmartTagContext.AllowedType) lets the tag search for: the
    /// asterisk's table (1, as FullNameSmartTagContext sets it), or a column or a table.
    /// </summary>
    public static class SmartTagAllowedType
    {
        public const int None = 0;

        public const int Asterisk = 1;

        public const int ColumnOrTable = 2;
    }
}
