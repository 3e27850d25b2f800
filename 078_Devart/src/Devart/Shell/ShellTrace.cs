using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Runtime.CompilerServices;

using Devart.Shell.Utils;
using Devart.Shell.Vs;

namespace Devart.Shell
{
	/// <summary>
	/// Writes messages to the log file
	/// </summary>
	internal static class ShellTrace
	{
		// This field is updated when a Shell option changes.
		// Do not depend on immidiate update of this field.
		// It can be updated with delay.
		private static bool traceEnabled;

		private static IVsServiceProvider serviceProvider;

		/// <summary>
		/// Reads the current Shell options once before subscribing, so the trace flag is set even
		/// if no change event ever fires.
		/// </summary>
		static ShellTrace()
		{
			OnOptionsChanged(null, new OptionsChangedEventArgs("Shell", ServiceManager.Options.GetOptionGroup("Shell")));
			ServiceManager.Options.OptionsChanged += OnOptionsChanged;
		}

		/// <summary>
		/// Gets or sets the global service provider.
		/// </summary>
		public static IVsServiceProvider ServiceProvider
		{
			get { return serviceProvider; }
			set { serviceProvider = value; }
		}

		/// <summary>
		/// This method must be defined by MethodImplOptions.NoInlining
		/// to be shown correctly in the tracing log.
		/// </summary>
		/// <param name="text">The text being logged.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void LogText(string text)
		{
		}

		/// <summary>
		/// Writes a message line.
		/// </summary>
		/// <param name="text">A message to write.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void WriteLine(string text)
		{
			// LogText has an empty body, so the text reaches the log only through Tracer.
			LogText(text);
			Tracer.WriteLine(text);
		}

		/// <summary>
		/// Returns the first interface of the reflected type whose map contains the method, or the
		/// declaring type when none matches.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static Type GetDeclaringInterface(MethodBase method)
		{
			Type defaultInterface = method.DeclaringType;
			if (defaultInterface != null)
			{
				MethodInfo methodInfo = method as MethodInfo;
				if (methodInfo != null)
				{
					foreach (Type type in method.ReflectedType.GetInterfaces())
					{
						InterfaceMapping limap = defaultInterface.GetInterfaceMap(type);
						if (limap.TargetMethods.Contains(methodInfo))
						{
							defaultInterface = type;
							break;
						}
					}
				}
			}
			return defaultInterface;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void AppendParameters(StringBuilder sb, MethodBase method,
			object[] passedParams, bool input)
		{
			if (passedParams.Length > 0)
			{
				ParameterInfo[] methodParams = method.GetParameters();
				int count = Math.Min(passedParams.Length, methodParams.Length);
				// i walks the passed values and j the declared parameters. Entry matches only
				// non-out parameters and exit only out parameters. Example: for (a, out b, c) with
				// Enter(1, 3) this logs a = '1', then c = '3'.
				for (int i = 0, j = 0; i < count && j < methodParams.Length; i++, j++)
				{
					object value = passedParams[i];

					ParameterInfo foundInfo = null;

					for (; j < methodParams.Length; j++)
					{
						ParameterInfo pi = methodParams[j];

						if ((input && !pi.IsOut) || (!input && pi.IsOut))
						{
							foundInfo = pi;
							break;
						}
					}

					if (foundInfo != null)
					{
						sb.AppendLine();
						// A null value is logged as NULL.
						sb.AppendFormat("      {0} = '{1}'", foundInfo.Name, value == null ? "NULL" : value.ToString());
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void WriteMethod(bool enter, object[] args)
		{
			// Don't format anything when the trace is disabled.
			if (!traceEnabled)
				return;

			StackTrace stTrace = new StackTrace();
			// Frame 0 is this method, frame 1 is Enter or Exit, and frame 2 is the traced caller.
			// NoInlining on these methods keeps that count fixed.
			MethodBase method = stTrace.GetFrame(2).GetMethod();

			if (method == null)
				return;

			StringBuilder sb = new StringBuilder();

			sb.Append(enter ? ">>" : "<<");

			//- indentation  -step
			sb.Append("  ");

			//- method identification
			Type defaultInterface = GetDeclaringInterface(method);
			if (defaultInterface != null)
				sb.Append(defaultInterface.Name + ".");

			sb.Append(method.Name);

			AppendParameters(sb, method, args, enter);

			string text = sb.ToString();
			LogText(text);
			Tracer.WriteLine(text);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Enter(params object[] args)
		{
			WriteMethod(true, args);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Exit(params object[] args)
		{
			WriteMethod(false, args);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void WriteException(Exception e)
		{
			Tracer.WriteException(e);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void OnOptionsChanged(object sender, OptionsChangedEventArgs e)
		{
			if (e.OptionGroupId == "Shell")
			{
				// Call tracing is on only at the Verbose level. Any lower level turns it off.
				traceEnabled = e.OptionGroup.GetValue<TraceLevel>("TraceLevel") == TraceLevel.Verbose;
			}
		}
	}
}
