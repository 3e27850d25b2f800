/*
 * Wraps an IDataObject in a Visual Studio shell OleDataObject and unwraps it again.
 * ConvertToOleDataObject stores a pointer to the object's COM IUnknown under the custom
 * "CF_IDATAOBJECT" format. ConvertFromOleDataObject reads that pointer back, so it depends on
 * exactly the layout the first method writes.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Devart.Common;
using Devart.Shell;

#region DataObjectConverter

internal class DataObjectConverter : IDataObjectConverter
{
	static DataObjectConverter()
	{
		// Runs once per process; registering the same format name again yields the same id, which
		// is kept as a ushort.
		ClipboardFormatId =
			(ushort)UnsafeNativeMethods.RegisterClipboardFormat("CF_IDATAOBJECT");
	}

	public object ConvertToOleDataObject(object dataObject)
	{
		IDataObject data = dataObject as IDataObject;
		if (data == null)
			return null;

		Microsoft.VisualStudio.Shell.OleDataObject oleDataObject = new Microsoft.VisualStudio.Shell.OleDataObject(data);
		IntPtr iUnknown = Marshal.GetIUnknownForObject(dataObject);
		// The stored value is the address of an 8-byte unmanaged block, large enough for a 64-bit
		// pointer, that holds the IUnknown pointer.
		IntPtr IUnknown = Marshal.AllocHGlobal(8);
		Marshal.WriteIntPtr(IUnknown, iUnknown);
		oleDataObject.SetData("CF_IDATAOBJECT", IUnknown);
		return oleDataObject;
	}

	public object ConvertFromOleDataObject(object dataObject)
	{
		if (dataObject == null)
			return null;

		DataObject data = dataObject as DataObject;
		if (data == null || !data.GetDataPresent("CF_IDATAOBJECT"))
			return null;

		IntPtr IUnknown = (IntPtr)data.GetData("CF_IDATAOBJECT");
		// The value read from the data object is the block address, so one more read yields the
		// IUnknown pointer itself.
		IUnknown = Marshal.ReadIntPtr(IUnknown);
		IDataObject iDataObject = null;
		try
		{
			iDataObject = Marshal.GetObjectForIUnknown(IUnknown) as IDataObject;
		}
		catch (Exception e)
		{
			// If the pointer cannot be turned back into an object, the failure is traced and null
			// is returned.
			Trace.WriteLine("Exception : " + e.Message);
		}
		return iDataObject;
	}

	internal static readonly ushort ClipboardFormatId;
}

#endregion
