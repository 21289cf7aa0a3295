using SollaRo.SitecoreProject.VSIP.ProductInfo;
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.ServiceModel;

namespace SollaRo.SitecoreProject.VSIP.ProductInfo {
	[SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", MessageId = "service", Justification = "Microsoft training for these mundane issues")]
	[SuppressMessage("Microsoft.Usage", "CA1816:CallGCSuppressFinalizeCorrectly", MessageId = "service", Justification = "VSIP Convention")]
	[SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly", Justification = "CLient method does not throw errors when calling Dispose() manually")]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[ServiceContract(Namespace = "http://www.melmeto.com/Services", ConfigurationName = "ProductInfo.ProductInfoSoap")]
	public interface ProductInfoSoap {
		[OperationContract(Action = "http://www.melmeto.com/Services/CheckVersion", ReplyAction = "*")]
		CheckVersionResponse CheckVersion(CheckVersionRequest request);

		[OperationContract(Action = "http://www.melmeto.com/Services/ValidateLicense", ReplyAction = "*")]
		ValidateLicenseResponse ValidateLicense(ValidateLicenseRequest request);

		[OperationContract(Action = "http://www.melmeto.com/Services/ValidateMultiLicense", ReplyAction = "*")]
		ValidateMultiLicenseResponse ValidateMultiLicense(ValidateMultiLicenseRequest request);

		[OperationContract(Action = "http://www.melmeto.com/Services/LogMessages", ReplyAction = "*")]
		LogMessagesResponse LogMessages(LogMessagesRequest request);

		[OperationContract(Action = "http://www.melmeto.com/Services/StoreProductTelemetry", ReplyAction = "*")]
		StoreProductTelemetryResponse StoreProductTelemetry(StoreProductTelemetryRequest request);
	}
}
