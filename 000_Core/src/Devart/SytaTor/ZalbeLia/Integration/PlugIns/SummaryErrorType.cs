namespace Devart.SytaTor.ZalbeLia.Integration.PlugIns
{
    public enum SummaryErrorType
    {
        Nan,
        Overflow,
        UnsupportedType
    }
}
