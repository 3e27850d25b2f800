/*
 * Option group with two persisted settings: whether a custom cache folder is used (off by default)
 * and that folder's path, which starts as null.
 */
using Devart.Shell.Common.OptionGroup;
using Devart.Shell;
using Devart.Shell.Utils;
using System.ComponentModel;

namespace Devart.SytaTor
{
	sealed class DataComparisonCommonOptionGroup : OptionGroup
	{
		public DataComparisonCommonOptionGroup()
			: base()
		{
		}

		[Persistent]
		[DefaultValue(false)]
		public bool UseCustomCacheFolder = false;

		[Persistent]
		public string CacheFolder = null;
	}
}
