/*
 * Stands in for the licence provider of the Xheo licensing library, which checked licences
 * against the maker's licence server. That server is not here, so this provider grants no
 * licence at all.
 */
using System;
using System.ComponentModel;

namespace Xheo.Licensing
{
	public class ExtendedLicenseProvider : LicenseProvider
	{
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
		{
			if (allowExceptions)
				throw new LicenseException(type, instance, "No licence is granted.");
			return null;
		}
	}
}
