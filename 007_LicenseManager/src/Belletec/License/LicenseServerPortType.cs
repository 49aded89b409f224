using System;
using System.ServiceModel;
using System.Xml.Serialization;
using System.ComponentModel;
using System.CodeDom.Compiler;
using System.Windows;

namespace LicenseManager.Belletec.License
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace = "http://license.vendor.example/soap/LicenseServer", ConfigurationName = "Belletec.License.LicenseServerPortType")]
    public interface LicenseServerPortType
    {
        [System.ServiceModel.OperationContractAttribute(Action = "http://license.vendor.example/LicenseServer.php/GetApplicationDongleLicense", ReplyAction = "*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(Style = System.ServiceModel.OperationFormatStyle.Rpc, Use = System.ServiceModel.OperationFormatUse.Encoded, SupportFaults = true)]
        GetApplicationDongleLicenseResponse GetApplicationDongleLicense(GetApplicationDongleLicenseRequest request);
    }
}
