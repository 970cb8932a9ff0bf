/*
 * Validates the licence when constructed and copies the organisation, user, serial number and type
 * from the licence key's XML into shared constants. A failed validation or a missing node throws
 * from the constructor, which Main treats as a failed licence check.
 */
using System;
using Xheo.Licensing;
using System.ComponentModel;
using System.Xml;
using Shared;

[LicenseProvider(typeof(ExtendedLicenseProvider))]
public class QuestionWriterLicense : Component 
{
    private License _license = null;

    public QuestionWriterLicense()
    {
        _license = LicenseManager.Validate(this.GetType(), this);
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(_license.LicenseKey);
        XmlNode licenseNode = doc.DocumentElement.SelectSingleNode("License");
        Constants.licenseOrganization = licenseNode.SelectSingleNode("Organization").InnerText;
        Constants.licenseUser = licenseNode.SelectSingleNode("User").InnerText;
        Constants.licenseSerialNumber = licenseNode.SelectSingleNode("SerialNumber").InnerText;
        Constants.licenseType = licenseNode.SelectSingleNode("Type").InnerText;
    }
}
