/*
 * Declares a delegate that takes a BaseCommandLineParameters instance and returns a bool.
 */
using Devart.SytaTor.Data;
using Devart.SytaTor.UI.CommadLineSettingsEditor.Interfaces;

namespace Devart.SytaTor.UI.CommadLineSettingsEditor.ViewModels
{
	public delegate bool AttributeDependebcyCheker(BaseCommandLineParameters parameters);

}
