using System;

namespace Devart.SytaTor.Vs {
internal sealed class ProductInfo : ProductInfoBase
{
	#region Singleton

	/// <summary>
	/// Instance throws until Initialize has run. Initialize replaces the existing instance on every
	/// call.
	/// </summary>
	private static ProductInfo instance;
	public static ProductInfo Instance {
		get {
			if (instance == null)
				throw new InvalidOperationException("The product info is not initialized.");
			return instance;
		}
	}

	internal static void Initialize(Version productVersion) {
		instance = new ProductInfo();
		instance.SetVersion(productVersion);
		string vsVersion;
		// Only majors 10, 11, 12, 14 and 15 are accepted; any other value throws. The instance is
		// already assigned by then, though.
		switch (productVersion.Major) {
			case 10: vsVersion = "Visual Studio 2010"; break;
			case 11: vsVersion = "Visual Studio 2012"; break;
			case 12: vsVersion = "Visual Studio 2013"; break;
			case 14: vsVersion = "Visual Studio 2015"; break;
			case 15: vsVersion = "Visual Studio 2017"; break;
			default: throw new InvalidOperationException("Unknown VS version.");
		}
		instance.SetCompanyProductName(String.Format("{0} , {1} extension", instance.CompanyProductName, vsVersion));
	}

	#endregion Singleton

	#region Constructor

	public ProductInfo()
		: base() {
	}

	#endregion Constructor
}
}
