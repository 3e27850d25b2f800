/*
 * Pools reusable AlgorithmItem workers per AlgorithmItemType. Register allocates a fixed number of
 * slots for a type. LockAlgorithmItem hands out the first free slot and creates its worker on
 * first use from the model and properties, and UnlockAlgorithmItem returns it. Both share one lock
 * object. Dispose disposes every created worker and drops the dictionary, after which the other
 * methods throw NullReferenceException.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor.Utils;

namespace Devart.SytaTor.SourceControl
{
	internal class AlgorithmItems : IDisposable
    {
		private SourceControlModel sourceControlModel;
		private SourceControlProperties properties;
	
		private Dictionary<AlgorithmItemType, AlgorithmItemState[]> tasks;
		private object lockObj;

		/// <summary>
		/// One pool slot: State marks it as handed out, and the worker stays cached after unlock so
		/// the next lock reuses it.
		/// </summary>
		class AlgorithmItemState
		{
			public AlgorithmItem TaskWorker
			{
				get;
				set;
			}

			public Type TaskType
			{
				get;
				set;
			}

			/// <summary>
			/// if true, worker was locked
			/// </summary>
			public bool State
			{
				get;
				set;
			}
		}

		public AlgorithmItems(SourceControlModel sourceControlModel, SourceControlProperties properties)
		{
			this.sourceControlModel = sourceControlModel;
			this.properties = properties;

			this.tasks = new Dictionary<AlgorithmItemType, AlgorithmItemState[]>();
			this.lockObj = new object();
		}

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool isDisposing)
		{
			if (isDisposing)
			{
				if (this.tasks != null)
				{
					lock (this.lockObj)
					{
						foreach (AlgorithmItemState[] workers in this.tasks.Values)
						{
							for (int i = 0; i < workers.Length; i++)
							{
								if (workers[i].TaskWorker != null)
								{
									workers[i].TaskWorker.Dispose();
								}
							}
						}   
					}
					this.tasks = null;
				}
			}
		}

		#endregion

		/// <summary>
		/// Registering the same type twice throws ArgumentException. maxCount caps concurrent
		/// workers: with 2, two locks succeed and a third throws until one is unlocked. Zero gives
		/// no slots, so every lock throws; a negative value throws when the array is created.
		/// </summary>
		public void Register(AlgorithmItemType workflowTaskType, Type type, int maxCount = 1)
		{
			Guard.ArgumentNotNull(type, "type");

			if (this.tasks.ContainsKey(workflowTaskType))
				throw new ArgumentException(workflowTaskType.ToString());

			AlgorithmItemState[] algorithmItemStates = new AlgorithmItemState[maxCount];
			for (int i = 0; i < maxCount; i++)
			{
				algorithmItemStates[i] = new AlgorithmItemState { TaskType = type };
			}
			this.tasks.Add(workflowTaskType, algorithmItemStates);
		}

		public AlgorithmItem LockAlgorithmItem(AlgorithmItemType workflowTaskType) 
		{
			if (!this.tasks.ContainsKey(workflowTaskType))
				throw new ArgumentException(workflowTaskType.ToString());

			lock (this.lockObj)
			{
				foreach (AlgorithmItemState taskState in this.tasks[workflowTaskType])
				{
					if (!taskState.State)
					{
						if (taskState.TaskWorker == null)
						{
							// The registered type must have a constructor taking the model and
							// properties, or Activator throws here.
							taskState.TaskWorker = (AlgorithmItem)Activator.CreateInstance(taskState.TaskType, this.sourceControlModel, this.properties);
						}
						taskState.State = true;
						return taskState.TaskWorker;
					}
				}
			}

			// Reached when every slot of this type is already locked.
			throw new InvalidOperationException(workflowTaskType.ToString());
		}

		public void UnlockAlgorithmItem(AlgorithmItem algorithmItem)
		{
			lock (this.lockObj)
			{
				foreach (AlgorithmItemState[] taskWorkers in this.tasks.Values)
				{
					for (int i = 0; i < taskWorkers.Length; i++)
					{
						// The match is by reference and only among locked slots, so unlocking the
						// same item twice, or one from another pool, reaches the throw below.
						if (taskWorkers[i].State &&
							taskWorkers[i].TaskWorker == algorithmItem)
						{
							taskWorkers[i].State = false;
							
							return;
						}
					}
				}
			}
			throw new InvalidOperationException();
		}
    }
}
