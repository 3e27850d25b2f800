/*
 * Replaces a description with a localized string from the Strings resources when one is stored
 * under that text as its key, and otherwise keeps the text unchanged. The resource manager is
 * looked up on the first construction and shared by all instances.
 */
using System;
using System.Reflection;
using System.Resources;

namespace Devart.Data.Marketo
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Event)]
	internal class LocalizedDescriptionAttribute : System.ComponentModel.DescriptionAttribute
	{
		public LocalizedDescriptionAttribute(string description) : base(description)
		{
			if (!initialized)
			{
				Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
				if (assembly.GetManifestResourceInfo("Devart.Data.Marketo.Strings.resources") != null)
					resourceManager = new System.Resources.ResourceManager("Devart.Data.Marketo.Strings", assembly);
				initialized = true;
			}
		}

		public override string Description
		{
			get
			{
				// The lookup runs only on the first read for each instance, and later reads return
				// the stored result.
				if (!this.localized)
				{
					this.localized = true;
					string text = null;
					if (text == null && resourceManager != null)
						text = resourceManager.GetString(base.Description);
					if (text != null)
						base.DescriptionValue = text;
				}
				return base.Description;
			}
		}

		private bool localized;
		private static ResourceManager resourceManager;
		private static bool initialized = false;
	}
}
