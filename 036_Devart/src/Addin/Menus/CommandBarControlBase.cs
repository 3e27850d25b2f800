/*
 * Declares a cacheable command-bar control contract with a group flag and position.
 */
namespace Addin.Menus {
	using Devart.Shell;

	internal interface CommandBarControlBase : ICacheable {
		bool BeginGroup { get; set; }
		int Position { get; set; }
	}

}
