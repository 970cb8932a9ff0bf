/*
 * An empty component with the same licence provider attribute as QuestionWriterLicense.
 */
using Xheo.Licensing;
using System.ComponentModel;
using Shared;

[LicenseProvider(typeof(ExtendedLicenseProvider))]
public class MyLicensedComponent : Component
{
    public MyLicensedComponent()
    {
    }
}
