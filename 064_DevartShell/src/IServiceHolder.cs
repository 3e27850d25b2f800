/*
 * Contract describing one service: its Guid identifier, its instance, and whether it is cacheable
 * and loaded.
 */
using System;
using System.Runtime.CompilerServices;

namespace Devart.Shell
{
	public interface IServiceHolder
	{
		// Properties
		bool Cacheable
		{
			get;
		}

		Guid Identifier
		{
			get;
		}

		object Instance
		{
			get;
		}

		bool Loaded
		{
			get;
		}
	}
}
