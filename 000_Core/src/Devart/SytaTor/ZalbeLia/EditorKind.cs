namespace Devart.SytaTor.ZalbeLia
{
    public enum EditorKind
    {
        DdlDmlEditor,
        PureSqlEditor
    }
}
