using System;
using System.Web.Services;
using System.Web.Services.Protocols;
using SollaRo.Razl.Service.Data;
using SollaRo.Razl.Service.Models;

namespace SollaRo.Razl.Service.Tests
{
    /// <summary>SOAP client of the Razl web service, in the form a generated client has.</summary>
    [WebServiceBinding(Name = "RazlServiceSoap", Namespace = Ns)]
    public class RazlClient : SoapHttpClientProtocol
    {
        private const string Ns = "http://razl.example/";

        public RazlClient(string url)
        {
            Url = url;
        }

        [SoapDocumentMethod(Ns + "Version", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public VersionInfo Version(Guid accessGuid) => (VersionInfo)Invoke("Version", new object[] { accessGuid })[0];

        [SoapDocumentMethod(Ns + "GetServerInformation", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public ServerInformation GetServerInformation(Guid accessGuid) => (ServerInformation)Invoke("GetServerInformation", new object[] { accessGuid })[0];

        [SoapDocumentMethod(Ns + "GetSitecoreDatabases", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public DatabaseInfo[] GetSitecoreDatabases(Guid accessGuid) => (DatabaseInfo[])Invoke("GetSitecoreDatabases", new object[] { accessGuid })[0];

        [SoapDocumentMethod(Ns + "GetSitecoreItems", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public ItemProperties[] GetSitecoreItems(Guid accessGuid, string database, Guid parentId) => (ItemProperties[])Invoke("GetSitecoreItems", new object[] { accessGuid, database, parentId })[0];

        [SoapDocumentMethod(Ns + "GetItemProperties", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public ItemProperties GetItemProperties(Guid accessGuid, string database, Guid itemId) => (ItemProperties)Invoke("GetItemProperties", new object[] { accessGuid, database, itemId })[0];

        [SoapDocumentMethod(Ns + "GetMultipleItemProperties", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public ItemProperties[] GetMultipleItemProperties(Guid accessGuid, string database, Guid[] itemIds) => (ItemProperties[])Invoke("GetMultipleItemProperties", new object[] { accessGuid, database, itemIds })[0];

        [SoapDocumentMethod(Ns + "GetItemDetails", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public ItemDetails GetItemDetails(Guid accessGuid, string database, Guid itemId) => (ItemDetails)Invoke("GetItemDetails", new object[] { accessGuid, database, itemId })[0];

        [SoapDocumentMethod(Ns + "GetMultipleItemDetails", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public ItemDetailsEx[] GetMultipleItemDetails(Guid accessGuid, string database, Guid[] itemIds) => (ItemDetailsEx[])Invoke("GetMultipleItemDetails", new object[] { accessGuid, database, itemIds })[0];

        [SoapDocumentMethod(Ns + "SetItemDetails", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public void SetItemDetails(Guid accessGuid, string database, Guid itemId, ItemDetails itemDetails) => Invoke("SetItemDetails", new object[] { accessGuid, database, itemId, itemDetails });

        [SoapDocumentMethod(Ns + "SetMultipleItemDetails", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public void SetMultipleItemDetails(Guid accessGuid, string database, ItemDetailsEx[] itemsDetails) => Invoke("SetMultipleItemDetails", new object[] { accessGuid, database, itemsDetails });

        [SoapDocumentMethod(Ns + "GetItemPathIds", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public Guid[] GetItemPathIds(Guid accessGuid, string database, Guid itemId) => (Guid[])Invoke("GetItemPathIds", new object[] { accessGuid, database, itemId })[0];

        [SoapDocumentMethod(Ns + "SetField", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public void SetField(Guid accessGuid, string database, Guid itemId, Guid fieldId, string languageId, int? versionNum, FieldData fieldData) => Invoke("SetField", new object[] { accessGuid, database, itemId, fieldId, languageId, versionNum, fieldData });

        [SoapDocumentMethod(Ns + "SetFields", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public void SetFields(Guid accessGuid, string database, Guid itemId, string languageId, int? versionNum, FieldData[] fields) => Invoke("SetFields", new object[] { accessGuid, database, itemId, languageId, versionNum, fields });

        [SoapDocumentMethod(Ns + "GetField", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public FieldData GetField(Guid accessGuid, string database, Guid itemId, Guid fieldId, string languageId, int? versionNum) => (FieldData)Invoke("GetField", new object[] { accessGuid, database, itemId, fieldId, languageId, versionNum })[0];

        [SoapDocumentMethod(Ns + "GetFields", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public FieldData[] GetFields(Guid accessGuid, string database, Guid itemId, string languageId, int? versionNum) => (FieldData[])Invoke("GetFields", new object[] { accessGuid, database, itemId, languageId, versionNum })[0];

        [SoapDocumentMethod(Ns + "GetReferencedItems", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public ItemProperties[] GetReferencedItems(Guid accessGuid, string database, Guid itemId) => (ItemProperties[])Invoke("GetReferencedItems", new object[] { accessGuid, database, itemId })[0];

        [SoapDocumentMethod(Ns + "GetReferredItems", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public ItemProperties[] GetReferredItems(Guid accessGuid, string database, Guid itemId) => (ItemProperties[])Invoke("GetReferredItems", new object[] { accessGuid, database, itemId })[0];

        [SoapDocumentMethod(Ns + "MoveItem", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public void MoveItem(Guid accessGuid, string database, Guid itemId, Guid newParentId) => Invoke("MoveItem", new object[] { accessGuid, database, itemId, newParentId });

        [SoapDocumentMethod(Ns + "RemoveItem", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public void RemoveItem(Guid accessGuid, string database, Guid itemId, bool recycle) => Invoke("RemoveItem", new object[] { accessGuid, database, itemId, recycle });

        [SoapDocumentMethod(Ns + "ChangeTemplate", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public void ChangeTemplate(Guid accessGuid, string database, Guid itemId, Guid newTemplateId) => Invoke("ChangeTemplate", new object[] { accessGuid, database, itemId, newTemplateId });

        [SoapDocumentMethod(Ns + "GetHistory", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public string GetHistory(Guid accessGuid, string database, int period, DateTime to, DateTime? from) => (string)Invoke("GetHistory", new object[] { accessGuid, database, period, to, from })[0];
    }
}
