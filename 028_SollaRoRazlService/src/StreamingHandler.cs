/*
 * HTTP handler that moves a field's blob between a client and a Sitecore database. ProcessRequest
 * reads every parameter from the query string and checks the access guid before any database
 * access. It then resolves database, item, field, version and language, and uploads when an upload
 * key is present or otherwise downloads. Upload buffers the whole request body in memory and
 * writes it inside an edit that is cancelled on failure. Download streams the blob to the response
 * in flushed chunks.
 */
using Sitecore.Configuration;
using Sitecore.Data;
using Sitecore.Data.Managers;
using Sitecore.SecurityModel;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Web;
using Version = Sitecore.Data.Version;

namespace SollaRo.Razl.Service
{
    public class StreamingHandler : IHttpHandler
    {
        /// <summary>
        /// Never assigned, so it stays false and ASP.NET creates a fresh handler instance for each
        /// request.
        /// </summary>
        public bool IsReusable { get; private set; }

        public void ProcessRequest(HttpContext context)
        {
            using (new ProxyDisablerFallback())
            using (new SecurityDisabler())
            {
                // access guid
                Utilities.TryParse(context.Request.QueryString["accessGuid"], out var accessGuid);
                Utilities.CheckAccessGuid(accessGuid);
                // database
                var database = Factory.GetDatabase(context.Request.QueryString["database"]);
                // item id
                if (ID.TryParse(context.Request.QueryString["itemId"], out var itemId) &&
                    // field id
                    ID.TryParse(context.Request.QueryString["fieldId"], out var fieldId) &&
                    database != null)
                {
                    // version number
                    var versionNumber = context.Request.QueryString["versionNumber"];
                    // A versionNumber of -1 selects the latest version; any other text goes
                    // through Version.Parse.
                    var version = versionNumber == "-1" ? Version.Latest : Version.Parse(versionNumber);
                    // language
                    var language = LanguageManager.GetLanguage(context.Request.QueryString["language"]);
                    // Upload is chosen by the mere presence of an upload key, whatever its value.
                    if (context.Request.QueryString.AllKeys.Any(x => x == "upload"))
                    {
                        // blob id
                        ID.TryParse(context.Request.QueryString["blobId"], out var blobId);
                        // upload
                        Upload(context.Request, database, itemId, fieldId, blobId, version, language);
                    }
                    else
                        // download
                        Download(context.Response, database, itemId, fieldId, version, language);
                }
            }
        }

        public static void WriteTo(Stream sourceStream, Stream targetStream)
        {
            // Copies in 64 KB (0x10000 byte) chunks until Read returns 0, so the source is
            // consumed to its end.
            var buffer = new byte[0x10000];
            int bytesRead;
            while ((bytesRead = sourceStream.Read(buffer, 0, buffer.Length)) != 0)
                targetStream.Write(buffer, 0, bytesRead);
        }

        protected void Upload(HttpRequest request,
            Database database, ID itemId, ID fieldId, ID blobId, Version version, Sitecore.Globalization.Language language)
        {
            string id = $"Razl - Item: {itemId} Field: {fieldId}";
            var requestStream = request.InputStream;
            // Polls every 100 ms, sleeping at least once, until the input stream length reaches
            // the declared Content-Length, so the copy below sees the full body.
            do
            {
                Thread.Sleep(100);
            } while (requestStream.Length < request.ContentLength);
            var buffer = new MemoryStream();
            WriteTo(requestStream, buffer);
            buffer.Position = 0;
            Sitecore.Diagnostics.Log.Info(id + request.ContentLength + "|" + requestStream.Length, this);
            // An empty body is passed on as a null stream rather than an empty one.
            if (buffer.Length == 0)
            {
                Sitecore.Diagnostics.Log.Info(id + " Stream length 0", this);
                buffer = null;
            }
            var item = database.GetItem(itemId, language, version);
            using (new SecurityDisabler())
            {
                item.Editing.BeginEdit();
                try
                {
                    var field = item.Fields[fieldId];
                    Sitecore.Diagnostics.Log.Info(id + " Setting blob", this);
                    // With no blobId the field's own SetBlobStream stores the data; otherwise the
                    // existing blob with that id is overwritten through ItemManager.
                    if (blobId.IsNull)
                    {
                        field.SetBlobStream(buffer);
                        Sitecore.Diagnostics.Log.Info(id + " New blob set", this);
                    }
                    else
                    {
                        ItemManager.SetBlobStream(buffer, blobId.Guid, database);
                        Sitecore.Diagnostics.Log.Info(id + " Old blob set", this);
                    }
                    item.Editing.EndEdit(false, false);
                }
                catch (Exception ex)
                {
                    Sitecore.Diagnostics.Log.Error("Error saving blob", ex, this);
                    item.Editing.CancelEdit();
                    throw;
                }
            }

        }

        protected void Download(HttpResponse response,
            Database database, ID itemId, ID fieldId, Version version, Sitecore.Globalization.Language language)
        {
            var item = database.GetItem(itemId, language, version);
            var field = item?.Fields[fieldId];
            // A missing item yields a null field through the null-conditional, so both cases
            // answer 404.
            if (field == null)
            {
                response.StatusCode = 404;
                return;
            }
            using (var blob = field.GetBlobStream())
            {
                response.BufferOutput = false;  // to prevent buffering since the content might be too large
                // A field without a blob advertises length 0 and, since CopyStream returns on null
                // input, sends only these headers.
                response.AddHeader("Content-Length", blob == null ? "0" : blob.Length.ToString());
                response.ContentType = "application/octet-stream";
                response.Headers.Remove("Content-Encoding");
                response.AddHeader("Content-Encoding", string.Empty);
                response.Flush();

                try
                {
                    CopyStream(blob, response.OutputStream, response);
                }
                catch (HttpException httpEx)
                {
                    Sitecore.Diagnostics.Log.Error("Razl", httpEx);
                }
            }
        }

        /// <summary>
        /// Writes 32 KB chunks and flushes after each, so with buffering off data leaves as it is
        /// read; a null stream on either side writes nothing.
        /// </summary>
        public static void CopyStream(Stream input, Stream output, HttpResponse response)
        {
            if (input == null || output == null) return;

            var buffer = new byte[32768];
            int read;

            while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                output.Write(buffer, 0, read);
                response.Flush();
            }
        }
    }
}
