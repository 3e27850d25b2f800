/*
 * Presents one named variable of a stack frame to the Visual Studio debugger as an
 * IDebugProperty2. GetPropertyInfo answers from the stored name and DebugVariable, and
 * SetValueAsString writes through ServiceManager.Debugger and then re-reads the variable so later
 * queries show the debugger's view. Most other members only trace and return E_NOTIMPL. The small
 * classes below wrap lists of frame infos, threads and property infos as COM enumerators on top of
 * EnumBase or GenericEnum.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Debugger.Interop;
using Devart.Shell.Debugger;
using IServiceProvider = System.IServiceProvider;

namespace Devart.Shell.Vs
{
  internal class MyDebugProperty : IDebugProperty2
  {
    #region Constructors And Destructors

    /// <summary>
    /// parent may be null; GetParent then returns null together with S_OK.
    /// </summary>
    public MyDebugProperty(IStackFrame stackFrame, string name, DebugVariable variable, MyDebugProperty parent)
    {
      FStackFrame = stackFrame;
      FName = name;
      FVariable = variable;
      FParent = parent;
    }

    #endregion

    #region Methods

    /// <summary>
    /// ppEnum is always null; the result is E_NOTIMPL while FChildren is null and S_OK otherwise.
    /// </summary>
    public int EnumChildren(uint dwFields, uint dwRadix, ref Guid guidFilter, ulong dwAttribFilter, string pszNameFilter, uint dwTimeout, out IEnumDebugPropertyInfo2 ppEnum)
    {
      DebugLog.Trace(new Object[] { dwFields, dwRadix, guidFilter, dwAttribFilter, pszNameFilter, dwTimeout });
      ppEnum = null;
      if (FChildren == null)
        return VSConstants.E_NOTIMPL;
      return VSConstants.S_OK;
    }

    public int GetDerivedMostProperty(out IDebugProperty2 ppDerivedMost)
    {
      DebugLog.Trace(new Object[0]);
      ppDerivedMost = null;
      return VSConstants.E_NOTIMPL;
    }

    public int GetExtendedInfo(ref Guid guidExtendedInfo, out object pExtendedInfo)
    {
      DebugLog.Trace(new Object[] { guidExtendedInfo });
      pExtendedInfo = null;
      return VSConstants.E_NOTIMPL;
    }

    public int GetMemoryBytes(out IDebugMemoryBytes2 ppMemoryBytes)
    {
      DebugLog.Trace(new Object[0]);
      ppMemoryBytes = null;
      return VSConstants.E_NOTIMPL;
    }

    public int GetMemoryContext(out IDebugMemoryContext2 ppMemory)
    {
      DebugLog.Trace(new Object[0]);
      ppMemory = null;
      return VSConstants.E_NOTIMPL;
    }

    public int GetParent(out IDebugProperty2 ppParent)
    {
      DebugLog.Trace(new Object[0]);
      ppParent = FParent;
      return VSConstants.S_OK;
    }

    public int GetPropertyInfo(uint dwFields, uint dwRadix, uint dwTimeout, IDebugReference2[] rgpArgs, uint dwArgCount, DEBUG_PROPERTY_INFO[] pPropertyInfo)
    {
      DebugLog.Trace(new Object[] { dwFields });
      // Only element 0 of pPropertyInfo is written, so the caller must pass at least one element;
      // each flag is OR-ed into dwFields only after its member is filled, and flags not handled
      // here (such as attributes) stay unset.
      if ((dwFields & (uint)enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_FULLNAME) != 0)
      {
        // Full name and short name are both FName; no parent prefix is added.
        pPropertyInfo[0].bstrFullName = FName;
        pPropertyInfo[0].dwFields |= (uint)enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_FULLNAME;
      }
      if ((dwFields & (uint)enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_NAME) != 0)
      {
        pPropertyInfo[0].bstrName = FName;
        pPropertyInfo[0].dwFields |= (uint)enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_NAME;
      }
      if ((dwFields & (uint)enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_VALUE) != 0)
      {
        // Value and type come from the DebugVariable given at construction or refreshed by
        // SetValueAsString.
        pPropertyInfo[0].bstrValue = FVariable.Value;
        pPropertyInfo[0].dwFields |= (uint)enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_VALUE;
      }
      if ((dwFields & (uint)enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_PROP) != 0)
      {
        // The property hands back itself as the object for further queries.
        pPropertyInfo[0].pProperty = this;
        pPropertyInfo[0].dwFields |= (uint)enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_PROP;
      }
      if ((dwFields & (uint)enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_TYPE) != 0)
      {
        pPropertyInfo[0].bstrType = FVariable.TypeName;
        pPropertyInfo[0].dwFields |= (uint)enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_TYPE;
      }

      return VSConstants.S_OK;
    }

    public int GetReference(out IDebugReference2 ppReference)
    {
      DebugLog.Trace(new Object[0]);
      ppReference = null;
      return VSConstants.E_NOTIMPL;
    }

    public int GetSize(out uint pSize)
    {
      DebugLog.Trace(new Object[0]);
      pSize = 0;
      return VSConstants.E_NOTIMPL;
    }

    public int SetValueAsReference(IDebugReference2[] rgpArgs, uint dwArgCount, IDebugReference2 pValue, uint dwTimeout)
    {
      DebugLog.Trace(new Object[0]);
      return VSConstants.E_NOTIMPL;
    }

    /// <summary>
    /// dwRadix and dwTimeout are only traced; the text is passed to the debugger as given.
    /// </summary>
    public int SetValueAsString(string pszValue, uint dwRadix, uint dwTimeout)
    {
      DebugLog.Trace(new Object[] { pszValue, dwRadix, dwTimeout });

      IDebuggerService debugger = ServiceManager.Debugger;
      DebugVariable variable = debugger.GetVariable(FName, FStackFrame);
      // A name the debugger cannot resolve in this frame is reported as a value that cannot be
      // set, and nothing is written.
      if (variable == null)
        return VsDebugConstants.E_SETVALUE_VALUE_CANNOT_BE_SET;
      debugger.SetVariable(variable, FStackFrame, pszValue);
      // Re-reading means a later VALUE request returns what the debugger now holds, which may
      // differ from pszValue after conversion.
      FVariable =  debugger.GetVariable(FName, FStackFrame);

      return VSConstants.S_OK;
    }

    #endregion

    #region Fields And Properties

    private IStackFrame FStackFrame;
    private string FName;
    private DebugVariable FVariable;
    private List<MyDebugProperty> FChildren;
    private MyDebugProperty FParent;
    private List<DEBUG_PROPERTY_INFO> FPropertyInfos = new List<DEBUG_PROPERTY_INFO>();
    #endregion
  }

  /// <summary>
  /// Frame-info list exposed as IEnumDebugFrameInfo2 through EnumBase.
  /// </summary>
  internal class MyFrameInfoEnum : EnumBase<FRAMEINFO, IEnumDebugFrameInfo2>, IEnumDebugFrameInfo2
  {
    #region Constructors And Destructors

    public MyFrameInfoEnum(IList<FRAMEINFO> infoArray): base(infoArray)
    {
    }

    #endregion
  }

  internal class MyEnumDebugThread : EnumBase<IDebugThread2, IEnumDebugThreads2>, IEnumDebugThreads2
  {
    #region Constructors And Destructors

    public MyEnumDebugThread(IList<IDebugThread2> threads): base(threads)
    {}

    #endregion
  }

  /// <summary>
  /// Uses GenericEnum rather than EnumBase as its base for DEBUG_PROPERTY_INFO items.
  /// </summary>
  internal class MyEnumPropertyInfo : GenericEnum<DEBUG_PROPERTY_INFO, IEnumDebugPropertyInfo2>, IEnumDebugPropertyInfo2
  {
    #region Constructors And Destructors

    public MyEnumPropertyInfo(IList<DEBUG_PROPERTY_INFO> infoArray): base(infoArray)
    {
    }

    #endregion
  }
}
