/*
 * Builds controls and resources for the version-control UI: a read-only text comparer, a data
 * comparison results control, and an image list of system icons. It also checks a repository
 * connection for wizards. Services come from ServiceManager, or from a passed IoC container for
 * data comparison.
 */
using Devart.ComponentModel;
using Devart.SytaTor.Compare;
using Devart.SytaTor.Comparison.Data;
using Devart.Shell;
using System;
using System.Windows.Forms;

namespace Devart.SytaTor.VersionControl
{
    public class UIUtils
    {
        public static ITextCompareControl CreateTextComparerControl()
        {
            // Passing null makes the overload below fall back to the registered language service.
            return CreateTextComparerControl(null);
        }

        /// <summary>
        /// The same on the database's language where its service is a language service (else on the registered one).
        /// </summary>
        public static ITextCompareControl CreateTextComparerControl(IDbLanguageService language)
        {
            var service = ServiceManager.GetService<ITextCompareService>();
            Argument.VerifyNotNull(service, "service");
            // A language that is null or not an ILanguageService falls back to the registered
            // service; if none is registered, Guid.Empty is passed to CreateControl.
            var sqlLanguageService = language as Devart.Shell.LanguageService.ILanguageService ?? ServiceManager.GetService<Devart.Shell.LanguageService.ILanguageService>();
            var control = service.CreateControl(null, sqlLanguageService == null ? Guid.Empty : sqlLanguageService.Id);
            Argument.VerifyNotNull(control, "ComparerControl");
            // The cast throws InvalidCastException if the service returns an implementation that
            // is not a Control; it is needed to dock and name the control.
            var controlImpl = (Control)control;
            controlImpl.Dock = DockStyle.Fill;
            controlImpl.Name = "ComparerControl";
            control.ReadOnly = true;
            return control;
        }

        public static IDataComparisonResultsControl CreateDataCompareControl(IIocContainer container)
        {
            var dataCompareControl = container.Resolve<IDataComparisonResultsControl>();
            dataCompareControl.SelfUpdatable = true;
            dataCompareControl.AllowSearch = false;
            // The control is initialized with the comparison service's own container, not the
            // container passed in.
            dataCompareControl.Initialize(container.Resolve<IComparisonService>().Container);
            dataCompareControl.GridsHaveCheckColumn = false;
            // As in CreateTextComparerControl, the result must be a Control for docking and
            // naming.
            var controlImpl = (Control) dataCompareControl;
            controlImpl.Dock = DockStyle.Fill;
            controlImpl.Name = "dataCompareControl";
            return dataCompareControl;
        }

        /// <summary>
        /// An image list of the version control systems' icons, each under its type's name.
        /// </summary>
        public static ImageList GetVersionControlImageList()
        {
            // A 32-bit color depth keeps the icons' alpha channel.
            var list = new ImageList { ColorDepth = ColorDepth.Depth32Bit };
            foreach (VersionControlType type in Enum.GetValues(typeof(VersionControlType)))
            {
                // An enum value the switch in GetImageForVcType does not handle throws
                // ArgumentException, and so does a failed add. Either way the type is skipped, so
                // the list holds keys only for types that have a usable image.
                try { list.Images.Add(type.ToString(), ServiceManager.Images.Images.Images[GetImageForVcType(type)]); }
                catch (ArgumentException) { }
            }
            return list;
        }

        /// <summary>
        /// Checks that the repository answers (a client of its system connects to it). When it does
        /// not, the error is shown over the owner and OperationCanceledException keeps the wizard
        /// on its page.
        /// </summary>
        public static void ValidateRepositoryInfo(IRepositoryInfo repositoryInfo, IWin32Window owner)
        {
            try
            {
                // Only VersionControlException is turned into a message and a cancellation; any
                // other exception propagates without a message.
                VersionControlUtils.TestConnection(repositoryInfo, System.Threading.CancellationToken.None);
            }
            catch (VersionControlException e)
            {
                ServiceManager.Messages.ShowError(owner, e);
                // The original exception is kept as the inner exception.
                throw new OperationCanceledException(e.Message, e);
            }
        }

        public static int GetImageForVcType(VersionControlType vcType)
        {
            // Every handled type is tinted with DarkRedText. The default branch throws
            // ArgumentException, and GetVersionControlImageList relies on that to skip types
            // without an icon.
            switch (vcType)
            {
                case VersionControlType.WorkingFolder:
                    return ServiceManager.Images.GetImageIndex(Resources.Folder, SkinColors.DarkRedText);
                case VersionControlType.Vault:
                    return ServiceManager.Images.GetImageIndex(Resources.Vault, SkinColors.DarkRedText);
                case VersionControlType.GIT:
                    return ServiceManager.Images.GetImageIndex(Resources.GIT, SkinColors.DarkRedText);
                case VersionControlType.Mercurial:
                    return ServiceManager.Images.GetImageIndex(Resources.Mercurial, SkinColors.DarkRedText);
                case VersionControlType.Perforce:
                    return ServiceManager.Images.GetImageIndex(Resources.Perforce, SkinColors.DarkRedText);
                case VersionControlType.Subversion:
                    return ServiceManager.Images.GetImageIndex(Resources.SVN, SkinColors.DarkRedText);
                case VersionControlType.TFS:
                    return ServiceManager.Images.GetImageIndex(Resources.TFS, SkinColors.DarkRedText);
                case VersionControlType.CommandLine:
                    return ServiceManager.Images.GetImageIndex(Resources.CommandLine, SkinColors.DarkRedText);
                default:
                    throw new ArgumentException(vcType.ToString());
            }
        }
    }
}
