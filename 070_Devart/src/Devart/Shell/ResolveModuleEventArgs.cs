using System;

namespace Devart.Shell
{
	class ResolveModuleEventArgs : EventArgs
	{
		/// <summary>
		/// Id and ModuleType are fixed at construction; the handler only fills in Module.
		/// </summary>
		public ResolveModuleEventArgs(Guid id, Type type)
		{
			this.Id = id;
			this.ModuleType = type;
		}

		/// <summary>
		/// Module type to construct
		/// </summary>
		public Type ModuleType { get; private set; }
		/// <summary>
		/// Module ID
		/// </summary>
		public Guid Id { get; private set; }
		/// <summary>
		/// Module instance to be returned.
		/// If haven't been set (null) service will try to construct instance using ModuleType.
		/// </summary>
		public IModule Module { get; set; }
	}
}
