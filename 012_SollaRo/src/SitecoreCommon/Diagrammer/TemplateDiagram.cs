/*
 * Shows templates as an interactive diagram inside a Windows Forms user control. The constructor
 * installs an assembly resolver and the Nevron licence, the Load handler wires document events,
 * commands and tools, and LoadDiagram fills the document from DataSource and PreFilter.
 * AddTemplatesToDiagram creates one UML box per template listing its fields, joins each template
 * to its bases with orthogonal connectors, runs an automatic layout and refreshes the filter
 * status panel. Releasing the mouse on a shape runs FocusOnShape, which walks the connector graph,
 * sets a state on every shape's ShapeTag and restyles the drawing through StyleShapes. LinkShapes
 * and LayoutShapes report progress through the static loading form that AddTemplatesToDiagram
 * opens, so they belong inside that call.
 */
using SollaRo.SitecoreCommon.Data;
using SollaRo.SitecoreCommon.Data.Items;
using SollaRo.SitecoreCommon.Diagrammer.Commands;
using SollaRo.SitecoreCommon.Diagrammer.Diagnostics;
using SollaRo.SitecoreCommon.Diagrammer.Windows.Forms;
using SollaRo.SitecoreCommon.Diagrammer.Windows.Forms.Controls;
using Nevron.Collections;
using Nevron.Diagram;
using Nevron.Diagram.Filters;
using Nevron.Diagram.WinForm;
using Nevron.Diagram.WinForm.Commands;
using Nevron.Dom;
using Nevron.Filters;
using Nevron.UI.WinForm;
using Nevron.UI.WinForm.Controls;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Reflection;


namespace SollaRo.SitecoreCommon.Diagrammer
{
  /// <summary>
  /// Every shape and connector added to the active layer carries a ShapeTag, and the handlers and
  /// styling methods cast Tag to it without checking, so anything new on that layer needs one too.
  /// </summary>
  internal class TemplateDiagram : UserControl
  {
    #region Designer Fields

    private System.ComponentModel.IContainer components = null;
    private NDrawingDocument document;
    private NDrawingView view;
    /// <summary>
    /// Created and attached by the designer code, then hidden in SetupTools while still being
    /// handed to the command bars manager.
    /// </summary>
    private NPanAndZoomControl panZoom;
    private NDiagramCommandBarsManager commandBarsManager;

    #endregion

    #region Constructors

    /// <summary>
    /// Chains to the two-argument constructor with no diagram data, so ShapeDoubleClicked events
    /// from this control carry a null DiagramData.
    /// </summary>
    public TemplateDiagram(bool isFullVersion)
      : this(isFullVersion, null)
    {
    }
    
    public TemplateDiagram(bool isFullVersion, object diagramData)
    {
      // The resolver is registered on the whole application domain before InitializeComponent
      // runs, so Nevron assemblies can be found beside this assembly when the designer code first
      // creates Nevron types.
      AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;

      this.InitializeComponent();

      // The licence is set before any data is loaded or the control is shown.
      this.LoadLicense();

      // The flag is read later by LoadDiagram for the document tag, by the licence status panel
      // and by the toolbar builder in SetupCommands.
      this.IsFullVersion = isFullVersion;      
      this.DiagramData = diagramData;

      // Event, command and tool wiring waits for the Load event; DataSource must be set by then,
      // or the control hides itself.
      this.Load += this.TemplateDiagram_Load;
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// Caller value passed back unchanged in every ShapeDoubleClicked event.
    /// </summary>
    public object DiagramData { get; private set; }
    /// <summary>
    /// Must be set before the control loads and before LoadDiagram; when it is null, LoadDiagram
    /// draws nothing and the Load handler hides the control.
    /// </summary>
    public ISitecoreDataSource DataSource { get; set; }
    /// <summary>
    /// Handed with all templates of the data source to DrawingDocumentTag, whose
    /// TemplatesWorkingSet is what gets drawn.
    /// </summary>
    public IEnumerable<TemplateItem> PreFilter { get; set; }

    #endregion

    #region Events and Handlers

    public delegate void ShapeDoubleClickedEventHandler(object sender, ShapeEventArgs e);
    
    /// <summary>
    /// ShapeEventArgs carries the double-clicked template and this control's DiagramData.
    /// </summary>
    public event ShapeDoubleClickedEventHandler ShapeDoubleClicked;

    #endregion
    
    #region Private Properties

    /// <summary>
    /// Static so the static helpers can report progress; each AddTemplatesToDiagram call assigns a
    /// new form and disposes it when the call ends.
    /// </summary>
    private static LoadingForm _loading;
    private bool IsFullVersion { get; set; }

    #endregion

    #region Public Methods

    /// <summary>
    /// One status bar per control, attached to the view and the command bars manager by
    /// AddStatusBar.
    /// </summary>
    Nevron.Diagram.WinForm.NDiagramStatusBar StatusBar = new NDiagramStatusBar();

    /// <summary>
    /// Loads the diagram
    /// </summary>
    public void LoadDiagram()
    {
      // The stopwatch is disposed on every exit, including the early return below.
      using (new ConsoleStopwatch("LoadDiagram"))
      {
        document.BeginInit();

        if (this.DataSource == null)
        {
          return;
        }

        // The tag works out the templates to draw from all templates, the pre-filter and the
        // version flag.
        var tag = new DrawingDocumentTag(
          this.DataSource.Templates, 
          this.PreFilter, 
          this.IsFullVersion);

        // Stored on the document so the filter panel and UpdateStatusBar can read it back.
        this.document.Tag = tag;
        
        // Must follow the tag assignment, because the filter panel is built from document.Tag.
        this.AddStatusBar();

        // The status bar is passed in so the filter panel can be refreshed once the shapes are in.
        AddTemplatesToDiagram(
          tag.TemplatesWorkingSet, 
          this.document, 
          this.StatusBar);

        this.document.EndInit();
      }
    }

    /// <summary>
    /// Runs on each LoadDiagram call, adding the three panels below and the status bar itself to
    /// Controls each time.
    /// </summary>
    private void AddStatusBar()
    {
      this.StatusBar.View = this.view;

      this.commandBarsManager.StatusBar = this.StatusBar;
      // The MeasurementUnit, Control and Shift panels are dropped from the defaults before the
      // source, filter and licence panels are added.
      this.StatusBar.Panels.Remove(this.StatusBar.MeasurementUnitPanel);
      this.StatusBar.Panels.Remove(this.StatusBar.ControlPanel);
      this.StatusBar.Panels.Remove(this.StatusBar.ShiftPanel);
      
      var sourcePanel = new SourceStatusBarPanel(this.DataSource);      
      this.StatusBar.Panels.Add(sourcePanel);

      // The as-cast yields null if the document tag is of another type.
      var filterPanel = new FilteredStatusBarPanel(this.document.Tag as DrawingDocumentTag);
      this.StatusBar.Panels.Add(filterPanel);

      var licensePanel = new LicensedStatusBarPanel(this.IsFullVersion);
      this.StatusBar.Panels.Add(licensePanel);

      this.Controls.Add(this.StatusBar);
    }

    /// <summary>
    /// Works in a fixed order inside one BeginUpdate/EndUpdate pair while the loading form is open:
    /// boxes first, then connectors between them, then layout, then the filter panel refresh.
    /// </summary>
    internal static void AddTemplatesToDiagram(
      IEnumerable<TemplateItem> templates, 
      NDrawingDocument document,
      NStatusBar statusBar)
    {
      // The progress total counts base template ids, not connectors actually drawn; for example,
      // three templates with 2, 1 and 0 bases give a total of 3.
      var totalBaseTemplates = templates.Sum(t => t.BaseTemplateIds.Count);

      // Kept in the static field so LinkShapes and LayoutShapes can update it.
      using (_loading = new LoadingForm(templates.Count(), totalBaseTemplates))
      {
        _loading.Show();

        using (new ConsoleStopwatch("Adding templates to diagram"))
        {
          // A document without an active layer gets a new one, made active by its unique id.
          var activeLayer = document.ActiveLayer;

          if (activeLayer == null)
          {
            activeLayer = new NLayer();
            document.Layers.AddChild(activeLayer);
            document.ActiveLayerUniqueId = activeLayer.UniqueId;
          }

          document.BeginUpdate();

          // Clears any earlier diagram, so a repeated load replaces the shapes instead of adding
          // to them.
          document.ActiveLayer.RemoveAllChildren();

          // Holds only shapes whose template has at least one base id; LinkShapes looks for both
          // ends of every connector in this set.
          var linkableShapes = new HashSet<NShape>();

          foreach (var item in templates)
          {
            if (item == null)
            {
              continue;
            }

            // One progress step per template.
            _loading.UpdatePosition($"Adding {item.Name}");

            var newShape = CreateShapeForTemplate(item);
            
            if (newShape != null)
            {
              linkableShapes.Add(newShape);
            }

            // The box is added to the layer first; its member list is then filled inside
            // BeginUpdate/EndUpdate.
            activeLayer.AddChild(newShape);

            // Always true here, since CreateShapeForTemplate returns an NUmlShape for every
            // non-null template.
            if (newShape is NUmlShape)
            {
              var umlShape = (NUmlShape)newShape;
              umlShape.BeginUpdate();
              umlShape.Properties.Name = "Fields";

              // Lists the OwnFields of every section, in section order.
              foreach (var section in item.Sections)
              {
                foreach (var fld in section.OwnFields)
                {
                  // The field's type property becomes the member's type text, or an empty string
                  // when the lookup gives null.
                  var text = fld.Properties["type"] ?? "";
                  // Default visibility, with both boolean flags false.
                  var prop = new NUmlProperty(default(global::Nevron.Diagram.MemberVisibility), text, fld.Name, false, false);
                  umlShape.Properties.AddChild(prop);
                }
              }

              umlShape.EndUpdate();
            }
          }

          // Connectors are added only after every box exists, so both ends can be found.
          LinkShapes(activeLayer, linkableShapes);

          // Layout follows linking so the connectors count as graph edges when shapes are placed.
          LayoutShapes(document);

          // Does nothing if the document tag or the filter panel is missing.
          UpdateStatusBar(document, statusBar);
                    
          document.EndUpdate();
        }
      }
    }

    /// <summary>
    /// Returns null for a null template; otherwise a box whose unique id is the template ID and
    /// whose name and text are the template name.
    /// </summary>
    private static NShape CreateShapeForTemplate(TemplateItem templateItem)
    {
      if (templateItem == null)
      {
        return null;
      }

      var shape = new NUmlShape();
      shape.AutoGenerateUniqueNames = false;
      shape.UniqueId = templateItem.ID;
      shape.MemberFormatStyle = global::Nevron.Diagram.MemberFormatStyle.Property;
      shape.Name = templateItem.Name;
      shape.Text = templateItem.Name;

      // The protection mask starts from all abilities, minus move, rotate and skew, resize,
      // reshape, connect and the three port abilities.
      var newAbilities = new NAbilities(AbilitiesMask.All);
      newAbilities.Difference(AbilitiesMask.Move);
      newAbilities.Difference(AbilitiesMask.RotateAndSkew);
      newAbilities.Difference(AbilitiesMask.Resize);
      newAbilities.Difference(AbilitiesMask.Reshape);
      newAbilities.Difference(AbilitiesMask.Connect);
      newAbilities.Difference(AbilitiesMask.EditPorts);
      newAbilities.Difference(AbilitiesMask.ExtendPorts);
      newAbilities.Difference(AbilitiesMask.ContractPorts);
      shape.Protection = newAbilities;

      // The tag keeps the template so linking, focusing and double-click handling can read it
      // back.
      shape.Tag = new ShapeTag(templateItem);

      return shape;
    }

    /// <summary>
    /// Draws one connector per base id whose shape is in the set, from the derived box to the base
    /// box. The base search is linear, so 200 shapes with one base each take up to 40,000 tag
    /// comparisons.
    /// </summary>
    private static void LinkShapes(NLayer activeLayer, HashSet<NShape> linkableShapes)
    {
      using (new ConsoleStopwatch("Adding template relationships"))
      {
        foreach (var linkableShape in linkableShapes)
        {
          // Every shape in the set was tagged by CreateShapeForTemplate, so the cast holds; a null
          // template is skipped.
          var template = ((ShapeTag)linkableShape.Tag).DataSource;

          if (template != null)
          {
            foreach (var baseId in template.BaseTemplateIds)
            {
              var baseShape = linkableShapes
                .FirstOrDefault(s => ((ShapeTag)s.Tag).DataSource.ID == baseId);

              if (baseShape != null)
              {
                _loading.UpdatePosition($"Linking {linkableShape.Name} and {baseShape.Name}");

                // Orthogonal routing, with start and end arrowheads from the shared Styles.
                var edge = new NRoutableConnector(RoutableConnectorType.Ortho);

                NStyle.SetStartArrowheadStyle(edge, Styles.ConnectorStartStyle);
                NStyle.SetEndArrowheadStyle(edge, Styles.ConnectorEndStyle);

                activeLayer.AddChild(edge);

                // From is the derived template and To is its base; FocusOnShape depends on this
                // direction.
                edge.FromShape = linkableShape;
                edge.ToShape = baseShape;

                // The connector gets its own ShapeTag because StyleShapes and FocusOnShape cast
                // every child's Tag.
                edge.Tag = new ShapeTag();
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Maps each ShapeTag state to a stroke style, with separate style sets for connectors and
    /// boxes, then refreshes all views of the document.
    /// </summary>
    internal static void StyleShapes(NDrawingDocument document)
    {
      using (new ConsoleStopwatch("StyleShapes"))
      {
        var shapes = document.ActiveLayer.Children(NFilters.TypeNShape);

        foreach (NShape shape in shapes)
        {
          // Connectors are styled here and skipped past the box styling below.
          var connector = shape as NRoutableConnector;

          if (connector != null)
          {
            var connectorState = ((ShapeTag)connector.Tag).State;

            switch (connectorState)
            {
              case ShapeSelectedState.Base:
                connector.Style.StrokeStyle = Styles.EdgeBaseLineStyle;
                break;

              case ShapeSelectedState.Derived:
                connector.Style.StrokeStyle = Styles.EdgeDerivedLineStyle;
                break;

              case ShapeSelectedState.Default:
                connector.Style.StrokeStyle = Styles.EdgeDefaultLineStyle;
                break;
            }

            continue;
          }

          var tag = (ShapeTag)shape.Tag;

          switch (tag.State)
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

        document.SmartRefreshAllViews();
      }
    }

    /// <summary>
    /// Only 2D shapes are laid out; the shape graph adapter lets the layout follow the connectors
    /// between them. Grid cells take the largest shape's size, and the document is then sized to
    /// fit its content.
    /// </summary>
    internal static void LayoutShapes(NDrawingDocument document)
    {
      // Needs the loading form opened by AddTemplatesToDiagram.
      _loading.UpdatePosition("Placing shapes");

      using (new ConsoleStopwatch("LayoutShapes"))
      {
        var shapes = document.ActiveLayer.Children(NFilters.Shape2D);

        var layoutContext = new Nevron.Diagram.Layout.NLayoutContext();
        layoutContext.GraphAdapter = new Nevron.Diagram.DataStructures.NShapeGraphAdapter();
        layoutContext.BodyAdapter = new Nevron.Diagram.Layout.NShapeBodyAdapter(document);
        layoutContext.BodyContainerAdapter = new Nevron.Diagram.Layout.NDrawingBodyContainerAdapter(document);

        var layout = new Nevron.Diagram.Layout.NOrthogonalGraphLayout();
        layout.Compact = true;
        layout.MultiThreaded = true;
        layout.GridCellSizeMode = Nevron.Diagram.Layout.GridCellSizeMode.UseMaxShapeSize;

        layout.Layout(shapes, layoutContext);
        document.SizeToContent();
      }
    }

    /// <summary>
    /// Because connectors run from derived to base, successors are bases and predecessors are
    /// derived. Example with C deriving from B and B from A: clicking B marks A and connector B to
    /// A as Base and C and connector C to B as Derived; clicking C marks B and both connectors as
    /// Base and leaves A Default. Clicking a connector marks its To box Base and its From box
    /// Derived.
    /// </summary>
    internal static void FocusOnShape(NDrawingDocument document, NShape shape)
    {
      var builder = new Nevron.Diagram.DataStructures.NGraphBuilder(
        new Nevron.Diagram.DataStructures.NShapeGraphAdapter(),
        new Nevron.Diagram.DataStructures.NGraphPartFactory());

      Nevron.Diagram.DataStructures.NObjectGraphPartMap graphMap;
      // The map links graph parts back to the diagram shapes they came from.
      builder.BuildGraph(shape, out graphMap);

      var bases = new NNodeList();
      var derived = new NNodeList();

      switch (shape.ShapeType)
        {
          case ShapeType.Shape2D:
            {
              var vertex = graphMap.GetPartFromObject(shape) as Nevron.Diagram.DataStructures.NGraphVertex;

              if (vertex != null)
              {
                bases.AddRangeNoDuplicates(GetShapesList(vertex.SuccessorVertices, graphMap));

                foreach (var subVertex in vertex.SuccessorVertices)
                {
                  bases.AddRangeNoDuplicates(GetShapesList(subVertex.OutgoingEdges, graphMap));
                }

                bases.AddRangeNoDuplicates(GetShapesList(vertex.OutgoingEdges, graphMap));



                derived.AddRangeNoDuplicates(GetShapesList(vertex.PredecessorVertices, graphMap));

                foreach (var subVertex in vertex.PredecessorVertices)
                {
                  derived.AddRangeNoDuplicates(GetShapesList(subVertex.IncomingEdges, graphMap));
                }

                derived.AddRangeNoDuplicates(GetShapesList(vertex.IncomingEdges, graphMap));
              }
            }
            break;

          case ShapeType.Shape1D:
            {
              var edge = graphMap.GetPartFromObject(shape) as Nevron.Diagram.DataStructures.NGraphEdge;

              if (edge != null)
              {
                bases.AddNoDuplicates(
                  (NShape)graphMap.GetObjectFromPart(edge.ToVertex));

                derived.AddNoDuplicates(
                  (NShape)graphMap.GetObjectFromPart(edge.FromVertex));
              }
            }
            break;
        }

      var shapes = document.ActiveLayer.Children(NFilters.TypeNShape);

      // Every shape is reset first, so earlier highlights clear.
      foreach (NShape shapeItem in shapes)
      {
        ((ShapeTag)shapeItem.Tag).State = ShapeSelectedState.Default;
      }

      ((ShapeTag)shape.Tag).State = ShapeSelectedState.Selected;

      foreach (NShape baseShape in bases)
      {
        ((ShapeTag)baseShape.Tag).State = ShapeSelectedState.Base;
      }

      // Derived is applied last, so a shape in both lists ends up Derived.
      foreach (NShape derivedShape in derived)
      {
        ((ShapeTag)derivedShape.Tag).State = ShapeSelectedState.Derived;
      }

      // Restyles the document that owns the clicked shape.
      StyleShapes(shape.Document as NDrawingDocument);
    }

    /// <summary>
    /// Looks up the filter panel by its NAME key and refreshes it from the document tag.
    /// </summary>
    static void UpdateStatusBar(NDrawingDocument document, NStatusBar statusBar)
    {
      var tag = document.Tag as DrawingDocumentTag;
      
      if (tag == null)
      {
        return;
      }

      if (statusBar.Panels[FilteredStatusBarPanel.NAME] == null)
      {
        return;
      }
      
      var filterPanel = statusBar.Panels[FilteredStatusBarPanel.NAME] as FilteredStatusBarPanel;

      if (filterPanel != null)
      {
        filterPanel.Refresh(tag);
      }
    }

    /// <summary>
    /// Maps each graph edge back to its connector shape through the part map.
    /// </summary>
    private static NNodeList GetShapesList(
      Nevron.Diagram.DataStructures.NGraphEdgeList edges,
      Nevron.Diagram.DataStructures.NObjectGraphPartMap map)
    {
      var list = new NNodeList();

      for (int index = 0; index < edges.Count; index++)
      {
        list.Add((NShape)map.GetObjectFromPart(edges[index]));
      }

      return list;
    }

    /// <summary>
    /// Maps each graph vertex back to its box through the part map.
    /// </summary>
    private static NNodeList GetShapesList(
      Nevron.Diagram.DataStructures.NGraphVertexList vertices,
      Nevron.Diagram.DataStructures.NObjectGraphPartMap map)
    {
      var list = new NNodeList();

      for (int index = 0; index < vertices.Count; index++)
      {
        list.Add((NShape)map.GetObjectFromPart(vertices[index]));
      }

      return list;
    }

    #endregion

    #region Event Handlers

    private void view_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
    {
      var mouse = e.Button;
    }

    /// <summary>
    /// Any mouse release on a shape focuses it; a release on the document background leaves the
    /// current highlight as it is.
    /// </summary>
    private void EventSinkService_NodeMouseUp(NNodeMouseEventArgs args)
    {
      if (args.Node == this.document)
      {
        return;
      }

      var shape = args.Node as NShape;

      if (shape == null)
      {
        return;
      }

      FocusOnShape(this.document, shape);
    }

    /// <summary>
    /// Holding Space swaps the selector for the pan tool; the Enabled check keeps repeated key-down
    /// events from switching again.
    /// </summary>
    private void EventSinkService_NodeKeyDown(NNodeKeyEventArgs args)
    {
      if (args.KeyCode == Keys.Space &&
          !this.view.Controller.Tools.GetToolByName(NDWFR.ToolPan).Enabled)
      {
        this.view.Controller.Tools.EnableTools(NDWFR.ToolPan);
        this.view.Controller.Tools.DisableTools(NDWFR.ToolSelector);
      }
    }

    /// <summary>
    /// Releasing Space swaps back to the selector, only if panning was on.
    /// </summary>
    private void EventSinkService_NodeKeyUp(NNodeKeyEventArgs args)
    {
      if (args.KeyCode == Keys.Space &&
          this.view.Controller.Tools.GetToolByName(NDWFR.ToolPan).Enabled)
      {
        this.view.Controller.Tools.EnableTools(NDWFR.ToolSelector);
        this.view.Controller.Tools.DisableTools(NDWFR.ToolPan);
      }
    }

    private void EventSinkService_NodeRemoved(NChildNodeEventArgs args)
    {
      var removedNode = args.Child;
    }

    private void EventSinkService_Disconnected(NConnectionEventArgs args)
    {
      var shapes = ((NDrawingDocument)args.Document).ActiveLayer.Children(NFilters.TypeNShape);

      foreach (INElement item in shapes)
      {
        if (((INUniquelyIdentifiable)item).UniqueId == args.UniqueId1)
        {
        }
      }

      var disconnectedShapeToPerform1 = ((NDrawingDocument)args.Document).ActiveLayer.GetChildFromUniqueId(args.UniqueId1);

      var disconnectedShapeToPerform2 = ((NDrawingDocument)args.Document).ActiveLayer.GetChildFromUniqueId(args.UniqueId2);
    }

    /// <summary>
    /// Only UML boxes raise the event; connectors are ignored.
    /// </summary>
    private void EventSinkService_NodeDoubleClick(NNodeViewEventArgs args)
    {
      var selectedShape = args.Node as NUmlShape;

      if (selectedShape != null)
      {
        var templateItem = ((ShapeTag)selectedShape.Tag).DataSource;

        var eventArgs = new ShapeEventArgs();
        eventArgs.Template = templateItem;
        eventArgs.DiagramData = this.DiagramData;

        OnShapeDoubleClicked(eventArgs);
      }
    }

    /// <summary>
    /// The null check skips raising the event when no handler is attached.
    /// </summary>
    protected virtual void OnShapeDoubleClicked(ShapeEventArgs e)
    {
      if (this.ShapeDoubleClicked != null)
      {
        this.ShapeDoubleClicked(this, e);
      }
    }

    #endregion

    #region Load Handler

    /// <summary>
    /// Runs when the control loads: hides ports, wires events, commands and tools, and hides the
    /// control when no DataSource was set beforehand.
    /// </summary>
    private void TemplateDiagram_Load(object sender, EventArgs e)
    {
      this.document.BeginInit();

      this.document.ActiveLayer.AutoGenerateUniqueNames = false;

      this.view.GlobalVisibility.ShowPorts = false;
      
      this.WireEvents();
      this.SetupCommands();
      this.SetupTools();

      if (this.DataSource == null)
      {
        this.Visible = false;
      }

      this.document.EndInit();
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Loads a requested Nevron assembly by its short name from this assembly's folder, so a
    /// request for Nevron.Diagram with any version loads Nevron.Diagram.dll there; other names
    /// return null and are left to the default lookup.
    /// </summary>
    private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
    {
      if (args.Name.StartsWith("Nevron."))
      {
        string executingAssemblyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

        string assemblyShortName = args.Name.Split(',')[0];
        string path = Path.Combine(executingAssemblyPath, assemblyShortName) + ".dll";

        return Assembly.LoadFile(path);
      }

      return null;
    }

    /// <summary>
    /// Runs on every construction; the licence manager is a process-wide instance.
    /// </summary>
    private void LoadLicense()
    {
      var nevronLicense = new global::Nevron.NLicense("YOUR-NEVRON-LICENSE-KEY");

      global::Nevron.NLicenseManager.Instance.SetLicense(nevronLicense);
      global::Nevron.NLicenseManager.Instance.LockLicense = true;
    }

    /// <summary>
    /// Called once from the Load handler; a second call would attach each handler again.
    /// </summary>
    private void WireEvents()
    {
      using (new ConsoleStopwatch("WireEvents"))
      {
        this.view.MouseClick += this.view_MouseClick;
        this.document.EventSinkService.NodeMouseUp += this.EventSinkService_NodeMouseUp;
        this.document.EventSinkService.NodeKeyDown += this.EventSinkService_NodeKeyDown;
        this.document.EventSinkService.NodeKeyUp += this.EventSinkService_NodeKeyUp;
        this.document.EventSinkService.NodeRemoved += this.EventSinkService_NodeRemoved;
        this.document.EventSinkService.Disconnected += this.EventSinkService_Disconnected;
        this.document.EventSinkService.NodeDoubleClick += this.EventSinkService_NodeDoubleClick;
      }
    }

    /// <summary>
    /// Registers the custom commands, then sets a toolbar builder driven by the version flag and a
    /// custom context menu with no main menu; Recreate rebuilds the bars while updates on the
    /// parent control are suspended.
    /// </summary>
    private void SetupCommands()
    {
      using (new ConsoleStopwatch("SetupCommands"))
      {
        var parentControl = (Control) this.commandBarsManager.ParentControl;

        NControlHelper.BeginUpdate(parentControl);

        this.commandBarsManager.AllowCustomize = false;

        this.commandBarsManager.Commander.Commands.Add(new HighlightBasesCommand());
        this.commandBarsManager.Commander.Commands.Add(new HighlightDerivingCommand());
        this.commandBarsManager.Commander.Commands.Add(new FilterCommand());
        this.commandBarsManager.Commander.Commands.Add(new HelpCommand());
        this.commandBarsManager.ToolbarsBuilder = new ToolbarsBuilder(this.IsFullVersion);
        this.commandBarsManager.MainMenuBuilder = null;
        this.commandBarsManager.ContextMenuBuilder = new ContextMenuBuilder();

        this.commandBarsManager.Recreate();

        NControlHelper.EndUpdate(parentControl, true);
      }
    }

    /// <summary>
    /// Hides the pan-and-zoom control and stops the move tool from duplicating shapes.
    /// </summary>
    private void SetupTools()
    {
      using (new ConsoleStopwatch("SetupTools"))
      {
        this.panZoom.MasterView = this.view;
        this.panZoom.Visible = false;

        var tool = (NMoveTool)this.view.Controller.Tools.GetToolByName(NDWFR.ToolMove);
        tool.AllowDuplication = false;
      }
    }
    #endregion

    #region Component Designer generated code

    protected override void Dispose(bool disposing)
    {
      if (disposing && (this.components != null))
      {
        this.components.Dispose();
      }

      if (disposing)
      {
        AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomain_AssemblyResolve;
      }

      base.Dispose(disposing);
    }

    /// <summary>
    /// Creates the document, view, pan-and-zoom control and command bars manager, restores document
    /// and view state from resources and docks the view to fill the control.
    /// </summary>
    private void InitializeComponent()
    {
      var resources = new System.ComponentModel.ComponentResourceManager(typeof(TemplateDiagram));
      this.document = new NDrawingDocument();
      this.view = new NDrawingView();
      this.panZoom = new NPanAndZoomControl();
      this.commandBarsManager = new NDiagramCommandBarsManager();
      ((System.ComponentModel.ISupportInitialize)(this.commandBarsManager)).BeginInit();
      this.SuspendLayout();
      // 
      // document
      // 
      this.document.DesignTimeState = ((NBinaryState)(resources.GetObject("document.DesignTimeState")));
      // 
      // view
      // 
      this.view.AllowDrop = true;
      this.view.DesignTimeState = ((NBinaryState)(resources.GetObject("view.DesignTimeState")));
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
