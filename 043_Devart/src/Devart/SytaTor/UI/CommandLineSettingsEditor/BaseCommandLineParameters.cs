/*
 * Declares a predicate that takes command-line parameters and returns a bool.
 */
namespace Devart.SytaTor.UI.CommandLineSettingsEditor
{
    public delegate bool AttributeDependencyChecker(BaseCommandLineParameters parameters);
}
