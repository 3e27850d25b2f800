/*
 * Error handler for a database provider module that tells the shell how to treat exceptions.
 * Database, provider and zip exceptions count as message exceptions. A message exception is shown
 * if it is a database or zip exception, or if the sender or exception traces to the provider's
 * assembly or to any assembly whose full name starts with "Devart."; in the stand-alone IDE every
 * one is shown. The remaining hooks return fixed defaults.
 */
using System;
using System.Windows.Forms;
using Devart.Shell;
using System.Reflection;

namespace Devart.SytaTor
{
	#region ProviderErrorHandler class
	public class ProviderErrorHandler : IErrorHandler
	{
		public ProviderErrorHandler(object databaseProviderModule)
		{
			this.databaseProviderModule = databaseProviderModule;
		}

		private object databaseProviderModule;

		private bool IsProviderObject(object testObject)
		{
			return CheckMembership(databaseProviderModule.GetType().Assembly.FullName, testObject);
		}

		/// <summary>
		/// A Type matches when its assembly's full name starts with the given name, defaulting to
		/// "Devart." when null. An exception matches when any exception in its InnerException chain
		/// has a TargetSite whose ReflectedType matches. Any other object, such as a control passed
		/// as sender, never matches.
		/// </summary>
		private static bool CheckMembership(string assemblyName, object obj)
		{
			if (obj == null)
				return false;
			if (obj is Type)
			{
				if (assemblyName == null)
					assemblyName = "Devart.";
				return ((Type)obj).Assembly.FullName.StartsWith(assemblyName);
			}

			Exception e = obj as Exception;
			while (e != null)
			{
				if (e.TargetSite != null && CheckMembership(assemblyName, e.TargetSite.ReflectedType))
					return true;
				e = e.InnerException;
			}

			return false;
		}

		private static bool CheckMembership(string assemblyName, object sender, Exception ex)
		{
			return
				CheckMembership(assemblyName, sender) ||
				CheckMembership(assemblyName, ex);
		}

		#region IErrorHandler Members

		public bool ShouldTrackMessages(Control control)
		{
			return false;
		}

		public bool ShouldSuppressException(object sender, Exception ex)
		{
			return false;
		}

		public bool IsMessageException(object sender, Exception ex)
		{
            return ex is System.Data.Common.DbException || ex is Devart.Common.DbProviderException || ex is Ionic.Zip.ZipException;
		}

		public bool ShouldShowMessageException(object sender, Exception ex)
		{
			if (ServiceManager.Shell.IdeType == IdeType.StandAlone)
				return true;

            return ex is System.Data.Common.DbException || ex is Ionic.Zip.ZipException ||
				IsProviderObject(sender) || IsProviderObject(ex) ||
				CheckMembership(null, sender, ex);
		}

		public virtual string GetCustomMessage(Exception ex)
		{
			return null;
		}

		public bool IsFatalException(object sender, Exception ex)
		{
			return false;
		}

		public IProductInfo GetProductInfo(object sender, Exception ex)
		{
            // Product info comes only from a DatabaseProviderModule; any other module object
            // yields null.
            DatabaseProviderModule module = databaseProviderModule as DatabaseProviderModule;
            if (module != null)
                return module.ProductInfo;
            return null;
		}

		public void AddErrorReportText(ErrorReportInfoType contentType, System.Text.StringBuilder text, 
			object sender, Exception exception, IProductInfo productInfo, int exceptionPlace)
		{
		}

		#endregion
	}
	#endregion
}
