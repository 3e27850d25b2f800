/*
 * Supplies property descriptions looked up by key in the assembly's string resources. The first
 * attribute constructed creates a shared ResourceManager if the resources are embedded.
 * Description swaps the key for the resource text on its first read.
 */
using System;
using System.Reflection;
using System.Resources;
using System.ComponentModel;

namespace Devart.Data.Magento
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Event)]
	internal class ResDescriptionAttribute : DescriptionAttribute
	{
		static ResourceManager strings;

		public ResDescriptionAttribute(string description) : base(description)
		{
			if (!managersCreated)
			{
				// Is need create manager
				Assembly currentAssembly = Assembly.GetExecutingAssembly();

				if (currentAssembly.GetManifestResourceInfo("Devart.Data.Magento.Strings.resources") != null)
				{
					strings = new ResourceManager("Devart.Data.Magento.Strings", currentAssembly);
				}

				managersCreated = true;
			}
		}


		public override string Description
		{
			get
			{
				if (!replaced)
				{
					replaced = true;
					string s = null;
					if ((s == null) && (strings != null))
					{
						s = strings.GetString(base.Description);
					}
					// With no resource manager or no entry for the key, the key itself stays as
					// the description.
					if (s != null)
					{
						DescriptionValue = s;
					}
				}
				return base.Description;
			}
		}

		static bool managersCreated = false;
		bool replaced = false;
	}
}
