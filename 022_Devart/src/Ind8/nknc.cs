/*
 * Event argument types: one carries a load-up result together with an On3d shell extension, the
 * other reports progress as current and total counts plus a cancel flag.
 */
using System;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor;

namespace Ind8
{
	class LoadUpEventArgs : EventArgs
	{
		private readonly LoadUpResult loadUpResult;
		private readonly On3d shellExtension;

		/// <summary>
		/// Both values are stored as given and cannot be replaced afterwards.
		/// </summary>
		public LoadUpEventArgs(On3d shellExtension, LoadUpResult loadUpResult)
		{
			this.loadUpResult = loadUpResult;
			this.shellExtension = shellExtension;
		}

		public LoadUpResult GetLoadUpResult() 
		{ 
			return loadUpResult; 
		}
		
		public On3d GetShellExtension() 
		{ 
			return shellExtension; 
		}
	}

	/// <summary>
	/// Current, total and cancel start at 0, 0 and false, and any holder of the instance can change
	/// them, including setting the cancel flag.
	/// </summary>
	class ProgressEventArgs : EventArgs
	{
		public ProgressEventArgs()
		{
		}
		
		private int current;
		
		public int GetCurrent() 
		{ 
			return current; 
		}
		
		public void SetCurrent(int value) 
		{ 
			current = value; 
		}
		
		private int total;
		
		public int GetTotal() 
		{ 
			return total; 
		}
		
		public void SetTotal(int value) 
		{ 
			total = value; 
		}
		
		private bool cancel;
		
		public bool GetCancel() 
		{ 
			return cancel; 
		}
		
		public void SetCancel(bool value) 
		{ 
			cancel = value; 
		}
	}
}
