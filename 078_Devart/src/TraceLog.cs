/*
 * Writes trace lines through Devart.Shell.Utils.Tracer. Method entry and exit tracing happens only
 * while the "Shell" option group's TraceLevel is Verbose; the static constructor applies the
 * current setting and then follows later changes. TraceEnter and TraceExit find their caller by
 * stack position, name it after the interface it implements when there is one, and list argument
 * values against parameter names. VersionInfo is a separate value type that holds a type Guid and
 * four version numbers.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using Devart.Shell;
using Devart.Shell.Utils;
using Devart.Shell.Vs;

internal static class TraceLog
{
    /// <summary>
    /// Read by DoTrace on every call; LogMessage and LogException ignore it.
    /// </summary>
    private static bool verbose;

    private static IVsServiceProvider serviceProvider;

    static TraceLog()
    {
        // Applies the current options once at type initialization, so verbose is correct before
        // any OptionsChanged event arrives.
        OptionsChanged(null, new OptionsChangedEventArgs("Shell", ServiceManager.Options.GetOptionGroup("Shell")));
        ServiceManager.Options.OptionsChanged += OptionsChanged;
    }

    public static IVsServiceProvider GetServiceProvider()
    {
        return serviceProvider;
    }

    public static void SetServiceProvider(IVsServiceProvider provider)
    {
        serviceProvider = provider;
    }

    static void OnTrace(string message)
    {
    }

    public static void LogMessage(string message)
    {
        OnTrace(message);
        Devart.Shell.Utils.Tracer.WriteLine(message);
    }

    /// <summary>
    /// Returns the interface whose mapping contains the method when one is found, otherwise its
    /// declaring type. For example, OnModeChange in DebuggerServiceWrapper is traced as
    /// IVsDebuggerEvents.OnModeChange.
    /// </summary>
    private static Type GetMethodDeclaringType(MethodBase method)
    {
        Type t = method.DeclaringType;
        if (t != null)
        {
            MethodInfo mi = method as MethodInfo;

            if (mi != null)
            {
                foreach (Type intf in method.ReflectedType.GetInterfaces())
                {
                    if (t.GetInterfaceMap(intf).TargetMethods.Contains(mi))
                    {
                        t = intf;
                        break;
                    }
                }
            }

        }

        return t;
    }

    /// <summary>
    /// Pairs arguments with parameters in order, skipping parameters of the wrong direction. On
    /// entry, out parameters are skipped; on exit, only out parameters are matched. For example,
    /// with f(int a, out int b, int c) and entry arguments [1, 3], the result is a = '1' and c =
    /// '3'.
    /// </summary>
    private static void AppendParameters(StringBuilder builder, MethodBase method, object[] args, bool parametersIn)
    {
        if (args.Length == 0)
        {
            return;
        }

        ParameterInfo[] parameters = method.GetParameters();
        int max = Math.Min(args.Length, parameters.Length);
        for (int iArg = 0, iParam = 0; iArg < max && iParam < parameters.Length; ++iArg, ++iParam)
        {
            object arg = args[iArg];
            ParameterInfo parameter = null;
            for (; iParam < parameters.Length; ++iParam)
            {
                ParameterInfo p = parameters[iParam];
                if (parametersIn ? !p.IsOut : p.IsOut)
                {
                    parameter = p;
                    break;
                }
            }

            if (parameter != null)
            {
                builder.AppendLine();
                builder.AppendFormat("      {0} = '{1}'", parameter.Name, arg == null ? "NULL" : arg.ToString());
            }
        }
    }

    private static void DoTrace(bool entering, object[] args)
    {
        if (!verbose)
        {
            return;
        }

        // Frame 0 is DoTrace and frame 1 is TraceEnter or TraceExit, so frame 2 is the traced
        // method. Calling DoTrace by any other route would name the wrong method.
        StackFrame frame = new StackTrace().GetFrame(2);
        MethodBase method = frame.GetMethod();
        if (method == null)
        {
            return;
        }

        StringBuilder builder = new StringBuilder();
        // Entry lines start with ">>" and exit lines with "<<", so a single log shows both
        // directions.
        builder.Append(entering ? ">>" : "<<");
        builder.Append("  ");

        Type declaringType = GetMethodDeclaringType(method);

        if (declaringType != null)
        {
            builder.Append(declaringType.Name + ".");
        }

        builder.Append(method.Name);

        AppendParameters(builder, method, args, entering);

        string message = builder.ToString();
        OnTrace(message);
        Devart.Shell.Utils.Tracer.WriteLine(message);
    }


    public static void TraceEnter(params object[] args)
    {
        DoTrace(true, args);
    }

    public static void TraceExit(params object[] args)
    {
        DoTrace(false, args);
    }

    public static void LogException(Exception exc)
    {
        Devart.Shell.Utils.Tracer.WriteException(exc);
    }

    private static void OptionsChanged(object sender, OptionsChangedEventArgs agrs)
    {
        if (agrs.OptionGroupId == "Shell")
        {
            // Only the exact value Verbose enables tracing; any other level turns it off.
            verbose = agrs.OptionGroup.GetValue<TraceLevel>("TraceLevel") == TraceLevel.Verbose;
        }
    }
}

internal struct VersionInfo
{
    private Guid typeId;
    private int major;
    private int minor;
    private int build;
    private int revision;

    /// <summary>
    /// The arguments are taken in order as typeId, major, minor, build and revision.
    /// </summary>
    public VersionInfo(Guid g, int a, int b, int c, int d)
    {
        typeId = g;
        major = a;
        minor = b;
        build = c;
        revision = d;
    }

    public Guid GetTypeId() { return typeId; }
    public int GetMajor() { return major; }
    public int GetMinor() { return minor; }
    public int GetBuild() { return build; }
    public int GetRevision() { return revision; }
}
