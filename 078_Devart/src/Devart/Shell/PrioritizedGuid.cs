/*
 * Pairs an identifier with an integer priority, both fixed at construction, so that
 * PrioritizedGuidComparer can order them.
 */
namespace Devart.Shell
{
	using System;

	/// <summary>
	/// An identifier with its priority.
	/// </summary>
	internal sealed class PrioritizedGuid
	{
		private Guid id;
		private int priority;

		public PrioritizedGuid(Guid id, int priority)
		{
			Id = id;
			Priority = priority;
		}

		public Guid Id
		{
			get { return id; }
			private set { id = value; }
		}

		public int Priority
		{
			get { return priority; }
			private set { priority = value; }
		}
	}
}
