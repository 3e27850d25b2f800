using System;
namespace Devart.Shell.Controls
{
	/// <summary>
	/// Provides data for an unlock event.
	/// </summary>
	public class UnlockEventArgs : EventArgs
	{
		/// <summary>
		/// The flag is fixed at construction; AfterError exposes no setter, so handlers cannot
		/// change it.
		/// </summary>
		public UnlockEventArgs(bool afterError)
		{
			this.afterError = afterError;
		}

		/// <summary>
		/// Gets a value determining whether the unlock took place after an error.
		/// </summary>
		/// <value>
		/// <b>true</b> if the unlock took place after an error, otherwise <b>false</b>.
		/// </value>
		public bool AfterError
		{
			get
			{
				return this.afterError;
			}
		}

		private bool afterError;
	}
}
