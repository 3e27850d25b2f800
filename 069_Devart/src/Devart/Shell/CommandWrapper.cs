/*
 * Holds the state of one shell command: its text, tooltip, image, and its enabled, visible,
 * checked and latched flags. A CommandBehaviour bit set decides which flags start at non-default
 * values and which values may be changed later. The constructor and ResetToDefaultState derive the
 * enabled and visible flags from the same behaviour bits, so a reset returns them to their
 * constructed values. Images are looked up lazily by id through ServiceManager.Images and cached
 * until the id changes. UI elements register as IWrapperKeeper objects, and Refresh pushes the
 * current state to each of them through the keeper's own wrapper.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Devart.Shell.Common.Utils;

namespace Devart.Shell
{

	internal class CommandWrapper : ICommand, IIntegrationCommand, IDisposable
	{
		#region Fields

		private bool @checked = false;
		private bool enabled = true;
		private bool visible = true;
		private bool latched = false;
		private string text;
		private string tooltip;
		private Image image;
		private string defText;
		private string defToolTip;
		private string name;
		private string category;
		private string group;
		private int imageId = -1;
		/// <summary>
		/// In both image fields -1 means no id; imageIndex also uses -1 to mean the index has not
		/// been fetched yet.
		/// </summary>
		private int imageIndex = -1;
		private CommandBehaviour behaviour;
		/// <summary>
		/// Filled by AddWrapperKeeper and returned as the same live list by Controls.
		/// </summary>
		private List<IWrapperKeeper> keepers = new List<IWrapperKeeper>();

		#endregion

		#region .ctors

		public CommandWrapper(string cmdName, string cmdGroup, string cmdCategory, string text, string toolTip,
							  int imageId, CommandBehaviour behaviour)
		{
			this.Name = cmdName;
			this.Group = cmdGroup;
			this.Category = cmdCategory;
			this.text = text;
			this.tooltip = toolTip;
			this.imageId = imageId;
			// The Actual* bits invert the default. With ActualVisible or ActualEnable set, the
			// command starts hidden or disabled, and with ActualChecked set, it starts checked.
			// Text and tooltip are assigned to the fields directly, so the behaviour checks in
			// their setters do not apply here.
			this.visible = (behaviour & CommandBehaviour.ActualVisible) == 0;
			this.enabled = (behaviour & CommandBehaviour.ActualEnable) == 0;
			this.behaviour = behaviour;
			this.DefaultText = text;
			this.DefaultToolTip = toolTip;
			this.Checked = (behaviour & CommandBehaviour.ActualChecked) != 0;
		}

		#endregion

		#region Methods

		public string DefaultText
		{
			get { return this.defText; }
			private set { this.defText = value; }
		}

		public string DefaultToolTip
		{
			get { return this.defToolTip; }
			private set { this.defToolTip = value; }
		}

		public void AddWrapperKeeper(IWrapperKeeper keeper)
		{
			this.keepers.Add(keeper);
		}

		public void RemoveWrapperKeeper(IWrapperKeeper keeper)
		{
			this.keepers.Remove(keeper);
		}

		public void Refresh()
		{
			// Each keeper is handed back to its own wrapper, which updates that control from this
			// command. Adding or removing keepers from inside that call would change the list
			// while it is being enumerated.
			foreach(IWrapperKeeper keeper in this.keepers)
			{
				keeper.Wrapper.Refresh(keeper);
			}
		}

		public override string ToString()
		{
			// For example, category Edit and name Copy give Edit.Copy.
			return this.Category + "." + this.Name;
		}

		#endregion

		#region ICommand Members

		public string Name
		{
			get { return this.name; }
			private set { this.name = value; }
		}

		public string Text
		{
			get { return this.text; }
			set
			{
				// New text is accepted when either ActualChangeText or ActualChangeToolTip is set;
				// otherwise the assignment is silently ignored.
				if((this.behaviour & (CommandBehaviour.ActualChangeText | CommandBehaviour.ActualChangeToolTip)) != 0)
				{
					if(this.text != value)
					{
						this.text = value;
					}
				}
			}
		}

		public string ToolTip
		{
			get
			{
				// An empty tooltip falls back to the text with ampersands removed, so Sa&ve shows
				// as Save; a null tooltip is returned as null.
				if(this.tooltip != null && this.tooltip.Equals(string.Empty))
				{
					return this.text.Replace("&", "");
				}
				return this.tooltip;
			}
			set
			{
				if((this.behaviour & CommandBehaviour.ActualChangeToolTip) != 0)
				{
					if(this.tooltip != value)
					{
						this.tooltip = value;
					}
				}
			}
		}

		public string Category
		{
			get { return this.category; }
			private set { this.category = value; }
		}

		public string Group
		{
			get { return this.group; }
			private set { this.group = value; }
		}

		public bool Enabled
		{
			get { return this.enabled; }
			set
			{
				if(this.enabled != value)
				{
					this.enabled = value;
					// Disabling also unchecks the command, and re-enabling leaves it unchecked.
					if(!this.enabled)
					{
						this.@checked = false;
					}
				}
			}
		}

		public bool Checked
		{
			get { return this.@checked; }
			set
			{
				if(this.@checked != value)
				{
					this.@checked = value;
				}
			}
		}

		public bool Visible
		{
			get { return this.visible; }
			set
			{
				if(this.visible != value)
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
				if((this.behaviour & CommandBehaviour.ActualChangeImage) != 0)
				{
					if(this.imageId != value)
					{
						this.imageId = value;
						// A new id drops the cached image and index so they are fetched again
						// on next access.
						this.image = null;
						this.imageIndex = -1;
					}
				}
			}
		}

		public System.Drawing.Image Image
		{
			get
			{
				if((this.image == null) && (imageId >= 0))
				{
					this.image = ServiceManager.Images.GetImage(imageId);
				}
				return this.image;
			}
		}

		public int ImageIndex
		{
			get
			{
				// The index is fetched once and cached. A negative result from the image service
				// is not kept, so it is requested again on the next read.
				if((imageIndex < 0) && imageId >= 0)
				{
					imageIndex = ServiceManager.Images.GetImageIndex(imageId);
				}
				return imageIndex;
			}
		}

		public CommandBehaviour Behaviour
		{
			get { return this.behaviour; }
			private set { this.behaviour = value; }
		}

		public bool Latched
		{
			get { return latched; }
			set
			{
				if(latched != value)
				{
					latched = value;
				}
			}
		}

		public IList<IWrapperKeeper> Controls
		{
			get { return this.keepers; }
		}

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			// Only an image held while the id is negative is disposed here; images fetched by id
			// are left alone.
			if((image != null) && (imageId < 0))
			{
				image.Dispose();
				image = null;
			}
		}

		#endregion

		#region Internal methods

		internal virtual void ResetToDefaultState()
		{
			// Going through the Enabled setter means that a reset which disables the command also
			// clears Checked.
			Enabled = (behaviour & CommandBehaviour.ActualEnable) == 0;
			Visible = (behaviour & CommandBehaviour.ActualVisible) == 0;
			// Text and tooltip are restored only when the text or tooltip may change, because
			// otherwise the setters would reject the assignment.
			if((behaviour & (CommandBehaviour.ActualChangeText | CommandBehaviour.ActualChangeToolTip)) != 0)
			{
				Text = DefaultText;
				ToolTip = DefaultToolTip;
			}
		}

		#endregion
	}
}
