namespace Devart.SytaTor.ZalbeLia.Integration.Commands
{
    public enum FileFormats
    {
        CSV,
        JSON,
        XLS,
        XML,
        HTML
    }
}
