/*
 * Treats the attribute's description text as a resource key. On the first read of Description, it
 * looks that key up in the assembly's embedded string resources and, if a string is found,
 * replaces the stored text. Otherwise the key itself is returned. The resource manager is static,
 * so it is shared by all instances, and it is created by the first constructor call only when the
 * resource is present.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Resources;

namespace Devart.Data.MailChimp
{
    [AttributeUsage( AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Event)] 
    internal class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        public LocalizedDescriptionAttribute(string description)
            : base(description)
        {
            // The static flag makes the resource probe run once across all attribute instances,
            // not once per attribute.
            if (s_assemblyLoadingAttempted == false)
            {
                Assembly a = Assembly.GetExecutingAssembly();
                if (a.GetManifestResourceInfo("Devart.Data.MailChimp.Strings.resources") != null)
                    s_resources = new ResourceManager("Devart.Data.MailChimp.Strings", a);
                s_assemblyLoadingAttempted = true;
            }
        }

        #region Overrides

        public override string Description
        {
            get
            {
                // The per-instance flag means the lookup is attempted at most once for each
                // attribute, even when it finds nothing.
                if (s_replaced == false)
                {
                    s_replaced = true;

                    string val = null;
                    if (val == null && s_resources != null)
                        val = s_resources.GetString(base.Description, null);

                    // When the key has no resource entry, DescriptionValue keeps the key text and
                    // the base getter returns it unchanged.
                    if (val != null)
                        DescriptionValue = val;
                }

                return base.Description;
            }
        }

        #endregion Overrides

        #region Fields

        private static ResourceManager s_resources;
        private static bool s_assemblyLoadingAttempted = false;
        private bool s_replaced;
        #endregion Fields
    }
}
