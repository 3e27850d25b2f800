/*
 * Description attribute whose constructor argument is a resource key. The first instance checks
 * the executing assembly once for the Strings resource and caches a ResourceManager in static
 * fields. Each instance swaps its key for the localized text on the first read of Description, and
 * keeps the key when there is no resource or no entry.
 */
namespace Devart.Data.BigQuery
{
	using Devart.Common;
	using System;
	using System.ComponentModel;
	using System.Reflection;
	using System.Resources;

	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Event | AttributeTargets.Class)]
	internal class ResourceKeyAttribute : DescriptionAttribute
	{
		private bool descriptionLoaded = false;

        private static bool resourcesChecked = false;

		private static ResourceManager resourceManager = null;

		public override string Description
		{
			get
			{
				if (!this.descriptionLoaded)
				{
					// The flag is set before the lookup, so the lookup runs at most once per
					// instance even when it finds nothing.
					this.descriptionLoaded = true;
					string localized = null;
					if (string.IsNullOrEmpty(localized) && ResourceKeyAttribute.resourceManager != null)
					{
						localized = ResourceKeyAttribute.resourceManager.GetString(base.Description);
					}
					if (localized != null)
					{
						base.DescriptionValue = localized;
					}
				}
				return base.Description;
			}
		}

		public ResourceKeyAttribute(string key) : base(key)
		{
			if (!ResourceKeyAttribute.resourcesChecked)
			{
				Assembly executingAssembly = Assembly.GetExecutingAssembly();
				if (executingAssembly.GetManifestResourceInfo("Devart.Data.BigQuery.Strings.resources") != null)
				{
					ResourceKeyAttribute.resourceManager = new ResourceManager("Devart.Data.BigQuery.Strings", executingAssembly);
				}
				ResourceKeyAttribute.resourcesChecked = true;
			}
		}
	}
}
