/*
 * Writes trace lines to Tracer. Trace(string) writes its text every time, while Trace and Leave
 * with object arguments write only when the "Shell" option group's TraceLevel is Verbose. Those
 * calls find their caller on the stack and log it as Interface.Method or DeclaringType.Method,
 * prefixed ">>" on entry and "<<" on leave, with one "name = 'value'" line per argument.
 */
using System;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Diagnostics;
using Devart.Shell.Utils;
using Devart.Shell;

namespace Devart.Shell.Vs
{
  static class VsLogger
  {
    /// <summary>
    /// Applies the current "Shell" options once, then follows later changes, so traceOn is correct
    /// from the first call.
    /// </summary>
    static VsLogger()
    {
      OnOptionsChanged(null, new OptionsChangedEventArgs("Shell", ServiceManager.Options.GetOptionGroup("Shell")));
      ServiceManager.Options.OptionsChanged += OnOptionsChanged;
    }

    public static IVsServiceProvider ServiceProvider
    {
      get { return serviceProvider; }
      set { serviceProvider = value; }
    }

    private static void AppendMessage(string text)
    {
    }

    /// <summary>
    /// Ignores traceOn; a call with a single string argument binds here rather than to the params
    /// overload.
    /// </summary>
    public static void Trace(string text)
    {
      AppendMessage(text);
      Tracer.WriteLine(text);
    }

    /// <summary>
    /// Returns the interface whose mapping contains the method, so an implementation of
    /// IDebugEventCallback2.Event is logged under that interface; constructors and methods of no
    /// interface keep the declaring type.
    /// </summary>
    private static Type FindBaseInterface(MethodBase methodBase)
    {
      Type nativeType = methodBase.DeclaringType;
      if (nativeType == null)
        return null;

      MethodInfo methodInfo = null;
      if ((methodInfo = methodBase as MethodInfo) != null)
      {
        foreach (Type interfaceType in methodBase.ReflectedType.GetInterfaces())
        {
          InterfaceMapping mapping = nativeType.GetInterfaceMap(interfaceType);
          if (mapping.TargetMethods.Contains(methodInfo))
          {
            nativeType = interfaceType;
            break;
          }
        }
      }
      return nativeType;
    }

    /// <summary>
    /// Pairs arguments in order with parameters of the traced direction: entry uses non-out
    /// parameters and leave uses out parameters. For (int a, out int b, string c) with entry
    /// arguments (x, y), x goes to a, b is skipped and y goes to c.
    /// </summary>
    private static void AppendParameters(StringBuilder builder, MethodBase methodBase, object[] args, bool traceIn)
    {
      if (args.Length == 0) return;
      ParameterInfo[] parameters = methodBase.GetParameters();
      int count = Math.Min(args.Length, parameters.Length);
      // объекты args.Length и parameters.Length могут быть несравнимы
      // т.е. размеры могут различаться
      // поэтому нужно использовать min(args.Length, parameters.Length)
      for (int i = 0, j = 0; j < count && i < parameters.Length; j++, i++)
      {
        object param = args[j];
        ParameterInfo parameterInfo = null;
        // выбираем текущий объект
        for (; i < parameters.Length; i++)
        {
          ParameterInfo parameter = parameters[i];
          if (traceIn && !parameter.IsOut ||
              !traceIn && parameter.IsOut)
          {
            parameterInfo = parameter;
            break;
          }
        }
        if (parameterInfo != null)
        {
          builder.AppendLine();
          builder.AppendFormat("      {0} = '{1}'", parameterInfo.Name, param == null ? "NULL" : param.ToString());
        }
      }
    }

    private static void XTrace(bool traceIn, object[] args)
    {
      if (!traceOn) return;
      // Frame 0 is XTrace and frame 1 is Trace or Leave, so frame 2 is their caller; adding any
      // extra call layer would log the wrong method.
      MethodBase methodBase = new StackTrace().GetFrame(2).GetMethod();
      if (methodBase == null)
        return;
      StringBuilder builder = new StringBuilder();
      builder.Append(traceIn ? ">>" : "<<");
      builder.Append("  ");

      Type type = FindBaseInterface(methodBase);
      if (type != null)
        builder.Append(type.Name + ".");
      builder.Append(methodBase.Name);
      AppendParameters(builder, methodBase, args, traceIn);
      string text = builder.ToString();
      AppendMessage(text);
      Tracer.WriteLine(text);
    }
    
    public static void Trace(params object[] args)
    {
      XTrace(true, args);
    }

    public static void Leave(params object[] args)
    {
      XTrace(false, args);
    }

    public static void TraceException(Exception exception)
    {
      Tracer.WriteException(exception);
    }

    private static void OnOptionsChanged(object sender, OptionsChangedEventArgs e)
    {
      if (e.OptionGroupId == "Shell")
      {
        TraceLevel traceLevel = e.OptionGroup.GetValue<TraceLevel>("TraceLevel");
        traceOn = traceLevel == TraceLevel.Verbose;
      }
    }

    private static bool traceOn = false;
    private static IVsServiceProvider serviceProvider;
  }
}
