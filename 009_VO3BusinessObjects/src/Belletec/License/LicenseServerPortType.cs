namespace VO3.BusinessObjects.Belletec.License {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace = "http://license.vendor.example/soap/LicenseServer", ConfigurationName = "Belletec.License.LicenseServerPortType")]
    public interface LicenseServerPortType {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://license.vendor.example/LicenseServer.php/GetApplicationDongleLicense", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(Style=System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults=true, Use=System.ServiceModel.OperationFormatUse.Encoded)]
        GetApplicationDongleLicenseResponse GetApplicationDongleLicense(GetApplicationDongleLicenseRequest request);
    }
}
