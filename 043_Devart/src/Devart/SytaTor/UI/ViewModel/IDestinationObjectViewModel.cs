using System.ComponentModel;

namespace Devart.SytaTor.UI.ViewModel
{
    /// <summary>
    /// Defines the contract for the DestinationObject view model that has the value of a supplied destination.
    /// </summary>
    public interface IDestinationObjectViewModel
    {
        bool Checked { get; set; }

        [Browsable(false)]
        Devart.SytaTor.IDbObject Value { get; }

        [Browsable(false)]
        string Name { get; }

        ImagedValue DisplayName { get; }
    }
}
