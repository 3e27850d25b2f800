/*
 * Event argument types that carry a load-up result, its source model item, or a pair of ints with
 * a flag.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor;
using System;

namespace gp
{
	internal class LoadUpCompletedEventArgs : EventArgs
	{
		private readonly LoadUpResult result;

		private readonly ModelItem source;

		/// <summary>
		/// Takes the source first and the result second.
		/// </summary>
		public LoadUpCompletedEventArgs(ModelItem a, LoadUpResult c)
		{
			result = c;
			source = a;
		}

		public LoadUpResult Result => result;

		public ModelItem Source => source;
	}

	internal class IndexEventArgs : EventArgs
	{
		// Methods

		public IndexEventArgs()
		{
		}

		public int First { get; set; }

		public int Second { get; set; }

		public bool Flag { get; set; }
	}

	internal class LoadUpResultEventArgs : EventArgs
	{
		// Methods

		public LoadUpResultEventArgs(LoadUpResult a)
		{
			Result = a;
		}

		/// <summary>
		/// Stays -1 until a handler sets it.
		/// </summary>
		public int Index { get; set; } = -1;

		public LoadUpResult Result { get; private set; }
	}
}
