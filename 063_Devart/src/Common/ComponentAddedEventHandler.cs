namespace Devart.Common
{
	using System.Runtime.InteropServices;
	using System.ComponentModel;

	/// <summary>
	///    Represents the method that will handle the ComponentAdded event of a ComponentCollection.
	/// </summary>
	[ComVisible(true)]
	public delegate void ComponentAddedEventHandler(IComponent component);
}
