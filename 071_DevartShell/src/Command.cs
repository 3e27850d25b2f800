/*
 * Models one shell command: its name, group and category, its display text and tooltip, its
 * enabled, checked and visible state, an image loaded lazily from ServiceManager.Images, and the
 * command-bar controls that show it. The CommandBehaviour flags given to the constructor set the
 * starting state and decide whether text, tooltip and image id may be changed later. Setters
 * silently ignore changes that the flags do not allow. Controls register through AddControl and
 * RemoveControl, and OnRemove detaches each of them from its parent bar.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Collections;

namespace Devart.Shell
{
	#region Command
	internal class Command : ICommandEx, IDisposable
	{
		private bool isChecked, enabled, visible;
		private string name, text, toolTip, group, category;
		private CommandBehaviour flags;
		/// <summary>
		/// Copies of the text and tooltip taken at construction, which stay the same after the
		/// setters change the live values.
		/// </summary>
		private string defaultText, defaultToolTip;

		private int imageId = -1;
		private List<ICommandBarControl> controls = new List<ICommandBarControl>();
		private Image image;
		/// <summary>
		/// -1 means no cached index yet; ImageIndex fills it on first read when imageId is
		/// non-negative.
		/// </summary>
		private int imageIndex = -1;

		#region Constructor

		public Command(string name, string group, string category, string text,
			string toolTip, int imageIndex, CommandBehaviour flags)
		{
			this.name = name;
			this.group = group;
			this.category = category;

			this.text = text;
			this.toolTip = toolTip;
			this.imageId = imageIndex;
			this.visible = ((flags & CommandBehaviour.Hide) == 0);
			this.enabled = ((flags & CommandBehaviour.Disable) == 0);
			this.flags = flags;
			this.defaultText = this.text;
			this.defaultToolTip = this.toolTip;
			// AutoCheck makes the command start checked, just as Hide and Disable make it start
			// hidden or disabled.
			this.Checked = ((flags & CommandBehaviour.AutoCheck) != 0);
		}
		#endregion

		#region Properties

		public string DefaultText
		{
			get { return this.defaultText; }
		}

		public string DefaultToolTip
		{
			get { return this.defaultToolTip; }
		}

		#endregion

		#region Methods

		public void AddControl(ICommandBarControl control)
		{
			this.controls.Add(control);
		}

		public void RemoveControl(ICommandBarControl control)
		{
			this.controls.Remove(control);
		}

		public void OnRemove()
		{
			// Loops over a snapshot array so the loop is not broken if the list changes while
			// controls are being removed.
			foreach (ICommandBarControl control in this.controls.ToArray())
			{
				control.ParentBar.RemoveControl(control);
			}
		}

		public override string ToString()
		{
			return this.Category + "." + this.Name;
		}
		#endregion

		#region ICommand Members

		public string Name
		{
			get
			{
				return this.name;
			}
		}

		public string Text
		{
			get
			{
				return this.text;
			}
			set
			{
				// The change is ignored unless the TextCanBeChanged flag was given.
				if (((this.flags & CommandBehaviour.TextCanBeChanged) != 0) && this.text != value)
				{
					this.text = value;
				}
			}
		}
		public string ToolTip
		{
			get
			{
				// An empty tooltip falls back to the text with ampersands removed, so "&Open"
				// gives "Open"; a null tooltip is returned as null.
				if (this.toolTip != null && this.toolTip.Equals(string.Empty))
				{
					return this.text.Replace("&", "");
				}
				return this.toolTip;
			}
			set
			{
				if (((this.flags & CommandBehaviour.ToolTipCanBeChanged) != 0) && this.toolTip != value)
				{
					this.toolTip = value;
				}
			}
		}

		public string Category
		{
			get
			{
				return this.category;
			}
		}

		public string Group
		{
			get
			{
				return this.group;
			}
		}

		public bool Enabled
		{
			get
			{
				return this.enabled;
			}
			set
			{
				if (this.enabled != value)
				{
					this.enabled = value;
					// Disabling also clears the checked state, and enabling again does not restore
					// it.
					if (!enabled)
					{
						isChecked = false;
					}
				}
			}
		}

		public bool Checked
		{
			get
			{
				return this.isChecked;
			}
			set
			{
				if (this.isChecked != value)
				{
					this.isChecked = value;
				}
			}
		}

		public bool Visible
		{
			get
			{
				return this.visible;
			}
			set
			{
				if (this.visible != value)
				{
					this.visible = value;
				}
			}
		}

		public int ImageId
		{
			get { return this.imageId; }
			set
			{
				if ((this.flags & CommandBehaviour.ImageCanBeChanged) != 0 && this.imageId != value)
				{
					this.imageId = value;
					this.imageIndex = -1;
					// A new non-negative id drops the cached image so the next Image read loads
					// the new one; the cached ImageIndex is reset on any change.
					if (this.imageId >= 0)
					{
						this.image = null;
					}
				}
			}
		}

		public Image Image
		{
			get
			{
				if (this.image == null && this.imageId >= 0)
				{
					this.image = ServiceManager.Images.GetImage(this.imageId);
				}
				return this.image;
			}
		}

		public int ImageIndex
		{
			get
			{
				if (this.imageIndex < 0 && this.imageId >= 0)
				{
					// A negative result from the image service is not cached, so it is asked for
					// again on the next read.
					this.imageIndex = ServiceManager.Images.GetImageIndex(this.imageId);
				}
				return this.imageIndex;
			}
		}

		public CommandBehaviour Behaviour
		{
			get
			{
				return this.flags;
			}
		}

		public IList<ICommandBarControl> Controls
		{
			get
			{
				return this.controls;
			}
		}

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			// Only an image held while imageId is negative is disposed; an image kept for a
			// non-negative id is left alone.
			if (this.image != null && this.imageId < 0)
			{
				this.image.Dispose();
				this.image = null;
			}
		}

		#endregion
	}
	#endregion
}
