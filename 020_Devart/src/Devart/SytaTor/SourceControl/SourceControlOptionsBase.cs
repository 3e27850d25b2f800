namespace Devart.SytaTor.SourceControl
{
	using System;
	using System.ComponentModel;
	using System.Collections.Generic;
	using System.Diagnostics;

	using Devart.Shell;
	using Devart.Shell.Common.OptionGroup;
	using Devart.Shell.Controls;
	
	using Devart.SytaTor;
	
	using DevExpress.XtraEditors;
	using DevExpress.XtraEditors.Controls;
	using DevExpress.XtraEditors.Repository;

	/// <summary>
	/// Provides the source control options.
	/// </summary>
	[OptionGroupController(typeof(SourceControlOptionsController))]
	[CategoryInfo("General", typeof(SourceControlSR), "Option_CategoryGeneral", 20)]
	public abstract class SourceControlOptionsBase : Devart.Shell.Common.OptionGroup.OptionGroup, ISourceControlOptions
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SourceControlOptionsBase"/> class.
		/// </summary>
		protected SourceControlOptionsBase()
		{
			// This matches DefaultValue(true) on the property; without it, a new instance would
			// start at false.
			this.IncludeDependencies = true;
		}

		/// <summary>
		/// Gets or sets path to the source folder.
		/// </summary>
		/// <value>A string containing the path to the source folder.</value>
		[Category("General")]
		[StringResource(typeof(SourceControlSR), "Option_SourceFolderPathCaption")]
		[DefaultValue("")]
		[FullDescription(typeof(SourceControlSR), "Option_SourceFolderPathDescription")]
		[Persistent]
		public string SourceFolderPath { get; set; }

		/// <summary>
		/// Gets or sets the path to the database folder.
		/// </summary>
		/// <value>A <see cref="string"/> value containing the path to the database folder.</value>
		[Persistent]
		[DefaultValue("")]
		[Category("General")]
		public string DatabaseFolderPath { get; set; }

		/// <summary>
		/// Gets or sets path to the link folder.
		/// </summary>
		/// <value>A string containing the path to the link folder.</value>
		[Category("General")]
		[StringResource(typeof(SourceControlSR), "Option_LinkFolderPathCaption")]
		[DefaultValue("")]
		[FullDescription(typeof(SourceControlSR), "Option_LinkFolderPathDescription")]
		[Persistent]
		public string LinkFolderPath { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether dependencies are included.
		/// </summary>
		[DefaultValue(true)]
		[Category("General")]
		[Persistent]
		[StringResource(typeof(SourceControlSR), "Option_IncludeDependencies")]
		[FullDescription(typeof(SourceControlSR), "Option_IncludeDependenciesDescription")]
		public bool IncludeDependencies { get; set; }

        /// <summary>
        /// Gets options that define which database objects are compared.
        /// </summary>
        /// <value>An <see cref="ISchemaComparisonOptions"/> that represents options.</value>
        public ISchemaComparisonOptions SchemaComparisonOptions { get; protected set; }

        /// <summary>Whether the link's folders are temporary ones (a DevOps workflow's link).</summary>
        public bool IsTempFolderUsed { get; set; }

		/// <summary>
		/// This flag is not persistent and has no attribute, so only code in this assembly decides
		/// whether the link folder row is shown.
		/// </summary>
		private bool showLinkFolder;

		internal bool GetShowLinkFolder()
		{
			return this.showLinkFolder;
		}

		internal void SetShowLinkFolder(bool value)
		{
			this.showLinkFolder = value;
		}
	}
	
	/// <summary>
	/// Provides the controller for the source control options.
	/// </summary>
	public class SourceControlOptionsController : IOptionGroupController, IOptionGroupEditorController
	{
		private RepositoryItemComboBox folderPathEditor;
	
		/// <summary>
		/// Intializes a new instance of the <see cref="SourceControlOptionsController"/> class.
		/// </summary>
		public SourceControlOptionsController()
		{
			this.folderPathEditor = new RepositoryItemComboBox();
			// The default drop-down button is removed so that the Close button is the only one.
			this.folderPathEditor.Buttons.Clear();
			this.folderPathEditor.Buttons.Add(new EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Close));
            this.folderPathEditor.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.Standard;
			// Any button on the editor, the single Close button included, opens the text as a path
			// or command through the shell. A failure is rethrown as a MessageException with the
			// original kept as the inner exception.
			this.folderPathEditor.ButtonClick += delegate(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e) {
				ComboBoxEdit edit = (ComboBoxEdit)sender;
				try {
					Process.Start(edit.Text);
				}
				catch (Exception ex) {
					throw new MessageException(ex.Message, ex);
				}
			};
			// The drop-down is always cancelled, so the combo box behaves as a text field with one
			// button.
			this.folderPathEditor.QueryPopUp += delegate(object sender, System.ComponentModel.CancelEventArgs e) {
				e.Cancel = true;
			};
		}
		
		/// <summary>
		/// Gets name by which the option group item can be identified.
		/// </summary>
		/// <param name="context">The controller context.</param>
		/// <param name="group">The option group containing the item.</param>
		/// <param name="name">The name of the item.</param>
		/// <returns>The name by which the option group item can be identified.</returns>
		public string GetName(object context, IOptionGroup group, string name)
		{
			return null;
		}
		
		/// <summary>
		/// Gets the display name of the option group item.
		/// </summary>
		/// <param name="context">The controller context.</param>
		/// <param name="group">The option group containing the item.</param>
		/// <param name="name">The name of the item.</param>
		/// <returns>The display name of the option group item.</returns>
		public virtual string GetDisplayText(object context, IOptionGroup group, string name)
		{
			switch (name)
			{
                // Only the two path rows get captions here. null for the others defers to the
                // attribute resources, which IncludeDependencies carries.
                case "LinkFolderPath": return SourceControlSR.Option_LinkFolderPathCaption;
                case "SourceFolderPath": return SourceControlSR.Option_SourceFolderPathCaption;
			}
			return null;
		}
		
		/// <summary>
		/// Gets the description of the option group item.
		/// </summary>
		/// <param name="context">The controller context.</param>
		/// <param name="group">The option group containing the item.</param>
		/// <param name="name">The name of the item.</param>
		/// <returns>The description of the option group item.</returns>
		public virtual string GetDescription(object context, IOptionGroup group, string name)
		{
			return null;
		}
		
		/// <summary>
		/// Returns a value indicating whether the specified option is enabled.
		/// </summary>
		/// <param name="context">The controller context.</param>
		/// <param name="group">The option group containing the item.</param>
		/// <param name="name">The name of the item.</param>
		/// <returns>true if the specified item is enabled; otherwise, false.</returns>
		public virtual bool IsEnabled(object context, IOptionGroup group, string name)
		{
            // Both path rows are shown read-only. Every other name, including names this group
            // does not know, is enabled.
            return name != "LinkFolderPath" && name != "SourceFolderPath";
		}
		
		/// <summary>
		/// Returns a value indicating whether the specified option is visible.
		/// </summary>
		/// <param name="context">The controller context.</param>
		/// <param name="group">The option group containing the item.</param>
		/// <param name="name">The name of the item.</param>
		/// <returns>true if the specified item is visible; otherwise, false.</returns>
		public virtual bool IsVisible(object context, IOptionGroup group, string name)
		{
			// The cast assumes the group is a SourceControlOptionsBase; any other group type
			// throws InvalidCastException for this name.
			if (name == "LinkFolderPath")
			{
				return ((SourceControlOptionsBase)group).GetShowLinkFolder();
			}

			// DatabaseFolderPath is always hidden, yet it is still persistent.
			return name != "DatabaseFolderPath";
		}
		
		/// <summary>
		/// Determines if the option has a custom editor.
		/// </summary>
		/// <param name="context">The controller context.</param>
		/// <param name="group">The option group containing the item.</param>
		/// <param name="name">The name of the item.</param>
		/// <returns>true if the specified item has a custom editor; otherwise, false.</returns>
		public bool HasSpecialEditor(object context, IOptionGroup group, string name)
		{
			return false;
		}
		
		/// <summary>
		/// Gets the default value of the item.
		/// </summary>
		/// <param name="context">The controller context.</param>
		/// <param name="group">The option group containing the item.</param>
		/// <param name="name">The name of the item.</param>
		/// <returns>The default value of the item.</returns>
		public object GetDefaultValue(object context, IOptionGroup group, string name)
		{
			return group.GetDefaultValue(name);
		}
		
		/// <summary>
		/// Gets the value of the item.
		/// </summary>
		/// <param name="context">The controller context.</param>
		/// <param name="group">The option group containing the item.</param>
		/// <param name="name">The name of the item.</param>
		/// <returns>The value of the item.</returns>
		public object GetValue(object context, IOptionGroup group, string name)
		{
			return group.GetValue(name);
		}
		
		/// <summary>
		/// Sets the value of the specified setting.
		/// </summary>
		/// <param name="context">The controller context.</param>
		/// <param name="group">The option group containing the item.</param>
		/// <param name="name">The name of the item.</param>
		/// <param name="value">The new value of the item.</param>
		/// <param name="optionsToRefresh">The list of item names which need to be refreshed.</param>
		/// <returns>true if the operation succeeds; otherwise, false.</returns>
		public bool SetValue(object context, IOptionGroup group, string name, object value, IList<string> optionsToRefresh)
		{
			// Every value is accepted, and no other rows are added to optionsToRefresh.
			group.SetValue(name, value);
			return true;
		}
		
		/// <summary>
		/// Performs editing of the item.
		/// </summary>
		/// <param name="context">The controller context.</param>
		/// <param name="group">The option group containing the item.</param>
		/// <param name="name">The name of the item.</param>
		/// <param name="optionsToRefresh">The list of item names which need to be refreshed.</param>
		/// <returns>True if the operation succeeds; otherwise, false.</returns>
		public bool Edit(object context, IOptionGroup group, string name, IList<string> optionsToRefresh)
		{
			return true;
		}
		
		/// <summary>
		/// Called before the value of the item changes.
		/// </summary>
		/// <param name="context">The controller context.</param>
		/// <param name="group">The option group containing the item.</param>
		/// <param name="name">The name of the item.</param>
		/// <param name="newValue">The new value of the item.</param>
		/// <param name="optionsToRefresh">The list of item names which need to be refreshed.</param>
		/// <returns>true if the value may be changed; otherwise, false.</returns>
		public bool OnValueChanging(object context, IOptionGroup group, string name, object newValue, IList<string> optionsToRefresh)
		{
			return true;
		}
		
		/// <summary>
		/// Gets special repository item used for editing the item.
		/// </summary>
		/// <param name="context">The controller context.</param>
		/// <param name="group">The option group containing the item.</param>
		/// <param name="name">The name of the item.</param>
		/// <returns>The repository item used for editing the item.</returns>
		public RepositoryItem GetEditor(object context, IOptionGroup group, string name)
		{
			// Both path rows share one editor instance, so its handlers act on whichever
			// ComboBoxEdit raised the event.
			if (name == "LinkFolderPath" || name == "SourceFolderPath")
			{
				return this.folderPathEditor;
			}
			return null;
		}
	}
}
