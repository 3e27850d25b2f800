namespace Devart.SytaTor.UI.Editors
{
    /// <summary>
    /// Defines the contract for the object to convert CLR data to provider-dependent values
    /// </summary>
    public interface IProviderValueConverter
    {
        /// <summary>
        /// Input and result are untyped, so callers must cast the result themselves.
        /// </summary>
        object ConvertToProviderValue(object clrValue);
    }
}
