using System;
using System.ComponentModel;

namespace Devart.SytaTor.Licensing
{
    /// <summary>
    /// The studio's licence provider, named by the [LicenseProvider] attribute of the result grid's
    /// filter and converter. No licence store is part of this tree: it grants no licence, so
    /// LicenseManager.Validate refuses every class that asks it.
    /// </summary>
    public class SytaTorProvider : LicenseProvider
    {
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            if (allowExceptions)
                throw instance == null ? new LicenseException(type) : new LicenseException(type, instance);
            return null;
        }
    }
}
