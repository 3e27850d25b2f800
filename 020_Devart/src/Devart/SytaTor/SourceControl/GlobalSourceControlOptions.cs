/*
 * An option group that the shell persists, holding two folder roots and an include-dependencies
 * flag, with its editor behaviour supplied by GlobalSourceControlOptionsController through the
 * class attribute. SetDefaults places both folder roots under the shell's configuration folder.
 */
namespace Devart.SytaTor.SourceControl
{
    using Devart.Shell;
    using Devart.Shell.Common.OptionGroup;
    using System.ComponentModel;
    using System.IO;

    [CategoryInfo("General", typeof (SourceControlSR), "Option_CategoryGeneral", 20), OptionGroupController(typeof (GlobalSourceControlOptionsController))]
    public class GlobalSourceControlOptions : OptionGroup
    {
        private string sourceFolderRoot;
        private string linkFolderRoot;
        /// <summary>
        /// Only this flag has an initializer, which matches its DefaultValue(true); the two folder
        /// roots stay null until SetDefaults or a persisted value fills them.
        /// </summary>
        private bool includeDependencies = true;

        [Persistent, StringResource(typeof(SourceControlSR), "Option_SourceFolderRootCaption"), FullDescription(typeof(SourceControlSR), "Option_SourceFolderRootDescription"), Category("General")]
        public string SourceFolderRoot
        {
            get { return sourceFolderRoot; }
            set { sourceFolderRoot = value; }
        }

        [Category("General"), FullDescription(typeof (SourceControlSR), "Option_LinkFolderRootDescription"), StringResource(typeof (SourceControlSR), "Option_LinkFolderRootCaption"), Persistent]
        public string LinkFolderRoot
        {
            get { return linkFolderRoot; }
            set { linkFolderRoot = value; }
        }

        [StringResource(typeof (SourceControlSR), "Option_IncludeDependencies"), Category("General"), DefaultValue(true), FullDescription(typeof (SourceControlSR), "Option_IncludeDependenciesDescription"), Persistent]
        public bool IncludeDependencies
        {
            get { return includeDependencies; }
            set { includeDependencies = value; }
        }

        public override void SetDefaults()
        {
            // The base defaults run first and the two roots are assigned afterwards. For example,
            // a config folder C:\Cfg gives C:\Cfg\Repositories and C:\Cfg\SourceControl.
            // SetDefaults does not change IncludeDependencies.
            base.SetDefaults();
            this.SourceFolderRoot = Path.Combine(ServiceManager.Shell.ConfigFolder, "Repositories");
            this.LinkFolderRoot = Path.Combine(ServiceManager.Shell.ConfigFolder, "SourceControl");
        }
    }
}
