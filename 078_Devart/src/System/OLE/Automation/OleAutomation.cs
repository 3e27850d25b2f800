/*
 * Declares .NET mirrors of the OLE Automation VARIANT, SAFEARRAYBOUND and SAFEARRAY structures,
 * each with an all-zero static Empty value. It also declares P/Invoke entry points into
 * oleaut32.dll for initializing and clearing variants and for creating, locking, accessing and
 * destroying safe arrays. Nothing here allocates or frees unmanaged memory: every function works
 * on raw IntPtr addresses.
 */
using System;
using System.Runtime.InteropServices;

namespace System.OLE.Automation
{
  internal struct VARIANT
  {
    public static VARIANT Empty;

    /// <summary>
    /// vt holds the VARTYPE tag, where 0 is VT_EMPTY. The value itself sits in the two ints after
    /// the three reserved shorts, so the sequential fields take 16 bytes.
    /// </summary>
    public short vt;
    public short reserved0;
    public short reserved1;
    public short reserved2;
    public int variant;
    public int hivariant;

    [DllImport("oleaut32.dll", EntryPoint = "VariantInit")]
    public static extern void VariantInit(IntPtr pVariant);

    /// <summary>
    /// Returns the HRESULT as an int, where 0 is S_OK.
    /// </summary>
    [DllImport("oleaut32.dll", EntryPoint = "VariantClear")]
    public static extern int VariantClear(IntPtr pVariant);

    static VARIANT()
    {
      Empty.vt = 0;
      Empty.reserved0 = 0;
      Empty.reserved1 = 0;
      Empty.reserved2 = 0;
      Empty.variant = 0;
      Empty.hivariant = 0;
    }
  }

  internal struct SAFEARRAYBOUND
  {
    public static SAFEARRAYBOUND Empty;

    /// <summary>
    /// One dimension of the array: for example, cElements 5 with lLbound 1 covers indices 1 through
    /// 5.
    /// </summary>
    public int cElements;
    public int lLbound;

    static SAFEARRAYBOUND()
    {
      Empty.cElements = 0;
      Empty.lLbound = 0;
    }
  }

  internal struct SAFEARRAY
  {
    public static SAFEARRAY Empty;

    public short cDims;
    public short fFeatures;
    public int cbElements;
    public int cLocks;
    public IntPtr pvData;
    public IntPtr rgsabound;

    /// <summary>
    /// psaBound must point at cDims consecutive SAFEARRAYBOUND values; the result is the new
    /// array's address, or IntPtr.Zero on failure.
    /// </summary>
    [DllImport("oleaut32.dll", EntryPoint = "SafeArrayCreate")]
    public static extern IntPtr SafeArrayCreate(short VariantType, int cDims, IntPtr psaBound);

    [DllImport("oleaut32.dll", EntryPoint = "SafeArrayDestroy")]
    public static extern int SafeArrayDestroy(IntPtr pSafeArray);

    [DllImport("oleaut32.dll", EntryPoint = "SafeArrayAllocData")]
    public static extern int SafeArrayAllocData(IntPtr pSafeArray);

    [DllImport("oleaut32.dll", EntryPoint = "SafeArrayDestroyData")]
    public static extern int SafeArrayDestroyData(IntPtr pSafeArray);

    /// <summary>
    /// Out pointers are declared as IntPtr[]: the caller passes a one-element array, and the native
    /// function writes the pointer into element 0.
    /// </summary>
    [DllImport("oleaut32.dll", EntryPoint = "SafeArrayCopy")]
    public static extern int SafeArrayCopy(IntPtr pSafeArray, IntPtr[] ppsaOut);

    [DllImport("oleaut32.dll", EntryPoint = "SafeArrayCopyData")]
    public static extern int SafeArrayCopyData(IntPtr psaSource, IntPtr psaTarget);

    /// <summary>
    /// Each successful SafeArrayAccessData locks the array and must be paired with
    /// SafeArrayUnaccessData; otherwise the lock count stays raised and SafeArrayDestroy fails.
    /// </summary>
    [DllImport("oleaut32.dll", EntryPoint = "SafeArrayAccessData")]
    public static extern int SafeArrayAccessData(IntPtr pSafeArray, IntPtr[] ppvData);

    [DllImport("oleaut32.dll", EntryPoint = "SafeArrayUnaccessData")]
    public static extern int SafeArrayUnaccessData(IntPtr pSafeArray);

    [DllImport("oleaut32.dll", EntryPoint = "SafeArrayPtrOfIndex")]
    public static extern int SafeArrayPtrOfIndex(IntPtr pSafeArray, IntPtr rgIndices, IntPtr[] ppvData);

    [DllImport("oleaut32.dll", EntryPoint = "SafeArrayPutElement")]
    public static extern int SafeArrayPutElement(IntPtr pSafeArray, IntPtr rgIndices, IntPtr pv);

    [DllImport("oleaut32.dll", EntryPoint = "SafeArrayAllocDescriptor")]
    public static extern int SafeArrayAllocDescriptor(int cDims, IntPtr[] ppsaOut);

    [DllImport("oleaut32.dll", EntryPoint = "SafeArrayAllocDescriptorEx")]
    public static extern int SafeArrayAllocDescriptorEx(short VariantType, int cDims, IntPtr[] ppsaOut);

    [DllImport("oleaut32.dll", EntryPoint = "SafeArrayDestroyDescriptor")]
    public static extern int SafeArrayDestroyDescriptor(IntPtr pSafeArray);

    [DllImport("oleaut32.dll", EntryPoint = "SafeArrayLock")]
    public static extern int SafeArrayLock(IntPtr pSafeArray);

    [DllImport("oleaut32.dll", EntryPoint = "SafeArrayUnlock")]
    public static extern int SafeArrayUnlock(IntPtr pSafeArray);

    [DllImport("oleaut32.dll", EntryPoint = "SafeArrayGetElemsize")]
    public static extern int SafeArrayGetElemsize(IntPtr pSafeArray);

    static SAFEARRAY()
    {
      Empty.cDims = 0;
      Empty.fFeatures = 0;
      Empty.cbElements = 0;
      Empty.cLocks = 0;
      Empty.pvData = IntPtr.Zero;
      Empty.rgsabound = IntPtr.Zero;
    }
  }
}
