/*
 * Manages the product's license state for the shell. On the first validation it builds the
 * activation adapter, the license file service and ShellCommon. Each validation then checks the
 * license file, publishes license details to the events service and may show the evaluation form.
 * Most read-only properties pass straight through to LicenseManager. The static constructor
 * subscribes to activate and deactivate events, which open the matching dialog on the UI
 * dispatcher. Handlers on the license file service toggle IsRestarting, record the edition and
 * republish license info, so later publications and dialogs reflect the latest activation outcome.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using Devart.Shell;

namespace Devart.SytaTor.Trial
{
	public static class ProductLicense
	{
		/// <summary>
		/// Set the first time ValidateLicenseCore attempts silent activation, so ActivateIfExist
		/// runs at most once per process however many times validation repeats.
		/// </summary>
		private static bool _activatedSilently;
		/// <summary>
		/// Reentrancy guard: a ValidateLicense call made while another is running is ignored, not
		/// queued.
		/// </summary>
		private static bool _inProgress;
		/// <summary>
		/// Makes Initialize one-shot; later calls ignore their product argument, so the first
		/// product registered stays in use.
		/// </summary>
		private static bool _initialized;
		private static LicenseImages _licenseImages;
		private static string _evaluationText;
		/// <summary>
		/// Non-null only while the evaluation dialog opened by the deactivate handler is showing,
		/// so LicenseActivatedAndVerified can close it.
		/// </summary>
		private static EvaluationViewModel _evaluationModel;
		private static string _edition;
		private static bool _terminateProcess;
		private static bool _publishAvatarInLicenseInfoEvent;
		private static ShowEvaluationFormMode _showEvaluationFormMode;
		private static bool _expressAllowed;

		/// <summary>
		/// Runs before first use of the class; the subscribed handlers rely on LicenseFileService,
		/// which stays null until Initialize has run.
		/// </summary>
		static ProductLicense()
		{
			_evaluationText = string.Empty;
			TerminateProcess = true;
			PublishAvatarInLicenseInfoEvent = true;
			ShowEvaluationFormMode = ShowEvaluationFormMode.EveryStart;
			LicensedFiles = new LicensedFiles();
			_licenseImages = new LicenseImages();
			EventAggregators.GetCurrent().GetEvent<ActivateProductEvent>().Subscribe(new Action<ActivateProductEventArgs>(eventAggregator_ActivateProduct));
			EventAggregators.GetCurrent().GetEvent<DeactivateProductEvent>().Subscribe(new Action<IProductInfo>(eventAggregator_DeactivateProduct));
		}
		public static string Edition
		{
			get
			{
				return _edition;
			}
			private set
			{
				_edition = value;
			}
		}
		public static bool CanActivate
		{
			get
			{
				return LicenseManager.GetOwner() == null;
			}
		}
		public static bool CanDeactivate
		{
			get
			{
				return LicenseManager.GetOwner() != null;
			}
		}
		public static int EvaluationCurrent
		{
			get
			{
				return LicenseManager.GetEvaluationCurrent();
			}
		}
		public static int EvaluationDaysLeft
		{
			get
			{
				return ProductLicense.GetEvaluationDaysLeft();
			}
		}
		public static int EvaluationDays
		{
			get
			{
				return LicenseManager.GetEvaluationDays();
			}
		}
		public static bool EvaluationEnabled
		{
			get
			{
				return LicenseManager.GetEvaluationEnabled();
			}
		}
		public static bool EvaluationExpired
		{
			get
			{
				return LicenseManager.IsEvaluationExpired();
			}
		}
		public static bool Licensed
		{
			get
			{
				return LicenseManager.Licensed;
			}
		}
		public static ILicenseOwner Owner
		{
			get
			{
				return LicenseManager.GetOwner();
			}
		}
		public static string HardwareId
		{
			get
			{
				return LicenseManager.HardwareID;
			}
		}
		/// <summary>
		/// Read only when Initialize builds ShellCommon, and passed there as a boxed copy, so
		/// changes after the first validation do not reach it.
		/// </summary>
		public static bool TerminateProcess
		{
			get
			{
				return _terminateProcess;
			}
			set
			{
				_terminateProcess = value;
			}
		}
		public static bool PublishAvatarInLicenseInfoEvent
		{
			get
			{
				return _publishAvatarInLicenseInfoEvent;
			}
			set
			{
				_publishAvatarInLicenseInfoEvent = value;
			}
		}
		/// <summary>
		/// Precedence is restart message, then custom text, then the localized default; when
		/// evaluation is disabled the result is empty even if custom text was set.
		/// </summary>
		public static string EvaluationText
		{
			get
			{
				if (IsRestarting)
				{
					return LocalizerHelper.GetString("ProductActivationRestart");
				}
				if (LicenseManager.GetEvaluationEnabled())
				{
					if (!string.IsNullOrEmpty(_evaluationText))
					{
						return _evaluationText;
					}
					return LocalizerHelper.EvaluationText(LicenseManager.Licensed);
				}
				return string.Empty;
			}
			set
			{
				_evaluationText = value;
			}
		}
		public static ShowEvaluationFormMode ShowEvaluationFormMode
		{
			get
			{
				return _showEvaluationFormMode;
			}
			set
			{
				_showEvaluationFormMode = value;
			}
		}
		/// <summary>
		/// Read only when CreateLicenseFileService runs inside Initialize, so set it before the
		/// first validation.
		/// </summary>
		public static bool ExpressAllowed
		{
			get
			{
				return _expressAllowed;
			}
			set
			{
				_expressAllowed = value;
			}
		}
		/// <summary>
		/// Set by ExtendedLicenseRequest and cleared by ActivationResult; while true the evaluation
		/// form is suppressed and EvaluationText returns the restart message.
		/// </summary>
		internal static bool IsRestarting
		{
			get;
			private set;
		}
		internal static LicenseFileService LicenseFileService
		{
			get;
			private set;
		}
		internal static ShellActivationAdapter ActivationAdapter
		{
			get;
			set;
		}
		private static ShellCommon ShellCommon
		{
			get;
			set;
		}
		private static LicensedFiles LicensedFiles
		{
			get;
			set;
		}
		private static IInitializeContainer Container
		{
			get;
			set;
		}
		public static void ValidateLicense(IProductInfo product, bool canShowEvaluationForm = true)
		{
			if (!_inProgress)
			{
				_inProgress = true;
				try
				{
					ValidateLicenseCore(product, canShowEvaluationForm);
				}
				finally
				{
					_inProgress = false;
				}
			}
		}
		internal static void DispatchSubscribeEvents()
		{
			ShellCommon.DispatchSubscribeEvents();
		}
		/// <summary>
		/// Order matters: the product is registered before any factory Create call,
		/// ActivationAdapter exists before the initializer and CreateLicenseFileService use it, and
		/// ShellCommon comes last because it takes the finished LicenseFileService.
		/// </summary>
		internal static void Initialize(IProductInfo product)
		{
			if (_initialized)
			{
				return;
			}
			_initialized = true;
			ComponentFactory.RegisterProduct(product);
			Container = new InitializeContainer();
			ActivationAdapter = new ShellActivationAdapter(product, Container);
			ComponentFactory.Create<ILicenseInitializer>().Initialize(ActivationAdapter);
			CreateLicenseFileService(product, Container);
			ProductComponent.GetCurrent().InitializePart(product, Container);
			LicenseManager.SetupAvatarRetrieverService(ActivationAdapter.GetSetupAvatarRetriever());
			ShellCommon = ComponentFactory.Create<ShellCommon>(new object[]
			{
				LicenseFileService,
				product,
				Container,
				TerminateProcess,
				PublishAvatarInLicenseInfoEvent
			});
		}
		private static void ValidateLicenseCore(IProductInfo product, bool canShowEvaluationForm)
		{
			Initialize(product);
			// Raised after Initialize, so a missing license file leaves initialization done and
			// only aborts this validation.
			if (!File.Exists(PathsInfo.GetLicenseFilePath()))
			{
				throw new OperationCanceledException(LocalizerHelper.GetString("ProductActivationLicenseFileNotFound"));
			}
			// The license is loaded before publishing so the published owner and licensed flag
			// reflect the file just read.
			LicenseFileService.InitializeLicense(product);
			PublishLicenseInfo(product);
			if (ShellCommon.SettingsCheck())
			{
				LicenseFileService.AskRemoveLicense(product);
			}
			if (!_activatedSilently && ShellCommon.ActivationSilentlyCheck())
			{
				_activatedSilently = true;
				LicenseFileService.ActivateIfExist(product);
			}
			if (canShowEvaluationForm)
			{
				ShowEvaluationForm();
			}
			// Runs whether or not the form was shown; when licensed, this method leaves the splash
			// alone.
			CloseSplashIfNotLicensed();
		}
		private static void CloseSplashIfNotLicensed()
		{
			if (!LicenseManager.Licensed)
			{
				InvokeOnDispatcher(delegate
				{
					ShellCommon.CloseSplash(IsRestarting);
				});
			}
		}
		private static void CreateLicenseFileService(IProductInfo product, IInitializeContainer container)
		{
			LicenseFileService licenseFileService = new LicenseFileService(container);
			licenseFileService.SetActivationAdapter(ActivationAdapter);
			licenseFileService.ExtendedLicenseRequest += licenseFileService_ExtendedLicenseRequest;
			licenseFileService.ActivationResult += licenseFileService_ActivationResult;
			licenseFileService.LicenseDelete += licenseFileService_LicenseDelete;
			licenseFileService.LicenseActivatedAndVerified += licenseFileService_LicenseActivatedAndVerified;
			licenseFileService.SetExpressAllowed(ExpressAllowed);
			LicenseFileService = licenseFileService;
		}
		private static void ShowEvaluationForm()
		{
			if (!IsRestarting)
			{
				InvokeOnDispatcher(delegate
				{
					ShellCommon.ShowEvaluationForm();
				});
			}
		}
		/// <summary>
		/// Example: 30 evaluation days on day 30 gives 30 - 30 + 1 = 1; day 40 gives -9, clamped to
		/// 0; zero evaluation days always gives 0.
		/// </summary>
		private static int GetEvaluationDaysLeft()
		{
			int result = 0;
			if (LicenseManager.GetEvaluationDays() > 0)
			{
				result = LicenseManager.GetEvaluationDays() - LicenseManager.GetEvaluationCurrent() + 1;
			}
			if (result < 0)
			{
				result = 0;
			}
			return result;
		}
		/// <summary>
		/// Returns silently when there is no events service. Without an owner, the evaluation text
		/// becomes the first name and the last name stays empty, so the name ends in a space; flag2
		/// is forced true and the order URL is attached.
		/// </summary>
		private static void PublishLicenseInfo(IProductInfo product)
		{
			IEventsService eventsService = App.GetEventsService();
			if (eventsService == null)
			{
				return;
			}
			string firstName = string.Empty;
			string lastName = string.Empty;
			string email = string.Empty;
			string text = string.Empty;
			bool flag = false;
			bool flag2 = false;
			string productText = null;
			if (Owner != null)
			{
				firstName = Owner.FirstName;
				lastName = Owner.LastName;
				email = Owner.Email;
				DateTime? subscriptionExpirationDate = Owner.SubscriptionExpirationDate;
				// Formatted with the current culture's short date; stays null when the owner has
				// no expiration date.
				text = ((subscriptionExpirationDate == null) ? null : subscriptionExpirationDate.GetValueOrDefault().ToShortDateString());
				flag = Owner.SubscriptionExpired;
				flag2 = (IsRestarting | flag);
			}
			else
			{
				flag2 = true;
				firstName = EvaluationText;
				productText = product.GetString(ProductInfoString.OrderUrl);
			}
			string name = firstName + " " + lastName;
			string text2 = string.Empty;
			// An expired subscription shows the expired message instead of the date, even when a
			// date exists.
			if (flag)
			{
				text2 = LocalizerHelper.GetString("ProductActivationSubscriptionExpired");
			}
			else if (!string.IsNullOrEmpty(text))
			{
				text2 = string.Format(CultureInfo.InvariantCulture, LocalizerHelper.GetString("ProductActivationSubscription"), text);
			}
			Lazy<Image> activeAvatar = null;
			Lazy<Image> reservedAvatar = null;
			// The avatars are drawn only when a consumer reads Value; the express key is fetched
			// at that moment, not when the event is published.
			if (ShellCommon.ShouldPublishAvatar())
			{
				activeAvatar = new Lazy<Image>(() => _licenseImages.DrawActiveAvatar(firstName, lastName, LicenseKeyInfo.FromKey(LicenseManager.ExpressKey())));
				reservedAvatar = new Lazy<Image>(() => _licenseImages.DrawReservedAvatar(firstName, lastName, LicenseKeyInfo.FromKey(LicenseManager.ExpressKey())));
			}
			LicenseInfoEventArgs args = new LicenseInfoEventArgs(name, email, text2, flag, LicenseManager.Licensed, activeAvatar, reservedAvatar, flag2, productText);
			InvokeOnDispatcher(delegate
			{
				((IEventAggregator)eventsService).GetEvent<LicenseInfoEvent>().Publish(args);
			});
		}
		private static void licenseFileService_ActivationResult(object sender, EventArgs e)
		{
			IsRestarting = false;
		}
		/// <summary>
		/// The guard makes the express-key removal happen only on the transition into restarting.
		/// </summary>
		private static void licenseFileService_ExtendedLicenseRequest(object sender, EventArgs e)
		{
			if (IsRestarting)
			{
				return;
			}
			IsRestarting = true;
			LicensedFiles.RemoveExpress(LicenseManager.ExpressKey());
		}
		private static void licenseFileService_LicenseDelete(object sender, LicenseDeleteEventArgs args)
		{
			// Only the first non-empty edition reported by a delete is kept.
			if (string.IsNullOrEmpty(Edition))
			{
				Edition = args.GetEdition();
			}
			PublishLicenseInfo(args.GetProduct());
		}
		/// <summary>
		/// Awaits closing any open evaluation dialog before showing the form again; an
		/// OperationCanceledException from the splash close is swallowed.
		/// </summary>
		private static async void licenseFileService_LicenseActivatedAndVerified(object sender, EventArgs e)
		{
			if (_evaluationModel != null)
			{
				await _evaluationModel.CloseAsync();
			}
			ShowEvaluationForm();
			try
			{
				CloseSplashIfNotLicensed();
			}
			catch (OperationCanceledException)
			{
			}
		}
		/// <summary>
		/// Builds the activation view model from the event's key and checked flag, shows the form
		/// modally over the main window and stores its result back on args.
		/// </summary>
		private static void eventAggregator_ActivateProduct(ActivateProductEventArgs args)
		{
			InvokeOnDispatcher(delegate
			{
				LicenseActivationViewModel activationModel = new LicenseActivationViewModel(args.GetProductInfo(), LicenseFileService)
				{
					ActivationKey = args.ActivationKey
				};
				activationModel.SetIsChecked(args.GetIsChecked());
				using (ILicenseActivationForm licenseActivationForm = ComponentFactory.Create<ILicenseActivationForm>(new object[] { activationModel }))
				{
					args.SetDialogResult(licenseActivationForm.ShowDialog(App.GetMainWindow()));
				}
			});
		}
		private static void eventAggregator_DeactivateProduct(IProductInfo prod)
		{
			InvokeOnDispatcher(delegate
			{
				_evaluationModel = new EvaluationViewModel(prod, LicenseFileService);
				using (EvaluationForm evaluationForm = new EvaluationForm(_evaluationModel))
				{
					evaluationForm.ShowDialog(App.GetMainWindow());
				}
				_evaluationModel = null;
			});
		}
		/// <summary>
		/// With no dispatcher the action is dropped, so splash closing, dialogs and
		/// LicenseInfoEvent publication are skipped rather than run on the calling thread.
		/// </summary>
		private static void InvokeOnDispatcher(Action action)
		{
			IDispatcher dispatcher = App.GetDispatcher();
			if (dispatcher == null)
			{
				return;
			}
			DispatcherExtensions.InvokeIfRequired(dispatcher, action, true);
		}
	}
}
