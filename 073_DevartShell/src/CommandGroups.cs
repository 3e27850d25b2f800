/*
 * Group names used to gather related commands: help, standard and document.
 */
namespace Devart.Shell {
  internal static partial class CommandGroups {
    public const string Help = "Help";
    public const string Standard = "Standard";
    public const string Document = "Document";
  }
}
