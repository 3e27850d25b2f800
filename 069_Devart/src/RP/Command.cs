/*
 * Represents one shell command. It holds an identity (ID, name, group, category), behaviour flags
 * that set its starting state and decide which visuals may change, UI state (enabled, visible,
 * checked, latched, text, tooltip) and an image that is looked up only when first read. The
 * constructor derives visibility, enabled and checked state from the flags and keeps the starting
 * text and tooltip so ResetToDefaultState can restore them. Image and ImageIndex are fetched from
 * ServiceManager.Images on first read and cached until ImageId changes. Attached controls are kept
 * in a list so UpdateControls can ask each control's manager to refresh it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Devart.Shell;

namespace RP {
	internal class Command : ICommand, IIntegrationCommand, IDisposable {
		readonly Guid id;
		
		bool isChecked;
		bool isEnabled;
		bool isVisible;
		bool isLatched;
		string text;
		string toolTip;
		Image image;
		string defaultText;
		string defaultToolTip;
		string name;
		string category;
		string group;

		Devart.Shell.CommandBehaviour behaviour;
		/// <summary>
		/// A negative value means the command has no image, so Image returns null and ImageIndex
		/// returns -1.
		/// </summary>
		int imageId = -1;

		List<CommandControl> controls = new List<CommandControl>();
		/// <summary>
		/// Cached result of ServiceManager.Images.GetImageIndex; -1 means not resolved yet.
		/// </summary>
		int imageIndex = -1;

		public Command(Guid id, string name, string group, string category, string text, string toolTip, int imageIndex, Devart.Shell.CommandBehaviour behaviour) {
            this.id = id;
            Name = name;
            Group = group;
            Category = category;
            this.text = text;
            this.toolTip = toolTip;
            // The imageIndex argument is stored as ImageId; the imageIndex field stays -1 until
            // the ImageIndex getter resolves it.
            imageId = imageIndex;
            isVisible = (behaviour & Devart.Shell.CommandBehaviour.NotVisible) == 0;
            isEnabled = (behaviour & Devart.Shell.CommandBehaviour.Disabled) == 0;
            Behaviour = behaviour;
            // Kept so ResetToDefaultState can put back the constructor's text and tooltip after
            // runtime changes.
            DefaultText = text;
            DefaultToolTip = toolTip;
            // The flag is applied straight to the field, bypassing the Enabled rule, so
            // Disabled|Checked yields Enabled false with Checked true.
            Checked = (behaviour & Devart.Shell.CommandBehaviour.Checked) != 0;

        }

        public string DefaultText {
            get {
                return defaultText;
            }

            private set {
                defaultText = value;
            }
        }

        public string DefaultToolTip {
            get {
                return defaultToolTip;
            }

            private set {
                defaultToolTip = value;
            }
        }
        
        public void AddControl(CommandControl control) {
            controls.Add(control);
        }

        public void RemoveControl(CommandControl control) {
            controls.Remove(control);
        }

        /// <summary>
        /// Each control's own manager does the refresh, so state set on this command shows only
        /// after this call.
        /// </summary>
        public void UpdateControls() {
            foreach(CommandBarControl control in controls) {
                control.Manager.UpdateControl(control);
            }
        }
        
        public override string ToString() {
            return Category + "." + Name;
        }
        
        public Guid ID {
            get {
                return id;
            }
        }
        
        public string Name {
            get {
                return name;
            }
            
            private set {
                name = value;
            }
        }

        public string Text {
            get {
                return text;
            }

            set {
                // Either CanChangeText or CanChangeVisuals allows a new text; otherwise the
                // assignment is silently ignored.
                if((Behaviour & (CommandBehaviour.CanChangeText | CommandBehaviour.CanChangeVisuals)) != 0 && text != value) {
                    text = value;
                }
            }
        }
        
        public string ToolTip {
            get {
                // An empty tooltip falls back to the text with '&' mnemonic markers removed, e.g.
                // text "&Open" and tooltip "" give "Open"; a null tooltip is returned as null.
                if(toolTip != null && Equals(toolTip, string.Empty)) {
                    return text.Replace("&", "");
                }
                return toolTip;
            }

            set {
                // Unlike Text, only CanChangeVisuals permits a tooltip change.
                if((Behaviour & CommandBehaviour.CanChangeVisuals) != 0 && toolTip != value) {
                    toolTip = value;
                }
            }
        }
        
        public string Category {
            get {
                return category;
            }

            private set {
                category = value;
            }
        }
        
        public string Group {
            get {
                return group;
            }

            private set {
                group = value;
            }
        }
        
        public bool Enabled {
            get {
                return isEnabled;
            }

            set {
                if(isEnabled != value) {
                    isEnabled = value;
                    // Disabling also clears Checked; enabling again does not restore it.
                    if(!isEnabled) {
                        isChecked = false;
                    }
                }
            }
        }

        public bool Checked {
            get {
                return isChecked;
            }

            set {
                if(isChecked != value) {
                    isChecked = value;
                }
            }
        }
        
        public bool Latched {
            get {
                return isLatched;
            }

            set {
                if(isLatched != value) {
                    isLatched = value;
                }
            }
        }
        
        public bool Visible {
            get {
                return isVisible;
            }

            set {
                if(isVisible != value) {
                    isVisible = value;
                }
            }
        }
        
        public int ImageId {
            get {
                return imageId;
            }
            set {
                // Changes need CanChangeImage. A non-negative id drops both caches so the next
                // Image or ImageIndex read refetches. For example, setting 5 makes ImageIndex call
                // GetImageIndex(5). A negative id keeps the old caches.
                if((Behaviour & CommandBehaviour.CanChangeImage) != 0 && imageId != value) {
                    imageId = value;
                    if(imageId >= 0) {
                        image = null;
                        imageIndex = -1;
                    }
                }
            }
        }
        
        public System.Drawing.Image Image {
            get {
                // Fetched once and cached; later reads reuse the same Image until ImageId drops
                // the cache.
                if(image == null && imageId >= 0) {
                    image = ServiceManager.Images.GetImage(imageId);
                }

                return image;
            }
        }

        public int ImageIndex {
            get {
                if(imageIndex < 0 && imageId >= 0) {
                    imageIndex = ServiceManager.Images.GetImageIndex(imageId);
                }
                return imageIndex;
            }
        }

        public CommandBehaviour Behaviour {
            get {
                return behaviour;
            }

            private set {
                behaviour = value;
            }
        }

        public IList<CommandControl> Controls {
            get {
				return controls;
			}
        }
        
        public void Dispose() {
            // The cached image is disposed only while ImageId is negative; with a non-negative id
            // it is left undisposed.
            if(image != null && imageId < 0) {
                ((IDisposable)image).Dispose();
                image = null;
            }
        }

        internal virtual void ResetToDefaultState() {
            // Going through the setters means a Disabled flag also clears Checked. Text and
            // tooltip are restored only under CanChangeVisuals, since their setters would ignore
            // the values otherwise.
            Enabled = (Behaviour & CommandBehaviour.Disabled) == 0;
            Visible = (Behaviour & CommandBehaviour.NotVisible) == 0;
            if((Behaviour & CommandBehaviour.CanChangeVisuals) != 0) {
                Text = DefaultText;
                ToolTip = DefaultToolTip;
            }
        }
    }
}
