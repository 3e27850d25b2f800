namespace Devart.Common
{
	using System.Runtime.InteropServices;
	using System.ComponentModel;

	/// <summary>
	/// <para> Represents the method that will handle the <see cref='System.ComponentModel.ComponentCollection.ComponentRemoved'/>
	///    event of a <see cref='System.ComponentModel.ComponentCollection'/>.</para>
	/// </summary>
	[ComVisible(true)]
	public delegate void ComponentRemovedEventHandler(IComponent component);
}
