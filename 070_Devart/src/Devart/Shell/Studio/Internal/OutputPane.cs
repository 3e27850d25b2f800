/*
 * Holds one output pane's display settings for OutputService, which creates the panes, sorts them
 * by Position, saves Visible to the registry and caches the other fields. The pane also counts how
 * deeply output groups are nested, and it owns an icon that Dispose releases.
 */
using System;
using System.Drawing;
using Devart.Shell;
using Devart.Shell.Common;
 
namespace Devart.Shell.Studio.Internal
{
	internal class OutputPane : IDisposable
	{
		protected OutputService outputService;
		
		protected string name = String.Empty;
		protected string caption = String.Empty;
		protected int image = -1;
		protected int order = -1;
		protected bool showTime;
		/// <summary>
		/// Nesting depth of open groups. BeginGroup raises it and EndGroup lowers it, so InGroup is
		/// true from the first unmatched BeginGroup until its matching EndGroup.
		/// </summary>
		protected int groupLevel = 0;
		protected bool visible = true;
		protected Image icon;
		private bool canContainErrors;
		
		public OutputPane(OutputService outputService, string name, string caption, int image, int order, bool showTime, bool canContainErrors)
		{
			this.outputService = outputService;
			this.name = name;
			this.caption = caption;
			this.image = image;
			this.order = order;
			this.showTime = showTime;
			this.canContainErrors = canContainErrors;
		}
 
		public string Name
		{
			get
			{
				return name;
			}
		}

		public bool CanContainErrors
		{
			get
			{
				return canContainErrors;
			}
		}

		public virtual string Caption
		{
			get
			{
				return caption;
			}
		}

		public int ImageIndex
		{
			get
			{
				return image;
			}
		}

		public bool ShowTime
		{
			get
			{
				return showTime;
			}
		}

		public int Position
		{
			get
			{
				return order;
			}
		}

		public bool InGroup
		{
			get
			{
				return groupLevel > 0;
			}
		}

		public virtual bool Visible
		{
			get
			{
				return visible;
			}
			set
			{
				visible = value;
			}
		}
		
		public OutputService Output
		{
			get
			{
				return outputService;
			}
		}

		public void BeginGroup()
		{
			groupLevel++;
		}
		
		public void EndGroup()
		{
			// An unmatched EndGroup is only logged, which keeps the depth from going below zero.
			if (groupLevel == 0)
			{
				Tracer.WriteWarningLine("Output: Trying to end unstarted group");
				return;
			}
			groupLevel--;
		}

		public virtual void Dispose()
		{
			if (icon != null)
			{
				icon.Dispose();
				// Clearing the field makes a second Dispose call do nothing.
				icon = null;
			}
		}
	}
}
