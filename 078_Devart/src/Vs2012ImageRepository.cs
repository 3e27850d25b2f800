/*
 * Maps image names to resource names. When the flag set at construction is on, the directory and
 * extension are dropped and ".2012.png" is added, for example "img/open.bmp" becomes
 * "open.2012.png". When the flag is off, the name is returned unchanged.
 */
using System.IO;
using Microsoft.VisualStudio.Shell.Interop;
using Devart.Shell.Utils;
using Devart.Shell;
using Devart.Common;
using System.Windows.Forms;
using System.Resources;
using Devart.Shell.Vs;

internal class Vs2012ImageRepository : ImageRepository
{
	private bool isVs2012Enabled;

	public bool IsVs2012Enabled
	{
		get
		{
			return isVs2012Enabled;
		}
		private set
		{
			this.isVs2012Enabled = value;
		}
	}

	public Vs2012ImageRepository(bool isVs2012Enabled)
	{
		IsVs2012Enabled = isVs2012Enabled;
	}

	protected override string GetResourceName(string name)
	{
		string resourceName;

		if (this.IsVs2012Enabled)
		{
			resourceName = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}.2012.png", Path.GetFileNameWithoutExtension(name));
		}
		else
		{
			resourceName = name;
		}
		return resourceName;
	}
}
