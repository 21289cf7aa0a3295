/*
 * Writes a report file of the parsed deployment items held in the shared
 * CollectSitecoreItems.DeployInfoById dictionary. Execute pairs each item with the first item
 * handler, in priority order, that accepts it. It then sorts those pairs by handler priority and
 * each item's sort string, and builds a map from each base template id to the items that derive
 * from it. CreateReportFile streams the report: the single section handler writes the report
 * header, a header and footer each time the section name changes, and the closing footer, while
 * each item's own handler renders its entry. One ReportGeneratorSupport object carries the
 * connector client, logger, parsed items and template map to every handler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SollaRo.SitecoreProject.Tasks.ReportGenerator.Engine;
using SollaRo.SitecoreProject.Tasks.SitecoreConnector;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using SollaRo.SitecoreProject.VSIP.Utils;
using System.Diagnostics;

namespace SollaRo.SitecoreProject.Tasks
{
    public class GenerateItemReport : Task
    {
        public GenerateItemReport()
        {

        }

        public String ReportFileName { get; set; }

        public String ReportType { get; set; }

        public String SitecoreUrl { get; set; }

        public String SitecoreConnectorAccessGuid { get; set; }

        public String ReportSectionClass { get; set; }

        public String ProjectFile { get; set; }

        /// <summary>
        /// Pipe-separated field names that end up in FieldsToAlwaysInclude; empty entries between
        /// pipes are dropped.
        /// </summary>
        public String SelectedReportFields { get; set; }

        /// <summary>
        /// Passed on as text to TdsClientFactory; it is not parsed here.
        /// </summary>
        public String ConnectorTimeoutSeconds { get; set; }

        public override Boolean Execute()
        {
            // Runs before the early return, so the caches are reset even when no report is
            // written.
            ReportGeneratorUtilities.ClearCaches();

            // With no report file name the task succeeds without matching or writing anything.
            if (String.IsNullOrEmpty(ReportFileName))
            {
                return true;
            }

            // Only these handlers render entries; an item that none of them accepts never appears
            // in the report.
            var reportEntryHandlers = ItemReportHandlerManager.GetItemReportHandlers<IItemReportItemHandler>(ReportType);

            // there should be only one section handler
            var reportSectionHandler = ItemReportHandlerManager.GetItemReportHandlers<IItemReportSectionHandler>(ReportType).SingleOrDefault();
            // SingleOrDefault gives null when no section handler matches and throws when more than
            // one does, so exactly one must exist for the report type.
            if (reportSectionHandler == null)
            {
                Log.LogError("GIR_INVALID_REPORT_SECTION_HANDLER".GetResource(false), ReportType);
                return false;
            }

            // Matching and the template map both read CollectSitecoreItems.DeployInfoById, so it
            // must already hold the parsed items when this task runs.
            var processedItems = MatchItemsToHandler(CollectSitecoreItems.DeployInfoById.Values, reportEntryHandlers);
            var sortedItems = SortParsedItems(processedItems);
            var baseTemplates = GetBaseTemplateReferences(CollectSitecoreItems.DeployInfoById);

            CreateReportFile(sortedItems, reportSectionHandler, baseTemplates);
            return true;
        }

        private void CreateReportFile(IList<Tuple<SitecoreDeployInfo, IItemReportItemHandler>> processedItems,
            IItemReportSectionHandler reportSectionHandler, IDictionary<Guid, IList<Guid>> baseTemplates)
        {
            // Needed for connecting to the sitecore host
            TdsServiceSoapClient sitecoreClient = null;
            // Without a SitecoreUrl the client stays null, and handlers get no connection through
            // the support object.
            if (!String.IsNullOrEmpty(SitecoreUrl))
            {
                sitecoreClient = TdsClientFactory.CreateClient(SitecoreUrl, ConnectorTimeoutSeconds, Log, null);
            }
            var reportDirectoryPath = Path.GetDirectoryName(ReportFileName);


            var reportGeneratorSupport = new ReportGeneratorSupport();
            reportGeneratorSupport.Client = sitecoreClient;
            reportGeneratorSupport.ReportDirectoryName = reportDirectoryPath;
            reportGeneratorSupport.SitecoreConnectorAccessGuid = this.SitecoreConnectorAccessGuid;
            reportGeneratorSupport.ParsedSitecoreItems = CollectSitecoreItems.DeployInfoById;
            reportGeneratorSupport.BaseTemplateReferences = baseTemplates;
            reportGeneratorSupport.Log = this.Log;
            // For example, "Title|Text||Image" gives Title, Text and Image. A null setting gives
            // an empty array, so handlers never receive null.
            reportGeneratorSupport.FieldsToAlwaysInclude = SelectedReportFields != null ? SelectedReportFields.Split(new []
            {
                '|'
            }, StringSplitOptions.RemoveEmptyEntries) : Enumerable.Empty<string>().ToArray();

            IReportGeneratorSupport generatorInterface = reportGeneratorSupport;

            if (!String.IsNullOrEmpty(reportDirectoryPath) && !Directory.Exists(reportDirectoryPath))
            {
                Directory.CreateDirectory(reportDirectoryPath);
            }

            // Stays null until the first item, so the first item always opens a section.
            String currentSectionName = null;

            this.Log.LogMessage("GIR_BEGIN_REPORT_GENERATION".GetResource(false));
            var timer = new Stopwatch();
            timer.Start();

            // FileMode.Create replaces any earlier report at this path.
            using (var writer = new StreamWriter(File.Open(ReportFileName, FileMode.Create)))
            {
                reportSectionHandler.WriteReportHeader(generatorInterface, ReportFileName, ProjectFile, Path.GetFileNameWithoutExtension(ProjectFile), writer);

                Boolean firstSection = true;
                foreach (var item in processedItems)
                {
                    // Items are sorted by handler priority first, so one handler's items sit
                    // together and a section opens once for each run of equal section names; a
                    // later item that returns to an earlier name opens that section a second time.
                    if (currentSectionName != item.Item2.SectionName)
                    {
                        // The previous section is closed before the next header, except on the
                        // very first item, when no section is open yet.
                        if (!firstSection)
                        {
                            reportSectionHandler.WriteSectionFooter(generatorInterface, currentSectionName, writer);
                        }

                        reportSectionHandler.WriteSectionHeader(generatorInterface, item.Item2.SectionName, item.Item2.SectionDescription, writer);

                        currentSectionName = item.Item2.SectionName;
                        firstSection = false;
                    }

                    item.Item2.RenderReportEntry(generatorInterface, item.Item1, writer);
                }

                // Close off the report
                reportSectionHandler.WriteSectionFooter(generatorInterface, currentSectionName, writer);
                // With no items, the footer call above runs with a null section name and no header
                // before it.
                reportSectionHandler.WriteReportFooter(generatorInterface, writer);
            }
            timer.Stop();

            // Elapsed time covers only the writing of the file, not the matching and sorting done
            // in Execute.
            this.Log.LogMessage("GIR_END_REPORT_GENERATION".GetResource(), timer.ElapsedMilliseconds);
        }

        /// <summary>
        /// Inverts the base template field. An item A listing bases X and Y yields X → [A] and Y →
        /// [A], so handlers can find the items that derive from a given template.
        /// </summary>
        private IDictionary<Guid, IList<Guid>> GetBaseTemplateReferences(Dictionary<Guid, SitecoreDeployInfo> parsedSitecoreItems)
        {
            Dictionary<Guid, IList<Guid>> results = new Dictionary<Guid, IList<Guid>>();

            // Where, in the TDS file, did we include templates that refer to something
            foreach (var deployItem in parsedSitecoreItems.Values)
            {
                // Each item's base template field is read as a multi-list string; items that leave
                // it empty add nothing.
                var baseTemplateIds = deployItem.ParsedItem.Fields[FieldIDs.BaseTemplate];
                if (!String.IsNullOrEmpty(baseTemplateIds))
                {
                    foreach (var baseTemplateId in ReportGeneratorUtilities.SplitMultiListString(baseTemplateIds))
                    {
                        IList<Guid> childItems;
                        // A list is created the first time a base id is seen and shared by every
                        // later item naming it.
                        if (results.ContainsKey(baseTemplateId))
                        {
                            childItems = results[baseTemplateId];
                        }
                        else
                        {
                            childItems = new List<Guid>();
                            results[baseTemplateId] = childItems;
                        }

                        // An item that lists the same base template twice is added to its list
                        // twice.
                        childItems.Add(deployItem.Item.ItemId);
                    }
                }
            }

            return results;
        }

        private IList<Tuple<SitecoreDeployInfo, IItemReportItemHandler>> MatchItemsToHandler(IEnumerable<SitecoreDeployInfo> sitecoreItems, IEnumerable<IItemReportItemHandler> reportHandlers)
        {
            // The lowest priority value is tried first. OrderBy is stable, so handlers with equal
            // priority keep their given order.
            var sortedHandlers = reportHandlers.OrderBy(e => e.Priority).ToList();

            var processedItems = new List<Tuple<SitecoreDeployInfo, IItemReportItemHandler>>();
            foreach (var sitecoreItem in sitecoreItems)
            {
                foreach (var handler in sortedHandlers)
                {
                    if (handler.CanHandleItem(sitecoreItem))
                    {
                        processedItems.Add(new Tuple<SitecoreDeployInfo, IItemReportItemHandler>(sitecoreItem, handler));
                        // Only the first accepting handler is kept, so each item appears at most
                        // once in the report.
                        break;
                    }
                }
            }

            return processedItems;
        }

        private IList<Tuple<SitecoreDeployInfo, IItemReportItemHandler>> SortParsedItems(IList<Tuple<SitecoreDeployInfo, IItemReportItemHandler>> processedItems)
        {
            // The priority is padded to four digits so it sorts as text: priority 5 with sort
            // string "/a" gives "0005/a", which sorts before priority 10's "0010…", where unpadded
            // "5" would come after "10".
            var sortedProcessedItems = processedItems
                .OrderBy(e => $"{e.Item2.Priority:0000}{e.Item2.GetSortString(e.Item1)}")
                .ToList();

            return sortedProcessedItems;
        }
    }
}
