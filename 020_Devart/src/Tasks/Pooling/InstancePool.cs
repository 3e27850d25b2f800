/*
 * Keeps fixed-size groups of reusable task instances per ServiceKey. Register declares a group of
 * slots sharing one task type. Acquire hands out the first free slot's instance, creating it on
 * first use, and Release marks it free again without disposing it. Dispose disposes every instance
 * ever created. Acquire, Release and Dispose share syncRoot, and instances persist between
 * acquisitions, so state left on a task carries over to its next user.
 */
using System;
using System.Collections.Generic;
using Devart;


namespace Tasks.Pooling
{
	internal class InstancePool : IDisposable
	{
		private TaskContext context;

		private App.Services.ServiceContext serviceContext;

		private object syncRoot;

		/// <summary>
		/// Each key maps to its slots in registration order; Dispose sets this to null, after which
		/// Register, Acquire and Release fail on it and a second Dispose does nothing.
		/// </summary>
		private Dictionary<ServiceKey, PoolSlot[]> slots;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public InstancePool(TaskContext context, App.Services.ServiceContext serviceContext)
		{
			this.context = context;
			this.serviceContext = serviceContext;
			slots = new Dictionary<ServiceKey, PoolSlot[]>();
			syncRoot = new object();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void Dispose(bool disposing)
		{
			if (disposing && slots != null)
			{
				lock (syncRoot)
				{
					foreach (var group in slots.Values)
					{
						for (var index = 0; index < group.Length; index++)
                        {
                            if (group[index].GetInstance() != null)
                            {
                                group[index].GetInstance().Dispose();
                            }
                        }
					}
				}
				slots = null;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void Register(ServiceKey key, Type type, int count = 1)
		{
			Guard.ArgumentNotNull(type, "type");

			if (slots.ContainsKey(key))
			{
				throw new ArgumentException(key.ToString());
			}

			// count sets the group size: 0 gives an empty group that Acquire can never satisfy,
			// and a negative count throws when the array is created.
			var group = new PoolSlot[count];
			for (var i = 0; i < count; i++)
			{
				group[i] = new PoolSlot();
				group[i].SetInstanceType(type);
			}
			slots.Add(key, group);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public App.Tasks.TaskBase Acquire(ServiceKey key)
		{
			if (!slots.ContainsKey(key))
			{
				throw new ArgumentException(key.ToString());
			}

			lock (syncRoot)
			{
				// The first free slot wins. With count 2, two Acquire calls create A and B, and a
				// third throws InvalidOperationException. After Release(A), the next call returns
				// A again without constructing a new instance.
				foreach (var slot in slots[key])
				{
					if (!slot.IsInUse())
					{
						if (slot.GetInstance() == null)
						{
							// The registered type needs a public constructor taking (TaskContext,
							// ServiceContext) and must derive from App.Tasks.TaskBase, or the
							// creation or the cast throws.
							slot.SetInstance((App.Tasks.TaskBase)Activator.CreateInstance(slot.GetInstanceType(), context, serviceContext));
						}
						slot.SetInUse(true);
						return slot.GetInstance();
					}
				}
			}
			throw new InvalidOperationException(key.ToString());
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void Release(App.Tasks.TaskBase instance)
		{
			lock (syncRoot)
			{
				foreach (var group in slots.Values)
				{
					for (var index = 0; index < group.Length; index++)
					{
						// Matches by reference among in-use slots only, so releasing an unknown or
						// already released instance falls through to the exception below.
						if (group[index].IsInUse() && group[index].GetInstance() == instance)
						{
							group[index].SetInUse(false);
							return;
						}
					}
				}
			}
			throw new InvalidOperationException();
		}

		private class PoolSlot
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public PoolSlot()
			{
			}

			private App.Tasks.TaskBase instance;

			private Type instanceType;

			private bool inUse;

			public App.Tasks.TaskBase GetInstance()
			{
				return instance;
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			[System.Runtime.CompilerServices.SpecialName]
			public void SetInstance(App.Tasks.TaskBase value)
			{
				instance = value;
			}

			public Type GetInstanceType()
			{
				return instanceType;
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			[System.Runtime.CompilerServices.SpecialName]
			public void SetInstanceType(Type value)
			{
				instanceType = value;
			}

			public bool IsInUse()
			{
				return inUse;
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			[System.Runtime.CompilerServices.SpecialName]
			public void SetInUse(bool value)
			{
				inUse = value;
			}
		}
	}
}
