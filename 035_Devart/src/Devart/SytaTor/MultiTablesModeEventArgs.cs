/*
 * Event data whose UsePaginalMode flag starts true; handlers may switch it off.
 */
using System;


namespace Devart.SytaTor
{
	public class MultiTablesModeEventArgs : EventArgs
	{
		bool   paginalMode;


		public MultiTablesModeEventArgs()
		{
			paginalMode = true;
		}

		public bool UsePaginalMode
		{
			get { return paginalMode; }
			set { paginalMode = value; }
		}
	}
}
