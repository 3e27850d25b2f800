using System;

namespace DocumentManagement
{
	/// <summary>
	/// A factory's place in the add-in's extension index: the factory and its priority for one
	/// extension (the lower, the sooner it is offered).
	/// </summary>
	internal sealed class FactoryRank
	{
		private readonly Guid factoryId;
		private readonly int priority;

		public FactoryRank(Guid factoryId, int priority)
		{
			this.factoryId = factoryId;
			this.priority = priority;
		}

		public Guid GetFactoryId()
		{
			return factoryId;
		}

		public int GetPriority()
		{
			return priority;
		}
	}
}
