using Devart.Diagram;
using System;

namespace QueryBuilderSupport
{
	internal class HintLinkShape : LinkShape, IShape, ITreeItem<IShape>
	{
		private string hint;

		public event EventHandler<HintEventArgs> HintNeeded;

		/// <summary>
		/// The hint is computed once through HintNeeded and then cached. Setting it to null is the
		/// only allowed write and forces a new request.
		/// </summary>
		string IShape.HintText
		{
			get
			{
				if (hint == null)
				{
					HintEventArgs args = new HintEventArgs();
					// Throws if no handler is subscribed.
					HintNeeded(this, args);
					hint = args.Hint;
				}
				return hint;
			}
			set
			{
				if (value != null)
				{
					throw new ArgumentException();
				}
				hint = value;
			}
		}

		public HintLinkShape(ViewService service, Controller controller)
			: base(service, controller)
		{
		}
	}
}
