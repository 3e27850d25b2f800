namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// The code completion engine's ISmartTagContext, as its callers use it.
    /// </summary>
    public interface ISmartTagContext : ISyntaxContext
    {
        /// <summary>The kind of smart tag the place allows (SmartTagTypes).</summary>
        int AllowedType { get; }
    }
}
