using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using SollaRo.SitecoreCommon.Data;
using SollaRo.SitecoreCommon.Data.Fields;
using SollaRo.SitecoreCommon.Data.Items;
using SollaRo.SitecoreProject.Tasks.ReportGenerator.Support;

namespace SollaRo.SitecoreProject.Tasks.ReportGenerator.Engine
{
    public static partial class ReportGeneratorUtilities
    {

        /// <summary>
        /// Maps an item id to its path for every caller in the process. GetItemPath fills it,
        /// including fallback entries whose value is just the id string, and only ClearCaches
        /// removes entries.
        /// </summary>
        internal static Dictionary<Guid, string> PathCache = new Dictionary<Guid, string>();


        /// <summary>
        /// Creates the icon file path.
        /// </summary>
        /// <param name="support">The support.</param>
        /// <param name="parsedItem">The parsed item.</param>
        /// <param name="large">if set to <c>true</c> [large].</param>
        /// <returns></returns>
        public static string CreateIconFilePath(IReportGeneratorSupport support, SitecoreDeployInfo parsedItem, bool large)
        {

            string iconPath = parsedItem.ParsedItem.Fields["__icon"];
            if (!string.IsNullOrEmpty(iconPath) && support.Client != null)
            {

                string ssDir = Path.Combine(support.ReportDirectoryName, ReportGeneratorConstants.SCREENSHOT_DIRECTORY);
                if (!Directory.Exists(ssDir))
                {
                    Directory.CreateDirectory(ssDir);
                }

                // The file name is the icon's base name plus the LARGE_ICON or SMALL_ICON suffix.
                // Large and small copies of one icon therefore get separate files, and
                // DownloadIconFile can skip any file that already exists.
                string outFileName = Path.GetFileNameWithoutExtension(iconPath) +
                                        (large ? ReportGeneratorConstants.LARGE_ICON : ReportGeneratorConstants.SMALL_ICON);
                string outputFilePath = Path.Combine(ssDir, outFileName);

                try
                {

                    // This URL is relative to the server root; DownloadIconFile puts the scheme
                    // and host in front of it.
                    string iconUrl = "/temp/iconcache/" + iconPath;

                    ReportGeneratorUtilities.DownloadIconFile(support, large, outputFilePath, iconUrl);

                    // The link holds only the file name, not the screenshot folder, unlike the
                    // link CreateThumbnailFilePath returns.
                    return string.Format(@"file:///{0}", outFileName);
                }
                catch (Exception)
                {

                    return string.Empty;
                }

            }

            return null;
        }



        /// <summary>
        /// Creates the thumbnail file path.
        /// </summary>
        /// <param name="support">The support.</param>
        /// <param name="parsedItem">The parsed item.</param>
        /// <param name="imageAltTag">The image alt tag.</param>
        /// <returns></returns>
        public static string CreateThumbnailFilePath(IReportGeneratorSupport support, SitecoreDeployInfo parsedItem, out string imageAltTag)
        {

            // The Media field is expected to be XML whose root carries a mediaid attribute. If
            // parsing fails or the attribute is missing, the exception is caught and the method
            // returns null.
            string fileContent = parsedItem.ParsedItem.Fields["Media"];
            imageAltTag = "";
            if (!string.IsNullOrEmpty(fileContent))
            {
                string strGuid;
                try
                {
                    strGuid = XDocument.Parse(fileContent).Root.Attribute("mediaid").Value;
                }
                catch (Exception)
                {

                    return null;
                }
                Guid ssGuid;
                // A mediaid that is not a GUID skips this block and also ends in null.
                if (Guid.TryParse(strGuid, out ssGuid))
                {
                    string imgDir = Path.Combine(support.ReportDirectoryName, ReportGeneratorConstants.SCREENSHOT_DIRECTORY);
                    if (!Directory.Exists(imgDir))
                    {
                        Directory.CreateDirectory(imgDir);
                    }
                    // This relative path is used only for the returned link; the extension is
                    // appended once the media item has been read.
                    string ssFile = "/" + ReportGeneratorConstants.SCREENSHOT_DIRECTORY + "/" + parsedItem.Item.ItemId.ToString();

                    try
                    {

                        // The media item is fetched from the same database named in the parsed
                        // item's "database" property.
                        string ssPath = parsedItem.ParsedItem.Properties["database"];
                        // The server returns the media item as bytes. These are decoded as UTF-8
                        // and parsed by Factory.GetItem. Its Blob field holds the file content in
                        // base64, Alt supplies the alt text, and Extension the file suffix.
                        byte[] blobItem1 = TdsClientFactory.InvokeWithRetry<byte[]>(support.Client,
                                                              s => support.Client.GetItem(s, ssPath, support.SitecoreConnectorAccessGuid,
                                                              ssGuid.ToString()));
                        IItem ssItem = Factory.GetItem(ASCIIEncoding.UTF8.GetString(blobItem1));
                        var b64 = ssItem.Fields["Blob"];
                        imageAltTag = ssItem.Fields["Alt"];
                        var ext = ssItem.Fields["Extension"];

                        byte[] bytes = Convert.FromBase64String(b64);


                        // With Extension "jpg", the link path becomes
                        // "/<SCREENSHOT_DIRECTORY>/<item id>.jpg".
                        ssFile += "." + ext;
                        // Path.GetFileName drops the leading folder, so the file lands in imgDir.
                        // FileMode.Create overwrites an existing file of the same name.
                        using (FileStream f = File.Open(Path.Combine(imgDir, Path.GetFileName(ssFile)), FileMode.Create))
                        {
                            f.Write(bytes, 0, bytes.Length);
                        }

                        return string.Format(@"file:///{0}", ssFile);

                    }
                    catch (Exception)
                    {

                        // Any failure in fetching, decoding or writing returns an empty string.
                        // imageAltTag keeps the Alt value if the failure came after it was read.
                        return string.Empty;
                    }


                }

            }
            return null;
        }


        /// <summary>
        /// Downloads the icon file.
        /// </summary>
        /// <param name="support">The support.</param>
        /// <param name="large">if set to <c>true</c> [large].</param>
        /// <param name="outputFilePath">The output file path.</param>
        /// <param name="iconUrl">The icon URL.</param>
        private static void DownloadIconFile(IReportGeneratorSupport support, bool large, string outputFilePath, string iconUrl)
        {
            // An existing file is reused as is, so an icon saved on an earlier run is never
            // downloaded again.
            if (File.Exists(outputFilePath))
            {
                return;
            }

            string rootUrl = support.Client.Endpoint.Address.Uri.AbsoluteUri;
            rootUrl = rootUrl.Substring(0, rootUrl.Length - support.Client.Endpoint.Address.Uri.AbsolutePath.Length);

            var wr = (HttpWebRequest)WebRequest.Create(rootUrl + iconUrl);
            // The request authenticates with the credentials of the account the process runs
            // under.
            wr.Credentials = CredentialCache.DefaultNetworkCredentials;

            using (var webReponse = (HttpWebResponse) wr.GetResponse())
            {
                using (Stream stream = webReponse.GetResponseStream())
                {
                    // The response is decoded as a bitmap. Large icons are redrawn at 24 by 24
                    // pixels with bicubic interpolation, and small ones keep their size. Both are
                    // saved as PNG whatever the source format was.
                    using (var bmp = new Bitmap(stream))
                    if (large)
                    {
                        using (var resized = new Bitmap(24, 24))
                        {
                            using (Graphics graph = Graphics.FromImage(resized))
                            {
                                graph.InterpolationMode = InterpolationMode.HighQualityBicubic;
                                graph.DrawImage(bmp, 0, 0, 24, 24);
                            }

                            resized.Save(outputFilePath, ImageFormat.Png);
                        }
                    }
                    else
                    {
                        bmp.Save(outputFilePath, ImageFormat.Png);
                    }

                }
            }


        }

      

        /// <summary>
        /// Gets the field value.
        /// </summary>
        /// <param name="parsedItem">The parsed item.</param>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="language">The language.</param>
        /// <returns></returns>
        public static string GetFieldValue(SitecoreDeployInfo parsedItem, string fieldName, string language = "en")
        {
            // Returns null when GetField finds no matching field.
            Field field = GetField(parsedItem, fieldName, language);
            return field != null ? field.Value : null;
        }


        /// <summary>
        /// Gets the field.
        /// </summary>
        /// <param name="parsedItem">The parsed item.</param>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="language">The language.</param>
        /// <returns></returns>
        public static Field GetField(SitecoreDeployInfo parsedItem, string fieldName, string language = "en")
        {
            // GetField first looks only at fields with the given name. A field with no language is
            // returned at once, and so is a field in the given language with no version. Otherwise
            // the highest version wins. Because the tracked version starts at 0, versions of 0 or
            // below are never picked. For example, "en" versions 1, 3 and 2 yield version 3. If
            // nothing matches, the result is null.
            int version = 0;

            Field result = null;
            foreach (Field field in parsedItem.ParsedItem.Fields.Where(f => f.Name == fieldName))
            {
                if (string.IsNullOrEmpty(field.Language))
                {
                    return field;
                }
                if (field.Language == language)
                {
                    if (!field.Version.HasValue)
                    {
                        return field;
                    }
                    if (field.Version.Value > version)
                    {
                        result = field;
                        version = field.Version.Value;
                    }

                }
            }
            return result;
        }

        /// <summary>
        /// Parses the sitecore date time.
        /// </summary>
        /// <param name="sitecoreDateTime">The sitecore date time.</param>
        /// <returns></returns>
        public static DateTime ParseSitecoreDateTime(string sitecoreDateTime)
        {
            // The input has the form yyyyMMddTHHmmss with an optional trailing Z. The substrings
            // rebuild it as yyyy-MM-ddTHH:mm:ss; the day substring is three characters long so
            // that it carries the T along.
            DateTime result;
            bool zuluTime = false;

            try
            {
                if (string.IsNullOrEmpty(sitecoreDateTime))
                {
                    return DateTime.MinValue;
                }

                // The Z is never copied into the rebuilt string, so the parsed value has no kind.
                // ToLocalTime treats such a value as UTC and converts it to local time.
                if (sitecoreDateTime.EndsWith("Z"))
                {
                    zuluTime = true;
                }

                // Input shorter than 15 characters makes Substring throw. The empty catch then
                // leads to DateTime.MinValue, the same value returned for empty input or a failed
                // parse.
                sitecoreDateTime = sitecoreDateTime.Substring(0, 4) + "-" + //year
                                   sitecoreDateTime.Substring(4, 2) + "-" + //month
                                   sitecoreDateTime.Substring(6, 3) + //day
                                   sitecoreDateTime.Substring(9, 2) + ":" + //hour
                                   sitecoreDateTime.Substring(11, 2) + ":" + //minute
                                   sitecoreDateTime.Substring(13, 2); //second 

                // TryParse uses the current culture's parsing rules on the rebuilt ISO-like
                // string.
                if (DateTime.TryParse(sitecoreDateTime, out result))
                {
                    if (zuluTime)
                    {
                        result = result.ToLocalTime();
                    }

                    return result;
                }

            }
            catch (Exception)
            {
            }

            return DateTime.MinValue;

        }


        /// <summary>
        /// Gets the item path.
        /// </summary>
        /// <param name="support">The support.</param>
        /// <param name="database">The database.</param>
        /// <param name="itemId">The item id.</param>
        /// <returns>System.String.</returns>
        public static string GetItemPath(IReportGeneratorSupport support, string database, Guid itemId)
        {
            // Lookups go in this order: items parsed in this run, then the static cache, then the
            // server.
            if (support.ParsedSitecoreItems.ContainsKey(itemId))
            {
                return support.ParsedSitecoreItems[itemId].ParsedItem.Path;
            }

            if (PathCache.ContainsKey(itemId))
            {
                return PathCache[itemId];
            }

            // Without a client, the id string stands in as the path and is cached, so later calls
            // return it without checking again.
            if (support.Client == null)
            {
                PathCache[itemId] = itemId.ToString();
                return PathCache[itemId];
            }

            try
            {
                string result = TdsClientFactory.InvokeWithRetry<string>(support.Client,
                    s => support.Client.GetItemPath(database, support.SitecoreConnectorAccessGuid, itemId));
                // Null or empty results are returned but not cached, so a later call for the same
                // id asks the server again.
                if (!string.IsNullOrEmpty(result))
                {
                    PathCache[itemId] = result;

                }


                return result;
            }
            catch (Exception ex)
            {

                // After an error, the id string is cached as the path, so this id is not requested
                // again until ClearCaches runs.
                support.Log.LogWarning("Error getting item path: {0}", ex.Message);
                PathCache[itemId] = itemId.ToString();
                return PathCache[itemId];
            }
        }


        /// <summary>
        /// Splits the multi list string.
        /// </summary>
        /// <param name="multiListString">The multi list string.</param>
        /// <returns>IEnumerable{System.Guid}.</returns>
        public static IEnumerable<Guid> SplitMultiListString(string multiListString)
        {
            if (!string.IsNullOrEmpty(multiListString))
            {
                // The input is split on '|' with empty pieces dropped, and tokens that do not
                // parse as a GUID are skipped silently. For example, "{A}|x||{B}" yields A then B.
                // The method is an iterator, so this only runs when the result is enumerated.
                foreach (string guidString in multiListString.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    Guid guid;
                    if (Guid.TryParse(guidString, out guid))
                    {
                        yield return guid;
                    }
                }
            }
        }


        /// <summary>
        /// Gets the parsed item.
        /// </summary>
        /// <param name="support">The support.</param>
        /// <param name="itemId">The item id.</param>
        /// <param name="database">The database.</param>
        /// <returns>IItem.</returns>
        public static IItem GetParsedItem(IReportGeneratorSupport support, Guid itemId, string database)
        {
            // Returns null when the item is neither parsed locally nor fetchable: no client, an
            // empty response, or an exception, which is logged as a warning.
            if (support.ParsedSitecoreItems.ContainsKey(itemId))
            {
                return support.ParsedSitecoreItems[itemId].ParsedItem;
            }

            if (support.Client == null)
            {
                return null;
            }

            try
            {
                byte[] parsedItemData = TdsClientFactory.InvokeWithRetry<byte[]>(support.Client,
                    s => support.Client.GetItem(s, database, support.SitecoreConnectorAccessGuid, itemId.ToString()));
                if (parsedItemData == null || parsedItemData.Length == 0)
                {
                    return null;
                }
                return Factory.GetItem(ASCIIEncoding.UTF8.GetString(parsedItemData));
            }
            catch (Exception ex)
            {
                support.Log.LogWarning("Error getting item path: {0}", ex.Message);
                return null;
            }
        }


        /// <summary>
        /// Gets the base template array.
        /// </summary>
        /// <param name="parsedItem">The parsed item.</param>
        /// <returns>IEnumerable{System.Guid}.</returns>
        public static IEnumerable<Guid> GetBaseTemplateArray(SitecoreDeployInfo parsedItem)
        {
            // A missing field becomes an empty string, so the result is an empty sequence.
            string baseTemplateStr = parsedItem.ParsedItem.Fields["__base template"];
            if (baseTemplateStr == null)
            {
                baseTemplateStr = string.Empty;
            }

            return SplitMultiListString(baseTemplateStr);
        }


        /// <summary>
        /// Extracts the renderings.
        /// </summary>
        /// <param name="support">The support.</param>
        /// <param name="parsedItem">The parsed item.</param>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns>IEnumerable{System.Guid}.</returns>
        public static IEnumerable<Guid> ExtractRenderings(IReportGeneratorSupport support, SitecoreDeployInfo parsedItem, string fieldName)
        {
            var result = new List<Guid>();
            // LANGUAGE_WILDCARD is passed as the language, so GetField matches a field with no
            // language or one whose language equals that constant.
            string renderingXml = GetFieldValue(parsedItem, fieldName, ReportGeneratorConstants.LANGUAGE_WILDCARD);
            if (!string.IsNullOrEmpty(renderingXml))
            {
                try
                {
                    // Only the first "d" element under the root is read; any others are ignored.
                    // Its "l" attribute is added first, then each "r" child's "id" in document
                    // order.
                    var el = XDocument.Parse(renderingXml).Root.Element("d");
                    if (el != null)
                    {

                        var attData = el.Attribute("l");
                        if (attData != null)
                        {
                            // Guid.Parse throws on a malformed value. The catch below logs it, and
                            // any ids added before the failure stay in the result.
                            result.Add(Guid.Parse(attData.Value));
                        }

                        foreach (XElement device in el.Elements("r"))
                        {
                            var att = device.Attribute("id");
                            if (att != null)
                            {
                                result.Add(Guid.Parse(att.Value));
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    support.Log.LogWarning("Error processing {0} on item: {1}", ex.Message, parsedItem.ParsedItem.Path);
                }
            }

            return result;

        }





        /// <summary>
        /// Clears the caches.
        /// </summary>
        public static void ClearCaches()
        {
            // Only PathCache is emptied; downloaded image files and support.ParsedSitecoreItems
            // are not touched.
            PathCache.Clear();
        }








    }
}
