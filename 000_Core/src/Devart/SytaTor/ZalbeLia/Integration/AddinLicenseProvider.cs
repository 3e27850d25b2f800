using System;
using System.ComponentModel;

namespace Devart.SytaTor.ZalbeLia.Integration
{
    /// <summary>
    /// The add-in's licence provider, named by the [LicenseProvider] attribute of its option group,
    /// page and provider. No licence store is part of this tree: it grants no licence, so
    /// LicenseManager.Validate refuses every class that asks it.
    /// </summary>
    public class AddinLicenseProvider : LicenseProvider
    {
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            if (allowExceptions)
                throw instance == null ? new LicenseException(type) : new LicenseException(type, instance);
            return null;
        }
    }
}
