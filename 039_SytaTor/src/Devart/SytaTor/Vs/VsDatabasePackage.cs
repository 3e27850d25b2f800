/*
 * Hosts a database provider as a Visual Studio package: derived classes supply the provider names,
 * GUIDs, module and service type through the virtual properties, and this base runs the load
 * sequence, registers services and reports product details. Initialize runs InternalInitialize,
 * which loads a companion package, then registers services, the project factory and command
 * handlers, and attaches the provider module when it is not already loaded. Any failure is
 * recorded in loadError, pushed to the companion package and logged. From then on, QueryStatus and
 * Exec refuse commands while a load error is stored and show it with a short throttle.
 */
using System;
using System.ComponentModel.Design;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Devart.SytaTor.DbObjects.Interfaces;
using Devart.SytaTor.Forms;
using Devart.SytaTor.Interfaces;
using Devart.SytaTor.Provider;
using Devart.SytaTor.XpathBuilder;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Data;
using Devart.Shell.Utils;
using Devart.XData;
using Devart.XEditors;
using Devart.XEditors.Xml;
using Devart.XUtils;

using Devart.Shell.Vs;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

namespace Devart.SytaTor.Vs
{
    [InstalledProductRegistration(true,
        "#100",
        "#102",
        "1.0",
        IconResourceID = 400)]
    public class VsDatabasePackage : Package, IVsDatabasePackage, IVsInstalledProduct, IOleCommandTarget
    {
        /// <summary>
        /// Static and shared by every derived package; set from the concrete type's GUID in
        /// InternalInitialize, so GetPackageString resolves strings against the last package
        /// initialized and uses Guid.Empty before then.
        /// </summary>
        private static Guid packageGuid = Guid.Empty;
        /// <summary>
        /// Companion package loaded by ReferenceVsPackage; when it supports IVsUserData it receives
        /// the module, this package, the provider service or the load error, each keyed by
        /// ProviderId.
        /// </summary>
        private IVsPackage vsPackage;
        private Exception loadError;
        /// <summary>
        /// Raw QueryPerformanceCounter value from the last time ShowLoadError finished; zero means
        /// no error has been shown yet.
        /// </summary>
        private long lastErrorShownTime;
        /// <summary>
        /// True unless the stored error is an OperationAbortedException; fatal errors block every
        /// command, non-fatal ones let IsCommandAvailableWhenLoadFailed decide.
        /// </summary>
        private bool isFatalLoadError;

        /// <summary>
        /// Derived packages must override these members; the base getters throw, so any of them
        /// read during loading lands in HandleLoadError.
        /// </summary>
        protected virtual string ProviderName
        {
            get { throw new NotImplementedException(); }
        }

        protected virtual Guid ProviderId
        {
            get { throw new NotImplementedException(); }
        }

        protected virtual string SplashName
        {
            get { throw new NotImplementedException(); }
        }

        protected virtual string ProductName
        {
            get { throw new NotImplementedException(); }
        }

        protected virtual string ProductFullName
        {
            get { throw new NotImplementedException(); }
        }

        protected virtual string ProductHomePage
        {
            get { throw new NotImplementedException(); }
        }

        protected virtual string ProductSupport
        {
            get { throw new NotImplementedException(); }
        }

        protected virtual Guid ModuleId
        {
            get { throw new NotImplementedException(); }
        }

        protected virtual DatabaseProviderModule Module
        {
            get { throw new NotImplementedException(); }
        }

        protected virtual Type ProviderType
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Resolved on each access by asking the module for the service registered under
        /// ProviderId.
        /// </summary>
        protected IDatabaseProviderObjectFactory ProviderObjectFactory
        {
            get { return (IDatabaseProviderObjectFactory)Module.GetService(ProviderId); }
        }

        /// <summary>
        /// Initialization exceptions are caught here so the IDE keeps running; the error is kept
        /// and surfaced later through ShowLoadError and command handling.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            try
            {
                InternalInitialize();
            }
            catch (Exception ex)
            {
                HandleLoadError(ex);
            }
        }

        protected virtual void InternalInitialize()
        {
            // Set first so GetPackageString works even if a later step fails.
            packageGuid = GetType().GUID;

            ReferenceVsPackage();

            // In setup mode the IDE only needs registration data, so services, commands and the
            // module are skipped.
            if (IsSetup)
                return;

            WriteTraceLine("Initializing " + ProviderName + " package...");

            RegisterServices();
            RegisterProjectFactory();
            RegisterCommandHandlers();

            // A module loaded by another package is not attached again, which avoids a second
            // Attach and a second instance registration.
            if (!ServiceManager.Modules.IsModuleLoaded(ModuleId))
            {
                InitializeProvider();
                AttachModule();
                UpdateVsPackage();
            }
        }

        private bool IsSetup
        {
            get
            {
                // GetOption sets nResult to a nonzero value when the "setup" switch is on the
                // command line.
                int nResult = 0;
                string bstrOption = null;

                IVsAppCommandLine cmdLine = (IVsAppCommandLine) GetService(typeof(SVsAppCommandLine));
                cmdLine.GetOption("setup", out nResult, out bstrOption);

                return nResult != 0;
            }
        }

        private void ReferenceVsPackage()
        {
            if (vsPackage == null)
            {
                IVsShell shell = GetService(typeof(SVsShell)) as IVsShell;
                Guid providerPackageGuid = EditorGuids.ToolWindowGuid;
                // Loads the package whose GUID is EditorGuids.ToolWindowGuid; a null result is
                // turned into the exception below.
                shell.LoadPackage(ref providerPackageGuid, out vsPackage);
            }

            if (vsPackage == null)
            {
                throw new ApplicationException(string.Format(FusionCommonSR.CommonPackageLoadFailed,
                    ProductFullName));
            }
        }

        protected virtual void RegisterServices()
        {
            WriteTraceLine("Proffering and registering " + ProviderName + " package services...");
            RegisterService(ProviderType);
        }

        /// <summary>
        /// Registers a deferred creator with promotion set to true, so ServiceCreator runs only on
        /// the first request for the type.
        /// </summary>
        protected void RegisterService(Type serviceType)
        {
            ((IServiceContainer) this).AddService(serviceType, new ServiceCreatorCallback(ServiceCreator), true);
        }

        /// <summary>
        /// Only ProviderType is served; other types get null. On failure the error is recorded as a
        /// load error and still rethrown to the requester.
        /// </summary>
        protected virtual object ServiceCreator(IServiceContainer container, Type serviceType)
        {
            try
            {
                if (serviceType == ProviderType)
                {
                    object service = ProviderObjectFactory;
                    // Runs after the factory has been resolved, so the companion package receives
                    // the same service object.
                    UpdateVsPackageOnRegisterService();
                    return service;
                }
            }
            catch (Exception ex)
            {
                HandleLoadError(ex);
                throw;
            }

            return null;
        }

        /// <summary>
        /// Returning null means no project factory is registered.
        /// </summary>
        protected virtual IVsProjectFactory CreateProjectFactory()
        {
            return null;
        }

        private void RegisterProjectFactory()
        {
            WriteTraceLine("Registering '" + ProviderName + "ProjectFactory'...");

            IVsProjectFactory projectFactory = CreateProjectFactory();
            if (projectFactory != null)
            {
                RegisterProjectFactory(projectFactory);
            }
        }

        private void UnRegisterProjectFactory()
        {
        }

        protected virtual void RegisterCommandHandlers()
        {
        }

        private void InitializeProvider()
        {
            Module.Attach();
        }

        private void AttachModule()
        {
            // Registering the instance makes IsModuleLoaded return true for ModuleId, which stops
            // later packages from attaching it again.
            ServiceManager.Modules.SetModuleInstance(ModuleId, Module);

            IVsUserData userData = vsPackage as IVsUserData;
            if (userData != null)
            {
                Guid providerId = ProviderId;
                // The module and then this package are both handed over under the same ProviderId
                // key.
                userData.SetData(ref providerId, Module);
                userData.SetData(ref providerId, this);
            }
        }

        private void UpdateVsPackageOnRegisterService()
        {
            IVsUserData userData = vsPackage as IVsUserData;
            if (userData != null)
            {
                Guid providerId = ProviderId;
                userData.SetData(ref providerId, Module.GetService(ProviderId));
            }
        }

        private void UpdateVsPackage()
        {
            WriteTraceLine(ProviderName + " package loaded successfully.");
        }

        private void UpdateVsPackageOnHandleLoadError(Exception exc)
        {
            IVsUserData userData = vsPackage as IVsUserData;
            if (userData != null)
            {
                Guid providerId = ProviderId;
                userData.SetData(ref providerId, exc);
            }
        }

        /// <summary>
        /// Returns an empty string when the shell service cannot be obtained.
        /// </summary>
        internal static string GetPackageString(int id)
        {
            string resultValue = string.Empty;

            IVsShell shell = GetGlobalService(typeof(SVsShell)) as IVsShell;
            if (shell != null)
            {
                shell.LoadPackageString(ref packageGuid, (uint) id, out resultValue);
            }

            return resultValue;
        }

        /// <summary>
        /// Errors during teardown are logged, not rethrown, so base.Dispose always runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    UnRegisterProjectFactory();
                }
                catch (Exception ex)
                {
                    WriteErrorToLog(ex);
                }
            }

            base.Dispose(disposing);
        }

        private void HandleLoadError(Exception exception)
        {
            // Missing files and type load or type initialization failures are wrapped in an
            // ApplicationException with the out-of-date message, keeping the original as inner
            // exception; ShowLoadError then shows this wrapped message in its ApplicationException
            // branch.
            bool fileNotFound = exception is FileNotFoundException;
            if (fileNotFound || exception is TypeLoadException || exception is TypeInitializationException)
            {
                exception = new ApplicationException(string.Format(FusionCommonSR.OutOfDateMessage,
                    ProductName, ProductHomePage), exception);
            }

            loadError = exception;
            isFatalLoadError = !IsLaysenseException(exception);

            UpdateVsPackageOnHandleLoadError(exception);
            WriteErrorToLog(exception);

            // forceShow is false, so an OperationAbortedException shows nothing here; other errors
            // appear at once unless one was shown within the last 0.4 seconds.
            ShowLoadError(false);
        }

        #region ShowLoadError

        private double ErrorElapsedTime
        {
            get
            {
                // Returns a huge value so the first call never hits the 0.4-second throttle.
                if (lastErrorShownTime == 0)
                    return 1e13;

                long counter = 0, frequency = 0;
                QueryPerformanceCounter(ref counter);
                QueryPerformanceFrequency(ref frequency);
                // Converts ticks to seconds; for example a difference of 2,000,000 ticks at a
                // frequency of 10,000,000 gives 0.2, below 0.4, so the dialog is suppressed.
                return (double)(counter - lastErrorShownTime) / frequency;
            }
        }

        /// <summary>
        /// Returns false only when no load error is stored; a suppressed repeat still returns true
        /// so callers treat the error as handled.
        /// </summary>
        public bool ShowLoadError(bool forceShow)
        {
            if (loadError == null)
                return false;

            if (ErrorElapsedTime < 0.4) // 0.4 sec
                return true;

            if (IsLaysenseException(loadError))
            {
                if (forceShow)
                {
                    try
                    {
                        // For an OperationAbortedException no dialog is shown; only an explicit
                        // request, such as from Exec, calls ValidateLaysense on the module's
                        // product info.
                        ILaysenseInfo laysenseInfo = Module.ProductInfo as ILaysenseInfo;
                        if (laysenseInfo != null)
                            laysenseInfo.ValidateLaysense(0);
                    }
                    catch (Exception ex2)
                    {
                        WriteErrorToLog(ex2);
                    }
                }
            }
            else if (loadError is ApplicationException)
            {
                MessageBox.Show(loadError.Message, ProductFullName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            else if (!HandleException(loadError))
            {
                MessageBox.Show("A critical error occured:" + Environment.NewLine + loadError.Message,
                    ProductFullName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }

            // Recorded after any branch, including the silent non-forced OperationAbortedException
            // case, so that case also restarts the 0.4-second window.
            QueryPerformanceCounter(ref lastErrorShownTime);

            return true;
        }

        /// <summary>
        /// Logging failures are swallowed so reporting an error can never raise a second one during
        /// loading or teardown.
        /// </summary>
        protected void WriteErrorToLog(Exception ex)
        {
            try
            {
                Tracer.WriteException(ex);
            }
            catch
            {
            }
        }

        protected void WriteTraceLine(string text)
        {
            try
            {
                Tracer.WriteLine(text);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns true whenever ServiceManager.HandleException completes without throwing.
        /// </summary>
        private bool HandleException(Exception exception)
        {
            try
            {
                ServiceManager.HandleException(this, exception);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// An exception from the check counts as not matching, which makes the load error fatal.
        /// </summary>
        private bool IsLaysenseException(Exception exception)
        {
            try
            {
                return IsLaysenseExceptionCore(exception);
            }
            catch
            {
                return false;
            }
        }

        private bool IsLaysenseExceptionCore(Exception exception)
        {
            if (exception is OperationAbortedException)
                return true;

            return false;
        }

        /// <summary>
        /// Override to allow selected commands when the load error is not fatal; the base allows
        /// none.
        /// </summary>
        protected virtual bool IsCommandAvailableWhenLoadFailed(Guid guidCmdGroup, int cmdId)
        {
            return false;
        }

        #endregion

        #region IVsInstalledProduct

        public int IdBmpSplash(out uint pIdBmp)
        {
            return IdIcoLogoForAboutbox(out pIdBmp);
        }

        /// <summary>
        /// Returns the same resource ID as IconResourceID in the registration attribute;
        /// IdBmpSplash reuses it.
        /// </summary>
        public int IdIcoLogoForAboutbox(out uint pIdIco)
        {
            pIdIco = 400;
            return VSConstants.S_OK;
        }

        public int OfficialName(out string pbstrName)
        {
            // In setup mode the splash name is reported instead of the full product name.
            pbstrName = IsSetup ? SplashName : ProductFullName;
            return VSConstants.S_OK;
        }

        public int ProductDetails(out string pbstrProductDetails)
        {
            pbstrProductDetails = ProductFullName;
            pbstrProductDetails += Environment.NewLine + SR.Copyright;

            // Stays zero if the product info is missing, is not ILaysenseInfo or throws, which
            // drops both the status line and the order link.
            int laysenseStatus = 0;
            try
            {
                ILaysenseInfo productInfo = Module.ProductInfo as ILaysenseInfo;
                if (productInfo != null)
                {
                    laysenseStatus = productInfo.LaysenseStatus;
                }
            }
            catch (Exception ex)
            {
                WriteErrorToLog(ex);
            }

            if (laysenseStatus != 0)
            {
                // Low and high 16 bits become format arguments 0 and 1; for 0x0003000E these are
                // 14 and 3.
                pbstrProductDetails += Environment.NewLine +
                                       string.Format(ServiceManager.CultureInfo,
                                                     FusionCommonSR.TrialVersion + SR.TrialDaysLeft,
                                                     laysenseStatus & 0xFFFF, (laysenseStatus >> 16) & 0xFFFF);
            }

            pbstrProductDetails += Environment.NewLine + FusionCommonSR.WebLabel + ProductHomePage;
            pbstrProductDetails += Environment.NewLine + FusionCommonSR.SupportLabel + ProductSupport;
            // Module.ProductInfo is read again here outside the try block above, so an exception
            // from it escapes this method.
            if (laysenseStatus != 0)
                pbstrProductDetails += Environment.NewLine + FusionCommonSR.OrderLabel + Module.ProductInfo.GetString(ProductInfoString.OrderLink);

            return VSConstants.S_OK;
        }

        public int ProductID(out string pbstrPID)
        {
            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            pbstrPID = string.Format("{0}.{1}.{2}", version.Major, version.Minor, version.Build);

            return VSConstants.S_OK;
        }

        #endregion

        #region IOleCommandTarget
        /// <summary>
        /// While a load error is stored, only prgCmds[0] is checked against
        /// IsCommandAvailableWhenLoadFailed, and the unknown-group result makes the IDE try other
        /// handlers.
        /// </summary>
        public int QueryStatus(ref Guid guidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText)
        {
            if (loadError != null)
            {
                if (isFatalLoadError || !IsCommandAvailableWhenLoadFailed(guidCmdGroup, (int)prgCmds[0].cmdID))
                    return VSConstants.OLECMDERR_E_UNKNOWNGROUP;
            }

            // Commands are also refused until the command service exists.
            if (ServiceManager.Commands == null)
                return VSConstants.OLECMDERR_E_UNKNOWNGROUP;

            return ((IVsCommandService)ServiceManager.Commands).QueryStatus(ref guidCmdGroup, cCmds, prgCmds, pCmdText, null, null);
        }

        public int Exec(ref Guid guidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            if (loadError != null)
            {
                if (isFatalLoadError || !IsCommandAvailableWhenLoadFailed(guidCmdGroup, (int)nCmdID))
                {
                    // The error is shown only for a plain invocation with no input or output
                    // arguments; forceShow lets an OperationAbortedException reach
                    // ValidateLaysense.
                    if (pvaIn == IntPtr.Zero && pvaOut == IntPtr.Zero)
                    {
                        ShowLoadError(true);
                    }

                    return VSConstants.OLECMDERR_E_UNKNOWNGROUP;
                }
            }

            if (ServiceManager.Commands == null)
                return VSConstants.OLECMDERR_E_UNKNOWNGROUP;

            return ((IVsCommandService)ServiceManager.Commands).Exec(ref guidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut, null, null);
        }
        #endregion

        #region Dll Import
        /// <summary>
        /// Supplies the high-resolution tick counter and its frequency that ErrorElapsedTime and
        /// ShowLoadError use to throttle repeated error dialogs.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "QueryPerformanceCounter")]
        private static extern short QueryPerformanceCounter(ref long lpPerformanceCount);

        [DllImport("kernel32.dll", EntryPoint = "QueryPerformanceFrequency")]
        private static extern short QueryPerformanceFrequency(ref long lpFrequency);

        #endregion
    }
}
