/*
 * Draws the data source's templates as UML shapes on a diagram, each shape listing the template's
 * own fields, with a curved connector from each template to every base template it has.
 * Construction installs a resolver for the diagram library's assemblies, builds the view and sets
 * the license; the Load event then wires node events, builds the command bars and tools;
 * LoadDiagram must then be called, after DataSource is set, to fill the document.
 * AddTemplatesToDiagram, LinkShapes and LayoutShapes run as one pass behind a shared static
 * loading form. Clicking a shape runs FocusOnShape, which marks each shape's ShapeTag state and
 * restyles the whole layer from those states.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using System.Windows.Forms;
using System.Reflection;

using Nevron.Dom;
using Nevron.Collections;
using Nevron.UI.WinForm;
using Nevron.UI.WinForm.Controls;

using Nevron;
using Nevron.Diagram;
using Nevron.Diagram.Filters;
using Nevron.Diagram.WinForm;
using Nevron.Diagram.WinForm.Commands;
using Nevron.Diagram.DataStructures;
using Nevron.Diagram.Layout;

using SollaRo.SitecoreCommon.Data;
using SollaRo.SitecoreCommon.Data.Items;
using SollaRo.SitecoreCommon.Diagrammer.Commands;
using SollaRo.SitecoreCommon.Diagrammer.Windows.Forms;
using SollaRo.SitecoreCommon.Diagrammer.Windows.Forms.Controls;
using SollaRo.SitecoreCommon.Diagrammer.Diagnostics;

namespace SollaRo.SitecoreCommon.Diagrammer
{
	internal class TemplateDiagram : UserControl
	{
		#region Fields
		private System.ComponentModel.IContainer components = null;
		private Nevron.Diagram.NDrawingDocument document;
		private Nevron.Diagram.WinForm.NDrawingView view;
		private Nevron.Diagram.WinForm.NPanAndZoomControl panZoom;
		private Nevron.Diagram.WinForm.Commands.NDiagramCommandBarsManager commandBarsManager;
		#endregion

		#region Private Members
        /// <summary>
        /// Read when the document tag, the toolbars builder and the license status bar panel are
        /// created, so it must be set before Load and LoadDiagram run.
        /// </summary>
        bool IsFullVersion { get; set; }
		
		/// <summary>
		/// Static so the static LinkShapes and LayoutShapes can report progress; it is only
		/// assigned inside AddTemplatesToDiagram, so those methods expect to run within that call.
		/// </summary>
		static LoadingForm _loading;
		#endregion

		#region Construction, Initialization, Loading

		public TemplateDiagram(bool isFullVersion)
            : this(isFullVersion, null)
		{
		}
        public TemplateDiagram(bool isFullVersion, object diagramData)
        {
            // Registered before InitializeComponent so the handler is already in place when the
            // designer code first creates the diagram library's types.
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            
            InitializeComponent();
			LoadLicense();

            IsFullVersion = isFullVersion;
            // Kept only to be handed back in ShapeEventArgs when a template shape is
            // double-clicked.
            DiagramData = diagramData;

            Load += new EventHandler(TemplateDiagram_Load);
		}

        /// <summary>
        /// Serves only assemblies whose name begins with "Nevron.", loading them from the folder of
        /// the executing assembly; for "Nevron.Diagram, Version=…" the name before the first comma
        /// gives &lt;that folder&gt;\Nevron.Diagram.dll. Returning null for anything else leaves
        /// that request unresolved by this handler.
        /// </summary>
        Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            if (args.Name.StartsWith("Nevron."))
            {
                var assemblyDirectory = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                var assemblyName = args.Name.Split(',')[0];
                var assemblyPath = Path.Combine(assemblyDirectory, assemblyName) + ".dll";

                return Assembly.LoadFile(assemblyPath);
            }
            else
            {
                return null;
            }
        }

		void LoadLicense()
		{
			NLicense license = new NLicense("00000000-0000-0000-0000-000000000000");

			NLicenseManager.Instance.SetLicense(license);
			// Set after SetLicense, keeping the license that was just applied.
			NLicenseManager.Instance.LockLicense = true;
		}

        void TemplateDiagram_Load(object sender, EventArgs e)
		{
			// Setup runs between BeginInit and EndInit so the document takes the property changes
			// below as one batch.
			document.BeginInit();
            // Turned off here as it is on each template shape, whose UniqueId is set to the
            // template ID in CreateShapeForTemplate.
            document.ActiveLayer.AutoGenerateUniqueNames = false;

			view.GlobalVisibility.ShowPorts = false;

			WireEvents();
			
			SetupCommands();
			SetupTools();

            // Without a data source there is nothing to draw, so the control stays hidden;
            // LoadDiagram makes the same check and returns early.
            if (DataSource == null)
            {
                this.Visible = false;
            }

            document.EndInit();
        }

        /// <summary>
        /// Call after Load; the order matters because the filtered status bar panel reads
        /// document.Tag when created, and UpdateStatusBar, run at the end of AddTemplatesToDiagram,
        /// finds that panel by name, so the tag must exist before the status bar, and the status
        /// bar before the templates.
        /// </summary>
        public void LoadDiagram()
        {
            using (new ConsoleStopwatch("LoadDiagram"))
            {
                if (DataSource == null) return;

                document.BeginInit();

                // document tag
                var tag = new DrawingDocumentTag(DataSource.Templates, PreFilter, IsFullVersion);
                // Only the tag's TemplatesWorkingSet, built from all templates and PreFilter, is
                // drawn, not DataSource.Templates directly.
                document.Tag = tag;

                // add status bar
                AddStatusBar();

                // add templates
                AddTemplatesToDiagram(tag.TemplatesWorkingSet, document, StatusBar);

                document.EndInit();
            }
        }
		#endregion
        #region StatusBar
        /// <summary>
        /// Created with the control but attached to the view and command bars manager only in
        /// AddStatusBar.
        /// </summary>
        NDiagramStatusBar StatusBar = new NDiagramStatusBar();

        void AddStatusBar()
        {
            // Each call adds the three custom panels and adds the status bar to Controls.
            StatusBar.View = view;
            commandBarsManager.StatusBar = StatusBar;

            // remove stuff we don't need
            StatusBar.Panels.Remove(StatusBar.MeasurementUnitPanel);
            StatusBar.Panels.Remove(StatusBar.ControlPanel);
            StatusBar.Panels.Remove(StatusBar.ShiftPanel);
            
            // source
            var sourcePanel = new SourceStatusBarPanel(DataSource);
            StatusBar.Panels.Add(sourcePanel);

            // filtered
            var filteredPanel = new FilteredStatusBarPanel((DrawingDocumentTag)document.Tag);
            StatusBar.Panels.Add(filteredPanel);
            
            // license
            var licensePanel = new LicensedStatusBarPanel(IsFullVersion);
            StatusBar.Panels.Add(licensePanel);

            Controls.Add(StatusBar);
        }
        #endregion
        #region Event Wiring
        void WireEvents()
        {
            using (new ConsoleStopwatch("WireEvents"))
            {
                view.MouseClick += new MouseEventHandler(view_MouseClick);

                // These handlers take document nodes, so clicks on shapes and connectors reach
                // FocusOnShape through NodeMouseUp rather than the view's MouseClick.
                document.EventSinkService.NodeMouseUp += new NodeMouseEventHandler(EventSinkService_NodeMouseUp);
                document.EventSinkService.NodeKeyDown += new NodeKeyEventHandler(EventSinkService_NodeKeyDown);
                document.EventSinkService.NodeKeyUp += new NodeKeyEventHandler(EventSinkService_NodeKeyUp);
                document.EventSinkService.NodeRemoved += new ChildNodeEventHandler(EventSinkService_NodeRemoved);
                document.EventSinkService.Disconnected += new ConnectionEventHandler(EventSinkService_Disconnected);
                document.EventSinkService.NodeDoubleClick += new NodeViewEventHandler(EventSinkService_NodeDoubleClick);
            }
        }
        #endregion
        #region Command Setup
        void SetupCommands()
        {
            using (new ConsoleStopwatch("SetupCommands"))
            {
                // Redrawing of the parent is held off while commands and builders are replaced;
                // EndUpdate with true redraws once after Recreate.
                NControlHelper.BeginUpdate(commandBarsManager.ParentControl);

                commandBarsManager.AllowCustomize = false;

                // Registered with the commander before Recreate so the toolbar and context menu
                // builders can place them.
                commandBarsManager.Commander.Commands.Add(new HighlightBasesCommand());
                commandBarsManager.Commander.Commands.Add(new HighlightDerivingCommand());
                commandBarsManager.Commander.Commands.Add(new FilterCommand());
                commandBarsManager.Commander.Commands.Add(new HelpCommand());

                commandBarsManager.ToolbarsBuilder = new ToolbarsBuilder(IsFullVersion);
                // With no main menu builder, Recreate builds no main menu; only toolbars and the
                // context menu are built.
                commandBarsManager.MainMenuBuilder = null;
                commandBarsManager.ContextMenuBuilder = new ContextMenuBuilder();

                commandBarsManager.Recreate();

                NControlHelper.EndUpdate(commandBarsManager.ParentControl, true);
            }
        }
        #endregion
        #region Tools Setup
        void SetupTools()
        {
            using (new ConsoleStopwatch("SetupTools"))
            {
                panZoom.MasterView = view;
                // The pan and zoom control stays linked to the view but hidden until shown by a
                // command.
                panZoom.Visible = false;

                NMoveTool moveTool = (NMoveTool)view.Controller.Tools.GetToolByName(NDWFR.ToolMove);
                // Turning off duplication keeps a move with the move tool from creating a copy of
                // a template shape.
                moveTool.AllowDuplication = false;
            }
        }
        #endregion

        #region Loading and Formatting
        /// <summary>
        /// Replaces everything on the active layer with one shape per template, then connectors,
        /// layout and a status bar refresh. The loading form is sized from the number of templates
        /// plus the total number of base IDs: three templates with 2, 1 and 0 bases give 3 and 3.
        /// </summary>
        internal static void AddTemplatesToDiagram(IEnumerable<TemplateItem> templates, NDrawingDocument document, NStatusBar statusBar)
        {
            // show loading
            using (var loading = _loading = new LoadingForm(templates.Count(), templates.Sum(t => t.BaseTemplateIds.Count)))
            {
                loading.Show();

                using (new ConsoleStopwatch("Adding templates to diagram"))
                {
                    var activeLayer = document.ActiveLayer;
                    // A document with no active layer gets a new layer, which is made active by
                    // its UniqueId so the code below always has a layer to fill.
                    if (activeLayer == null)
                    {
                        activeLayer = new NLayer();
                        document.Layers.AddChild(activeLayer);
                        document.ActiveLayerUniqueId = activeLayer.UniqueId;
                    }

                    document.BeginUpdate();
                    // Clears the previous diagram so a reload replaces shapes instead of adding to
                    // them.
                    document.ActiveLayer.RemoveAllChildren();

                    var linkableShapes = new HashSet<NShape>();
                    foreach (var template in templates)
                    {
                        if (template == null) continue;

                        loading.UpdatePosition(string.Format("Adding {0}", template.Name));
                        var shape = CreateShapeForTemplate(template);

                        // Every template shape is kept for linking, so a base with no bases of
                        // its own is still found; LinkShapes both starts from and looks up bases
                        // within this set.
                        if (shape != null)
                        {
                            linkableShapes.Add(shape);
                        }

                        activeLayer.AddChild(shape);

                        var umlShape = shape as NUmlShape;
                        if (umlShape != null)
                        {
                            umlShape.BeginUpdate();

                            // Caption for the member section that holds one row per field.
                            umlShape.Properties.Name = "Fields";
                            foreach (var section in template.Sections)
                            {
                                // Only each section's own fields are listed, so a template shows
                                // what it defines itself, not what it inherits.
                                foreach (var field in section.OwnFields)
                                {
                                    // A field with no "type" property gets an empty type string;
                                    // every field is shown as public.
                                    var property = new NUmlProperty(MemberVisibility.Public, field.Properties["type"] ?? "", field.Name, false, false);

                                    umlShape.Properties.AddChild(property);
                                }
                            }

                            umlShape.EndUpdate();
                        }
                    }

                    // Connectors need all shapes to be on the layer first, so linking waits until
                    // every template is added.
                    LinkShapes(activeLayer, linkableShapes);

                    LayoutShapes(document);

                    UpdateStatusBar(document, statusBar);

                    document.EndUpdate();
                }
            }
        }

        /// <summary>
        /// Returns null for a null template; AddTemplatesToDiagram already skips null templates
        /// before calling.
        /// </summary>
        static NShape CreateShapeForTemplate(TemplateItem templateItem)
        {
            if (templateItem == null) return null;

            var shape = new NUmlShape();
            shape.AutoGenerateUniqueNames = false;
            // The template ID becomes the shape's UniqueId.
            shape.UniqueId = templateItem.ID;

            shape.MemberFormatStyle = MemberFormatStyle.DisplayBothIconAndDisplayName;
            shape.Name = templateItem.Name;
            shape.Text = templateItem.Name;

            // Starting from all abilities and removing some leaves the shape selectable and
            // movable but not editable, draggable, droppable, reparentable, rotatable by 90
            // degrees or mirrorable, and without the tool context menu.
            var protection = new NAbilities(AbilitiesMask.AllAbilities);
            protection.Difference(AbilitiesMask.MoveReparent);
            protection.Difference(AbilitiesMask.Edit);
            protection.Difference(AbilitiesMask.Drag);
            protection.Difference(AbilitiesMask.Drop);
            protection.Difference(AbilitiesMask.ToolContextMenu);
            protection.Difference(AbilitiesMask.TransformRotate90);
            protection.Difference(AbilitiesMask.TransformMirrorVertical);
            protection.Difference(AbilitiesMask.TransformMirrorHorizontal);

            shape.Protection = protection;

            // FocusOnShape, StyleShapes, LinkShapes and the double-click handler all cast Tag to
            // ShapeTag, so every shape on the layer must carry one.
            shape.Tag = new ShapeTag(templateItem);

            return shape;
        }

        /// <summary>
        /// For each base ID of each linkable shape, the base shape is looked up in the same set by
        /// template ID; when none matches, no connector is drawn for that base. The connector runs
        /// from the derived shape to the base shape, which is the direction FocusOnShape reads as
        /// successors being bases.
        /// </summary>
        static void LinkShapes(NLayer activeLayer, HashSet<NShape> linkableShapes)
        {
            using (new ConsoleStopwatch("Adding template relationships"))
            {
                foreach (var shape in linkableShapes)
                {
                    var template = ((ShapeTag)shape.Tag).DataSource;
                    if (template == null) continue;

                    foreach (var baseId in template.BaseTemplateIds)
                    {
                        var baseShape = linkableShapes.FirstOrDefault(s => ((ShapeTag)s.Tag).DataSource.ID == baseId);
                        if (baseShape != null)
                        {
                            _loading.UpdatePosition(string.Format("Linking {0} and {1}", shape.Name, baseShape.Name));

                            var edge = new NRoutableConnector(RoutableConnectorType.DynamicCurve);
                            
                            NStyle.SetStartArrowheadStyle(edge, Styles.ConnectorStartStyle);
                            NStyle.SetEndArrowheadStyle(edge, Styles.ConnectorEndStyle);
                            
                            // The connector is added to the layer before its ends are set.
                            activeLayer.AddChild(edge);

                            edge.FromShape = shape;
                            edge.ToShape = baseShape;
                            // An empty ShapeTag gives connectors a State for FocusOnShape and
                            // StyleShapes to read.
                            edge.Tag = new ShapeTag();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps each shape's ShapeTag state to a stroke style. Connectors only have Base, Derived
        /// and Default cases, so a connector in the Selected state keeps its previous stroke.
        /// </summary>
        internal static void StyleShapes(NDrawingDocument document)
        {
            using (new ConsoleStopwatch("StyleShapes"))
            {
                var shapes = document.ActiveLayer.Children(NFilters.TypeNShape);
                foreach (NShape shape in shapes)
                {
                    // Connectors are tested first because they use line styles, not shape stroke
                    // styles, and the continue skips the shape switch.
                    if (shape is NRoutableConnector)
                    {
                        var connstate = ((ShapeTag)shape.Tag).State;
                        switch (connstate)
                        {
                            case ShapeSelectedState.Base:
                                shape.Style.StrokeStyle = Styles.EdgeBaseLineStyle;
                                break;
                            case ShapeSelectedState.Derived:
                                shape.Style.StrokeStyle = Styles.EdgeDerivedLineStyle;
                                break;
                            case ShapeSelectedState.Default:
                                shape.Style.StrokeStyle = Styles.EdgeDefaultLineStyle;
                                break;
                        }

                        continue;
                    }

                    switch (((ShapeTag)shape.Tag).State)
                    {
                        case ShapeSelectedState.Base:
                            shape.Style.StrokeStyle = Styles.ShapeBaseStrokeStyle;
                            break;
                        case ShapeSelectedState.Derived:
                            shape.Style.StrokeStyle = Styles.ShapeDerivedStrokeStyle;
                            break;
                        case ShapeSelectedState.Default:
                            shape.Style.StrokeStyle = Styles.ShapeDefaultStrokeStyle;
                            break;
                        case ShapeSelectedState.Selected:
                            shape.Style.StrokeStyle = Styles.ShapeSelectedStrokeStyle;
                            break;
                    }
                }

                // One refresh after all styles change, rather than one per shape.
                document.SmartRefreshAllViews();
            }
        }

        internal static void LayoutShapes(NDrawingDocument document)
        {
            // Reports through the static loading form, so this expects to run inside
            // AddTemplatesToDiagram.
            _loading.UpdatePosition("Placing shapes");

            using (new ConsoleStopwatch("LayoutShapes"))
            {
                // Only 2D shapes, the templates, are placed by the layout.
                var shapes = document.ActiveLayer.Children(NFilters.Shape2D);
               
                // setup the layout context
                NLayoutContext context = new NLayoutContext();
                context.GraphAdapter = new NShapeGraphAdapter();
                context.BodyAdapter = new NShapeBodyAdapter(document);
                context.BodyContainerAdapter = new NDrawingBodyContainerAdapter(document);

                // create a layout module and execute the layout on the specified shapes
                NOrthogonalGraphLayout layout = new NOrthogonalGraphLayout();
                layout.Compact = true;
                layout.MultiThreaded = true;

                // Grid cells are sized to the largest shape, so cells fit every template.
                layout.GridCellSizeMode = GridCellSizeMode.LargestShape;

                layout.Layout(shapes, context);

                // Resizes the drawing to the laid-out shapes.
                document.SizeToContent();
            }
        }

        /// <summary>
        /// Builds a graph from the clicked shape and marks its bases, its derived templates and the
        /// connectors between them, then restyles the document. For a click on A, where A derives
        /// from B and B from C, the bases are B, the connector A to B and the connector B to C; C
        /// itself is not marked, since only successors one step away become base shapes.
        /// </summary>
        internal static void FocusOnShape(NDrawingDocument document, NShape shape)
        {
            // find successors and derived
            var builder = new NGraphBuilder(new NShapeGraphAdapter(), new NGraphPartFactory());

            NObjectGraphPartMap map;
            builder.BuildGraph(shape, out map);

            var bases = new NNodeList();
            var derived = new NNodeList();

            switch (shape.ShapeType)
            {
                case ShapeType.Shape2D:
                    var vertex = map.GetPartFromObject(shape) as NGraphVertex;
                    if (vertex != null)
                    {
                        // Successors are the shapes this one's outgoing connectors reach, which
                        // LinkShapes makes the base templates.
                        bases.AddRangeNoDuplicates(GetShapesList(vertex.SuccessorVertices, map));

                        foreach (NGraphVertex v in vertex.SuccessorVertices)
                        {
                            bases.AddRangeNoDuplicates(GetShapesList(v.OutgoingEdges, map));
                        }

                        bases.AddRangeNoDuplicates(GetShapesList(vertex.OutgoingEdges, map));

                        // The derived side mirrors the base side: predecessors, their incoming
                        // connectors and this shape's incoming connectors.
                        derived.AddRangeNoDuplicates(GetShapesList(vertex.PredecessorVertices, map));

                        foreach (NGraphVertex v in vertex.PredecessorVertices)
                        {
                            derived.AddRangeNoDuplicates(GetShapesList(v.IncomingEdges, map));
                        }

                        derived.AddRangeNoDuplicates(GetShapesList(vertex.IncomingEdges, map));
                    }
                    break;
                // Clicking a connector marks the base template at its end as Base and the derived
                // template at its start as Derived.
                case ShapeType.Shape1D:
                    NGraphEdge edge = map.GetPartFromObject(shape) as NGraphEdge;
                    if (edge != null)
                    {
                        bases.AddNoDuplicates((NShape)map.GetObjectFromPart(edge.ToVertex));
                        derived.AddNoDuplicates((NShape)map.GetObjectFromPart(edge.FromVertex));
                    }
                    break;
            }

            // Every shape is reset first so marks from a previous click don't remain.
            foreach (NShape s in document.ActiveLayer.Children(NFilters.TypeNShape))
            {
                ((ShapeTag)s.Tag).State = ShapeSelectedState.Default;
            }

            ((ShapeTag)shape.Tag).State = ShapeSelectedState.Selected;

            // Bases are marked after Selected and Derived after bases, so in a cycle where one
            // shape lands in more than one list, the later mark wins.
            foreach (NShape s in bases)
            {
                ((ShapeTag)s.Tag).State = ShapeSelectedState.Base;
            }

            foreach (NShape s in derived)
            {
                ((ShapeTag)s.Tag).State = ShapeSelectedState.Derived;
            }

            // Restyles the document that owns the shape, not the document argument.
            StyleShapes((NDrawingDocument)shape.Document);
        }

        static void UpdateStatusBar(NDrawingDocument document, NStatusBar statusBar)
        {
            var tag = document.Tag as DrawingDocumentTag;
            // Does nothing without a DrawingDocumentTag or when the status bar has no panel under
            // the filtered panel's name.
            if (tag != null && statusBar.Panels[FilteredStatusBarPanel.NAME] != null)
            {
                var panel = statusBar.Panels[FilteredStatusBarPanel.NAME] as FilteredStatusBarPanel;
                if (panel != null)
                {
                    panel.Refresh(tag);
                }
            }
        }

        /// <summary>
        /// Maps graph edges back to the connector shapes they were built from, keeping their order.
        /// </summary>
        static NNodeList GetShapesList(NGraphEdgeList edges, NObjectGraphPartMap map)
        {
            var list = new NNodeList();
            for (int i = 0, count = edges.Count; i < count; i++)
			{
                list.Add((NShape)map.GetObjectFromPart(edges[i])); 
			}
			return list;
        }

        /// <summary>
        /// Same as the edge overload, for vertices, giving template shapes.
        /// </summary>
        static NNodeList GetShapesList(NGraphVertexList vertices, NObjectGraphPartMap map)
        {
            var list = new NNodeList();
            for (int i = 0, count = vertices.Count; i < count; i++)
            {
                list.Add((NShape)map.GetObjectFromPart(vertices[i]));
            }
            return list;
        }
        #endregion

        void view_MouseClick(object sender, MouseEventArgs e)
        {
        }

        void EventSinkService_NodeMouseUp(NNodeMouseEventArgs args)
        {
            // only care about NShapes (don't want to treat the layers or document as clicked shapes)
            if (args.Node == document) return;

            NShape shape = args.Node as NShape;
            if (shape == null) return;

            FocusOnShape(document, shape);
        }

        void EventSinkService_NodeKeyDown(NNodeKeyEventArgs args)
        {
             // The Enabled check stops repeated KeyDown events while Space is held from switching
             // the tools again.
             if (args.KeyCode == System.Windows.Forms.Keys.Space && !view.Controller.Tools.GetToolByName(NDWFR.ToolPan).Enabled)
             {
                 // While Space is held, the pan tool replaces the selector, so dragging moves the
                 // view rather than selecting.
                 view.Controller.Tools.EnableTools(NDWFR.ToolPan);
                 view.Controller.Tools.DisableTools(NDWFR.ToolSelector);
             }
        }

        void EventSinkService_NodeKeyUp(NNodeKeyEventArgs args)
        {
             // Releasing Space restores the selector only if the pan tool was switched on.
             if (args.KeyCode == System.Windows.Forms.Keys.Space && view.Controller.Tools.GetToolByName(NDWFR.ToolPan).Enabled)
             {
                 view.Controller.Tools.EnableTools(NDWFR.ToolSelector);
                 view.Controller.Tools.DisableTools(NDWFR.ToolPan);
             }
        }

        void EventSinkService_NodeRemoved(NChildNodeEventArgs args)
        {
        }

        void EventSinkService_Disconnected(NConnectionEventArgs args)
        {
        }

        void EventSinkService_NodeDoubleClick(NNodeViewEventArgs args)
        {
            // Only template shapes raise the event; double-clicks on connectors are ignored.
            var shape = args.Node as NUmlShape;
            if (shape != null)
            {
                var e = new ShapeEventArgs();
                e.Template = ((ShapeTag)shape.Tag).DataSource;
                // The value passed at construction goes back to the handler with the template.
                e.DiagramData = DiagramData;
                OnShapeDoubleClicked(e);
            }
        }

        #region Properties
        public object DiagramData { get; private set; }
        #endregion

        #region Events
        public delegate void ShapeDoubleClickedEventHandler(object sender, ShapeEventArgs e);
        public event ShapeDoubleClickedEventHandler ShapeDoubleClicked;

        protected virtual void OnShapeDoubleClicked(ShapeEventArgs e)
        {
            if (ShapeDoubleClicked != null)
            {
                ShapeDoubleClicked(this, e);
            }
        }
        #endregion

        /// <summary>
        /// Must be set before Load for the control to be visible, and before LoadDiagram for
        /// anything to be drawn.
        /// </summary>
        public ISitecoreDataSource DataSource { get; set; }
        /// <summary>
        /// Passed with all templates into the document tag, which builds the set of templates that
        /// is drawn.
        /// </summary>
        public IEnumerable<TemplateItem> PreFilter { get; set; }

        protected override void Dispose(bool disposing)
        {
            // The designer container is disposed and the assembly resolver is removed here.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            if (disposing)
            {
                AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            }
            
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Creates the document, the view that fills the control, the pan and zoom control and the
        /// command bars manager, and links them, restoring the document and view states from
        /// resources.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TemplateDiagram));
            this.document = new Nevron.Diagram.NDrawingDocument();
            this.view = new Nevron.Diagram.WinForm.NDrawingView();
            this.panZoom = new Nevron.Diagram.WinForm.NPanAndZoomControl();
            this.commandBarsManager = new Nevron.Diagram.WinForm.Commands.NDiagramCommandBarsManager();
            ((System.ComponentModel.ISupportInitialize)(this.commandBarsManager)).BeginInit();
            this.SuspendLayout();
            // 
            // document
            // 
            this.document.DesignTimeState = ((Nevron.Diagram.NBinaryState)(resources.GetObject("document.DesignTimeState")));
            // 
            // view
            // 
            this.view.AllowDrop = true;
            this.view.DesignTimeState = ((Nevron.Diagram.NBinaryState)(resources.GetObject("view.DesignTimeState")));
            this.view.Dock = System.Windows.Forms.DockStyle.Fill;
            this.view.Document = this.document;
            this.view.Location = new System.Drawing.Point(0, 0);
            this.view.Name = "view";
            this.view.Size = new System.Drawing.Size(800, 600);
            this.view.TabIndex = 0;
            this.view.Text = "nDrawingView1";
            // 
            // panZoom
            // 
            this.panZoom.LargeZoomChangeFactor = ((uint)(10u));
            this.panZoom.Location = new System.Drawing.Point(25, 50);
            this.panZoom.MasterView = this.view;
            this.panZoom.Name = "panZoom";
            this.panZoom.Size = new System.Drawing.Size(169, 100);
            this.panZoom.TabIndex = 2;
            this.panZoom.Text = "nPanAndZoomControl1";
            // 
            // commandBarsManager
            // 
            this.commandBarsManager.AutoRefresh = true;
            this.commandBarsManager.LibraryBrowser = null;
            this.commandBarsManager.PanAndZoomControl = this.panZoom;
            this.commandBarsManager.ParentControl = this;
            this.commandBarsManager.PropertyBrowser = null;
            this.commandBarsManager.RefreshInterval = 300;
            this.commandBarsManager.StatusBar = null;
            this.commandBarsManager.View = this.view;
            // 
            // TemplateDiagram
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panZoom);
            this.Controls.Add(this.view);
            this.Name = "TemplateDiagram";
            this.Size = new System.Drawing.Size(800, 600);
            ((System.ComponentModel.ISupportInitialize)(this.commandBarsManager)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
