namespace Devart.SytaTor.ZalbeLia
{
    public enum FragmentType
    {
        Code,
        Expansion,
        None,
        Snippet,
        SurroundsWith,
        Unknown
    }
}
