/*
 * Pairs a source object with a delegate and its EventArgs and exposes all three read-only; the
 * delegate itself may be null.
 */
using System;
using Devart.Shell;
using Devart.Shell.Common.Utils;

namespace fE2I
{
	internal class FileSelectorItem
	{
		private object sourceObject;
		private EventArgs renderDelegateArgs;
		private Delegate renderDelegate;
		public FileSelectorItem(object source, Delegate renderDelegate, EventArgs renderDelegateArgs)
		{
			// Only the source and the arguments are checked here, so a null renderDelegate is
			// accepted and later returned as null.
			if (source == null || renderDelegateArgs == null) throw new ArgumentException("Arguments is wrong");

			sourceObject = source;
			this.renderDelegate = renderDelegate;
			this.renderDelegateArgs = renderDelegateArgs;
		}
		public object SourceObject
		{
			get { return sourceObject; }
		}
		public Delegate RenderDelegate
		{
			get { return renderDelegate; }
		}
		public EventArgs Args
		{
			get { return renderDelegateArgs; }
		}

	}
}
