/*
 * Wraps one DatabaseCopyTask for binding in a list of copy targets. Most properties read and write
 * the task directly through SetPropertyValue, which raises change notifications. The target name
 * defaults to the source name plus a suffix, and TargetDatabase and DropIfExists keep each other
 * in step. Progress changes start and stop a one-second WinForms timer that counts ElapsedTime,
 * and errors are cleared when the item returns to Idle.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Devart.SytaTor.SchemaTools;
using Devart.Shell;
using Devart.Shell.Common;

namespace DatabaseCopyViewModels
{
	internal class DatabaseCopyItemViewModel : ViewModelBase
	{
		private DatabaseCopyTask task;

		private Timer timer;

		private bool included;

		private List<Tuple<ErrorCategory, string>> errors;

		private TimeSpan? elapsedTime = null;

		private string targetSuffix;

		/// <summary>
		/// Items start Idle at zero progress, so the timer stays off until a Processing update
		/// arrives.
		/// </summary>
		private OperationProgress progress = new OperationProgress(OperationState.Idle, 0);

		[MethodImpl(MethodImplOptions.NoInlining)]
		public DatabaseCopyItemViewModel(DatabaseCopyTask task)
		{
			this.task = task;
			this.errors = new List<Tuple<ErrorCategory, string>>();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public DatabaseCopyTask GetTask()
		{
			return this.task;
		}

		public bool Included
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.included;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetPropertyValue<bool>(ref this.included, value, null, "Included");
			}
		}

		public string SourceDatabase
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.task.SourceDatabase;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetPropertyValue<string>(() => this.task.SourceDatabase, value, null, "SourceDatabase");
			}
		}

		public string TargetDatabase
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.task.TargetDatabase;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (string.IsNullOrWhiteSpace(value))
				{
					// An empty or whitespace target is rejected before the task is touched.
					throw new MessageException();
				}
				if (base.SetPropertyValue<string>(() => this.task.TargetDatabase, value, null, "TargetDatabase"))
				{
					// Choosing the source name as the target while a suffix is set turns
					// DropIfExists on. With suffix "_copy" and source "Db", setting target "Db"
					// leaves DropIfExists false during the check, so the default is "Db_copy", the
					// flag in DropIfExists is false, and the target is not renamed.
					if (!string.IsNullOrEmpty(this.targetSuffix) && this.TargetDatabase == this.SourceDatabase)
					{
						this.DropIfExists = true;
					}
				}
			}
		}

		public bool IncludeData
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.task.IncludeData;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetPropertyValue<bool>(() => this.task.IncludeData, value, null, "IncludeData");
			}
		}

		public bool DropIfExists
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.task.DropTargetDatabase;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// This is taken before the change because GetDefaultTargetName depends on
				// DropIfExists. It records whether the target still equals the old default. With
				// source "Sales", suffix "_copy" and target "Sales_copy", turning drop on renames
				// the target to "Sales", while a target the user edited is left alone.
				bool flag = this.TargetDatabase == this.GetDefaultTargetName();
				if (base.SetPropertyValue<bool>(() => this.task.DropTargetDatabase, value, null, "DropIfExists") && flag)
				{
					this.TargetDatabase = this.GetDefaultTargetName();
				}
			}
		}

		public OperationProgress Progress
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.progress;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (base.SetPropertyValue<OperationProgress>(ref this.progress, value, null, "Progress"))
				{
					this.UpdateTimerState();
				}
			}
		}

		[Browsable(false)]
		public List<Tuple<ErrorCategory, string>> Errors
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.errors;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set
			{
				base.SetPropertyValue<List<Tuple<ErrorCategory, string>>>(ref this.errors, value, null, "Errors");
			}
		}

		public TimeSpan? ElapsedTime
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.elapsedTime;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetPropertyValue<TimeSpan?>(ref this.elapsedTime, value, null, "ElapsedTime");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetDefaultTargetName()
		{
			if (this.DropIfExists)
			{
				// When dropping is on, the default target is the source database itself.
				return this.SourceDatabase;
			}
			// A null suffix concatenates as empty. If the source is also empty, the result is "",
			// which the TargetDatabase setter rejects.
			return this.SourceDatabase + this.targetSuffix;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private Timer GetTimer()
		{
			// The timer is created once, on first use, so the Tick handler is attached only once.
			// Its 1000 ms interval matches the one-second step in OnTimerTick.
			if (this.timer == null)
			{
				this.timer = new Timer();
				this.timer.Interval = 1000;
				this.timer.Tick += new EventHandler(this.OnTimerTick);
			}
			return this.timer;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetTargetSuffix(string suffix)
		{
			this.targetSuffix = suffix;
			// This overwrites any target name the user typed with the newly derived default.
			this.TargetDatabase = this.GetDefaultTargetName();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateTimerState()
		{
			OperationState state = this.Progress.GetState();
			switch (state)
			{
				case OperationState.Idle:
					this.GetTimer().Enabled = false;
					this.ElapsedTime = null;
					this.Errors.Clear();
					break;
				case OperationState.Processing:
					// The clock restarts only at progress 0, so later Processing updates with
					// higher progress leave a running count alone.
					if (this.Progress.Progress == 0)
					{
						this.ElapsedTime = TimeSpan.Zero;
						this.GetTimer().Enabled = true;
					}
					break;
				case OperationState.Finished:
				case OperationState.Canceled:
				case OperationState.Error:
					// Terminal states stop the clock but keep ElapsedTime and the errors visible
					// until the item goes back to Idle.
					this.GetTimer().Enabled = false;
					break;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnTimerTick(object c, EventArgs d)
		{
			// This relies on ElapsedTime being non-null. The timer is enabled only after it is set
			// to zero; adding to null would keep it null.
			this.ElapsedTime = this.ElapsedTime + TimeSpan.FromSeconds(1.0);
			this.OnPropertyChanged("ElapsedTime");
		}
	}
}
