using System;
using System.Collections.Generic;
using Devart.Diagram;

namespace Devart.SytaTor.QueryBuilder
{
	internal class HintEventArgs : EventArgs
	{
		#region Fields
		private string fHint = null;
		#endregion Fields

		#region Properties
		public string Hint
		{
			get { return fHint; }
			set { fHint = value; }
		}
		#endregion Properties
	}

	/// <summary>
	/// Provides link shape to be used in the Query Designer's Diagram Pane
	/// </summary>
	internal class CommandLinkShape : LinkShape, IShape, ITreeItem<IShape>
	{
		public CommandLinkShape(ViewService viewService, Controller controller)
			: base(viewService, controller)
		{
		}

		#region Own Members
		private string fHintText;
		private EventHandler<HintEventArgs> OnGetHint;

		/// <summary>
		/// The hint is built lazily by HintRequest handlers and cached; with no handler there is no
		/// hint. Only null may be assigned, which clears the cache.
		/// </summary>
		string IShape.HintText
		{
			get 
			{
				if (fHintText == null)
				{
					HintEventArgs args = new HintEventArgs();
					OnGetHint?.Invoke(this, args);
					fHintText = args.Hint;
				}
				return fHintText;
			}
			set
			{
				if (value != null)
					throw new ArgumentException();
				fHintText = value;
			}
		}

		public event EventHandler<HintEventArgs> HintRequest
		{
			add { OnGetHint = (EventHandler<HintEventArgs>)Delegate.Combine(OnGetHint, value); }
			remove { OnGetHint = (EventHandler<HintEventArgs>)Delegate.Remove(OnGetHint, value); }
		}
		#endregion

	}
}
