using System;
using System.ComponentModel;

/// <summary>
/// The product's licence provider, named by the [LicenseProvider] attribute of the add-in's classes
/// (ZalbeLiaAddIn, ProductInfo, the grid plug-ins, the licence request model). The licence store and
/// activation server that grant a licence are not part of this tree: the provider grants none, so
/// LicenseManager.Validate refuses every class that asks it.
/// </summary>
public class ProductLicenseProvider : LicenseProvider
{
    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
    {
        if (allowExceptions)
            throw instance == null ? new LicenseException(type) : new LicenseException(type, instance);
        return null;
    }
}
