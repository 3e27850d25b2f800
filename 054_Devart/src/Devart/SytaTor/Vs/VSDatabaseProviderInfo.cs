/*
 * Loads database providers inside Visual Studio and attaches each one to an object factory
 * obtained from the Visual Studio service provider. CreateProviderInfo makes a
 * VsDatabaseProviderInfo for every provider description stream and subscribes to its Initialized
 * event. When that event fires, OnProviderInitialized checks any recorded load error, lets the
 * owning package report a failed load, and otherwise looks up the factory by the provider's GUID.
 * The info object keeps the factory, the load exception and the package, and pushes the factory
 * and the exception into the provider object whenever one exists, whether it was created before or
 * after they were set.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.Win32;
using Devart.SytaTor.Vs.Interop;
using Devart.Shell;
using Devart.Shell.Vs;
using Devart.Shell.Utils;
using Devart.SytaTor;
using System.ComponentModel.Composition;
using System.Runtime.CompilerServices;

namespace Devart.SytaTor.Vs
{
	internal class VsDatabaseProviderManager : DatabaseProviderManager
	{
		/// <summary>
		/// The setters below cast the entry for the GUID to VsDatabaseProviderInfo, so they apply
		/// only to entries this manager created.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public void OnProviderLoadError(Guid guid, Exception exception)
		{
			((VsDatabaseProviderInfo)this[guid]).SetLoadException(exception);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public void SetFactory(Guid guid, IDatabaseProviderObjectFactory factory)
		{
			((VsDatabaseProviderInfo)this[guid]).Factory = factory;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public void SetPackage(Guid guid, object package)
		{
			((VsDatabaseProviderInfo)this[guid]).Package = package;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		protected override DatabaseProviderInfo CreateProviderInfo(Stream stream)
		{
			var info = new VsDatabaseProviderInfo(stream);
			info.Initialized += OnProviderInitialized;
			return info;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		private void VerifyLoadResult(VsDatabaseProviderInfo providerInfo, bool isSecondAttempt)
		{
			// An OperationAbortedException is rethrown as is only on the second check; the
			// non-short-circuit & evaluates both operands.
			if ((providerInfo.LoadException is OperationAbortedException) & isSecondAttempt)
				throw providerInfo.LoadException;

			// Any other load exception is wrapped in a MessageException naming the provider, on
			// either attempt.
			if (providerInfo.LoadException != null && !(providerInfo.LoadException is OperationAbortedException))
				throw new MessageException(string.Format("Failed to load database provider for {0}.",
					providerInfo.DisplayName), providerInfo.LoadException);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		private void OnProviderInitialized(object sender, EventArgs e)
		{
			var provider = (IDatabaseProvider)sender;
			var providerInfo = this[provider.Guid] as VsDatabaseProviderInfo;
			if (providerInfo == null)
				throw new InvalidOperationException("Package database provider is not " +
					"VsDatabaseProviderInfo");
			// First check: a non-abort exception already recorded stops initialization here.
			VerifyLoadResult(providerInfo, false);
			if (providerInfo.Package != null)
			{
				// A package with no error and a factory already set means the provider is ready,
				// so the service lookup is skipped.
				if (providerInfo.LoadException == null && providerInfo.Factory != null)
					return;
				var installer = providerInfo.Package as IVsDatabasePackage;
				// Otherwise the package is asked to show its load error, and the second-attempt
				// check then throws for any recorded exception, including an abort.
				if (installer != null)
					installer.ShowLoadError(true);
				VerifyLoadResult(providerInfo, true);
			}
			try
			{
				IVsServiceProvider serviceProvider = (IVsServiceProvider)ServiceManager.Globals[VsConstants.vserviceProvider];
				// The factory is obtained as the Visual Studio service registered under the
				// provider's GUID; a null result is treated as an abort.
				providerInfo.Factory = (IDatabaseProviderObjectFactory)serviceProvider.GetService(provider.Guid);
				if (providerInfo.Factory == null)
					throw new OperationAbortedException();
			}
			catch (Exception exception)
			{
				// On failure the factory is cleared and the exception recorded, then traced.
				// VerifyLoadResult throws a wrapped or abort exception, and the bare throw
				// rethrows the original only when it returned.
				providerInfo.Factory = null;
				providerInfo.SetLoadException(exception);
				Tracer.WriteException(exception);
				VerifyLoadResult(providerInfo, true);
				throw;
			}
			VerifyLoadResult(providerInfo, true);
		}

		private class VsDatabaseProviderInfo : DatabaseProviderInfo
		{
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			public VsDatabaseProviderInfo(Stream stream)
				: base(stream)
			{
			}

			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			public VsDatabaseProviderInfo(IIocContainer container)
				: base(container)
			{
			}

			public Exception LoadException
			{
				[MethodImpl(MethodImplOptions.AggressiveInlining)]
				get { return loadException; }
			}

			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			public void SetLoadException(Exception value)
			{
				// Recording the exception also pushes it into the provider if one has been
				// created.
				loadException = value;
				UpdateProvider();
			}

			public IDatabaseProviderObjectFactory Factory
			{
				[MethodImpl(MethodImplOptions.AggressiveInlining)]
				get { return factory; }

				[MethodImpl(MethodImplOptions.AggressiveInlining)]
				set
				{
					factory = value;
					UpdateProvider();
				}
			}

			public object Package
			{
				[MethodImpl(MethodImplOptions.AggressiveInlining)]
				get { return package; }

				[MethodImpl(MethodImplOptions.AggressiveInlining)]
				set { package = value; }
			}

			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			protected override IDatabaseProvider GetProvider()
			{
				// The provider is created lazily; the state set so far is pushed into it straight
				// after creation.
				if (provider == null)
				{
					provider = (DatabaseProvider)base.GetProvider();
					UpdateProvider();
				}
				return provider;
			}

			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			private void UpdateProvider()
			{
				// Does nothing until GetProvider has created the provider; the values stay in the
				// fields until then.
				if (provider != null)
				{
					provider.SetFactory(factory);
					provider.SetLoadException(loadException);
				}
			}

			private DatabaseProvider provider;
			private IDatabaseProviderObjectFactory factory;
			private Exception loadException;
			private object package;
		}

	}
}
