/*
 * Runs a three-way merge of serialized items: the constructor checks the license and reads the
 * command-line arguments, loads the base, source and target items, and hands them to
 * CompareAndMergeEngine. The engine's compare and resolved trees fill the model, and this class
 * wires tree events so selection and expansion stay in step between the two panes. The view binds
 * to the RelayCommands; each choice of a source or target value is pushed into the engine, after
 * which the resolved status line is recounted. Accepting writes the base item to the output path
 * and exits. Commands read _model and _engine, so InitModel must run before InitCommands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using SollaRo.SitecoreCommon.Data;
using System.IO;
using System.Xml.Linq;
using SollaRo.Controls.FieldEditor;
using SollaRo.Controls.FieldEditor.ViewModels;
using SollaRo.SitecoreItemMerge.Contracts;
using SollaRo.SitecoreItemMerge.DataLayer;
using SollaRo.SitecoreItemMerge.Models;
using SollaRo.SitecoreItemMerge.Support;
using SollaRo.SitecoreItemMerge.Properties;
using SollaRo.SitecoreItemMerge.Resources;
using SollaRo.SitecoreItemMerge.ViewModel;
using SollaRo.SitecoreItemMerge.ViewModel.Base;
using SollaRo.SitecoreItemMerge.ViewModel.Contracts;
using SyreVan.Library.LicenseManager;
using SollaRo.SitecoreCommon.Data.Items;
using SollaRo.SitecoreProject.VSIP.Licensing;
using SollaRo.SitecoreProject.VSIP.Telemetry;

namespace SollaRo.SitecoreItemMerge.Controllers
{
	/// <summary>
	/// The attribute names the provider that LicenseManager.Validate in CheckLicense uses for this
	/// type.
	/// </summary>
	[LicenseProvider(typeof(SyreVanLicenseProvider))]
	public class ItemMergeController : ILicenseKeyProvider, ILicenseFailureLogger
	{
		/// <summary>
		/// Output path taken from args[4]; DoAcceptChanges writes the merged item here.
		/// </summary>
		private string _finalfilename;
		private ItemMergeModel _model;
		private IFrameworkServices _frameworkServices;
		private CompareAndMergeEngine _engine;
		/// <summary>
		/// The same object passed to the engine as the base; it is what DoAcceptChanges serializes
		/// to the output file.
		/// </summary>
		private IItem _baseItem;
		/// <summary>
		/// Stays null when validation yields no license of this type, and DoAcceptChanges then
		/// refuses to write.
		/// </summary>
		private SyreVanLicense _license;	

		public ItemMergeController() : this(new FrameworkServices())
		{ }

		public ItemMergeController(IFrameworkServices frameworkServices)
		{
			_frameworkServices = frameworkServices;

			// In design mode only an empty model is built: no license check, no argument parsing
			// and no commands.
			if (_frameworkServices.IsInDesignMode())
			{
				_model = new ItemMergeModel(_frameworkServices);
				return;
			}
			// Each step depends on the previous one: arguments are only read once the license
			// passes, and labels are only read once the count is known to be valid.
			CheckLicense();
			string[] args = _frameworkServices.GetArguments();

			ValidateArguments( args );

			RegisterEvent();

			string sourceLabel;
			// Labels are optional trailing arguments. With 5 arguments all three defaults are
			// used; with 7, indexes 5 and 6 supply the source and target labels and the final
			// label is the default.
			if (args.Count() > 5)
				sourceLabel = args[5];
			else
				sourceLabel = Strings.DefaultSourceFileLabel;

			string targetLabel;
			if (args.Count() > 6)
				targetLabel = args[6];
			else
				targetLabel = Strings.DefaultTargetFileLabel;

			string finalOutputLabel;
			if (args.Count() > 7)
				finalOutputLabel = args[7];
			else
				finalOutputLabel = Strings.DefaultFinalFileLabel;

			// Index 0 is not read; 1 to 3 are the base, source and target item files.
			InitModel( args[1], args[2], args[3], sourceLabel, targetLabel, finalOutputLabel );

			_finalfilename = args[4];

			// create our commands
			InitCommands();
		}

		private void RegisterEvent()
		{
			// Records one usage event for each run that gets past the license check.
			EventManager.AddEvent( new Event() { EventID = EventIDs.RanSitecoreCompareTool } );
		}

		private void CheckLicense()
		{
			try
			{
				// `this` serves as both the key provider and the failure logger, so the key comes
				// from GetLicenseKeyInfo and the messages go through the methods in the Licensing
				// region.
				if (!TDSLicenseSupport.ValidateTDSLicense(this, this))
				{
					// the license validation method or license have already logged the error/warning
					// about the failure, we can simply exit TDS
					_frameworkServices.Exit(100);
				}

				// A second check through the component-model license manager; the `as` cast leaves
				// _license null if the result is some other license type.
				_license = LicenseManager.Validate(GetType(), this) as SyreVanLicense;
			}
			catch (LicenseException ex)
			{
				// Any license exception shows its message and ends with exit code 100, the same
				// code as a failed first check.
				_frameworkServices.ShowErrorMessage($"Sitecore TDS license error: {ex.Message}");
				_frameworkServices.Exit(100);
			}
		}


		#region Commands
		public RelayCommand SourceSelected { get; private set; }

		public RelayCommand TargetSelected { get; private set; }

		public RelayCommand ToggleCompareValueArea { get; private set; }

		public RelayCommand ToggleResolvedValueArea { get; private set; }

		public RelayCommand AutoMerge { get; private set; }

		public RelayCommand AcceptChanges { get; set; }

		public RelayCommand NextDifference { get; private set; }

		public RelayCommand PrevDifference { get; private set; }

		public RelayCommand NextConflict { get; private set; }

		public RelayCommand PrevConflict { get; private set; }

		public RelayCommand EditSourceValue { get; private set; }

		public RelayCommand EditTargetValue { get; private set; }

		private void InitCommands()
		{
			// Selection commands take the clicked view as the parameter; navigation commands also
			// get a can-execute predicate that runs the same search as their action.
			this.SourceSelected = new RelayCommand(this.DoSourceSelected);
			this.TargetSelected = new RelayCommand(this.DoTargetSelected);
			this.ToggleCompareValueArea = new RelayCommand(this.DoToggleCompareValueArea);
			this.ToggleResolvedValueArea = new RelayCommand(this.DoToggleResolvedValueArea);
			this.AutoMerge = new RelayCommand(this.DoAutoMerge);
			this.AcceptChanges = new RelayCommand(this.DoAcceptChanges);
			this.NextDifference = new RelayCommand(this.DoNextDifference, this.CanNextDifference);
			this.PrevDifference = new RelayCommand(this.DoPrevDifference, this.CanPrevDifference);
			this.NextConflict = new RelayCommand(this.DoNextConflict, this.CanNextConflict);
			this.PrevConflict = new RelayCommand(this.DoPrevConflict, this.CanPrevConflict);
			this.EditSourceValue = new RelayCommand(this.DoEditSourceValue);
			this.EditTargetValue = new RelayCommand(this.DoEditTargetValue);
		}

		private void DoNextDifference()
		{
			// The matching Can method is this command's can-execute predicate and runs the same
			// search. Passing selectFirst true means that with nothing selected, the first
			// differing item is chosen.
			this.FindNextDifference( FindAllItems( _model.ComparedFields ), true ).IsSelected = true;
		}

		private bool CanNextDifference()
		{
			return this.FindNextDifference( FindAllItems( _model.ComparedFields ), true ) != null;
		}

		private void DoPrevDifference()
		{
			// Walks the flattened tree in reverse, so the next item found is the previous one.
			// selectFirst is false, so with nothing selected there is no target.
			this.FindNextDifference( FindAllItems( _model.ComparedFields ).Reverse(), false ).IsSelected = true;
		}

		private bool CanPrevDifference()
		{
			return this.FindNextDifference( FindAllItems( _model.ComparedFields ).Reverse(), false ) != null;
		}

		private void DoNextConflict()
		{
			// Same pattern as the difference navigation, but restricted to conflicts.
			this.FindNextConflict( FindAllItems( _model.ComparedFields ), true ).IsSelected = true;
		}

		private bool CanNextConflict()
		{
			return this.FindNextConflict( FindAllItems( _model.ComparedFields ), true ) != null;
		}

		private void DoPrevConflict()
		{
			this.FindNextConflict( FindAllItems( _model.ComparedFields ).Reverse(), false ).IsSelected = true;
		}

		private bool CanPrevConflict()
		{
			return this.FindNextConflict( FindAllItems( _model.ComparedFields ).Reverse(), false ) != null;
		}

		/// <summary>
		/// A conflict is a differing item that neither auto-merge rule accepts, for example
		/// BothDifferentFromEachOther. Same items also pass this filter, but FindNextDifference
		/// skips them.
		/// </summary>
		private ISplittableTreeItem FindNextConflict( IEnumerable<ISplittableTreeItem> itemList, bool selectFirst )
		{
			return this.FindNextDifference(
				FindAllComparableItems( itemList ).Where(
					comparableItem => !this.IsSourceAutomergable( comparableItem.CompareState ) && !this.IsTargetAutomergable( comparableItem.CompareState ) ).Select(
						comparableItem => comparableItem as ISplittableTreeItem ), selectFirst );
		}

		/// <summary>
		/// Scans only comparable items whose state is not Same. foundNextItem is reset at every
		/// such item, so it is true only right after the selected one. Trace with differing items
		/// A, B (selected), C: A is remembered as the first, B sets the flag, and C is returned. If
		/// B were last, the loop ends with the flag set and the result is null. If nothing is
		/// selected, A is returned, or null when selectFirst is false.
		/// </summary>
		private ISplittableTreeItem FindNextDifference( IEnumerable<ISplittableTreeItem> itemList, bool selectFirst )
		{
			bool foundNextItem = false;
			ISplittableTreeItem returnedItem = null;
			foreach (ISplittableTreeItem item in itemList)
			{
				if (item is IComparableTreeItem && ((IComparableTreeItem)item).CompareState != FieldCompareState.Same)
				{
					if( returnedItem == null )
						returnedItem = item;
					if( foundNextItem )
						return item;
					foundNextItem = item.IsSelected; 
				}
			}

			// A flag still set means the selected item was the last difference, so there is
			// nowhere to move. Wrapping back to the first item happens only when nothing was
			// selected.
			if( foundNextItem || selectFirst == false )
				return null;

			return returnedItem;
		}

		private void DoAcceptChanges()
		{
			try
			{
				// Without a license the output file is not written, but settings are still saved
				// and the process still exits with code 0.
				if( _license != null )
				{
					using (StreamWriter sw = new StreamWriter(this._finalfilename))
					{
						// The stream is disposed before Exit, so the file is flushed and closed
						// first.
						_baseItem.Save(sw);
					}
				}
				else
				{
					_frameworkServices.ShowErrorMessage("Sitecore TDS license error");
				}
				// Persists the field editor's size and position that ShowFieldEditor stored.
				Settings.Default.Save();
				_frameworkServices.Exit(0);
			}
			catch (Exception exc)
			{
				// On failure the message is shown and the tool stays open, so the user can try
				// again.
				_frameworkServices.ShowErrorMessage(exc.Message);
			}
		}

		private void DoAutoMerge()
		{
			// Starts from the top-level items; AutoMergeItem descends into folders itself.
			foreach (ISplittableTreeItem item in _model.ComparedFields)
			{
				this.AutoMergeItem(item);
			}
		}

		/// <summary>
		/// Recursive over folders. Fields and properties follow the same rule, and the source rule
		/// is tested first. States that fit neither rule, such as conflicts, are left for the user.
		/// </summary>
		private void AutoMergeItem(ISplittableTreeItem item)
		{
			if (item is CompareFolderView)
			{
				foreach (ISplittableTreeItem childItem in (item as CompareFolderView).Items)
				{
					this.AutoMergeItem(childItem);
				}
			}
			else if (item is CompareFieldView)
			{
				CompareFieldView field = item as CompareFieldView;
				if (this.IsSourceAutomergable(field.CompareState))
				{
					// The checkbox is set before the call because DoSourceSelected reads
					// SourceChecked to choose between select and unselect.
					field.SourceChecked = true;
					this.DoSourceSelected(field);
				}
				else if (this.IsTargetAutomergable(field.CompareState))
				{
					field.TargetChecked = true;
					this.DoTargetSelected(field);
				}
			}
			else if (item is ComparePropertyView)
			{
				ComparePropertyView property = item as ComparePropertyView;
				if (this.IsSourceAutomergable(property.CompareState))
				{
					property.SourceChecked = true;
					this.DoSourceSelected(property);
				}
				else if (this.IsTargetAutomergable(property.CompareState))
				{
					property.TargetChecked = true;
					this.DoTargetSelected(property);
				}
			}
		}

		/// <summary>
		/// States where taking the source value is the merge: only the source changed, or both
		/// sides made the same change. AddBothSame, BothDifferentFromBase and RemoveBoth sit here,
		/// so auto-merge resolves them from the source side.
		/// </summary>
		private bool IsSourceAutomergable(FieldCompareState fieldCompareState)
		{
			return (
				fieldCompareState == FieldCompareState.AddBothSame ||
				fieldCompareState == FieldCompareState.BothDifferentFromBase ||
				fieldCompareState == FieldCompareState.RemoveBoth ||
				fieldCompareState == FieldCompareState.SourceAdd ||
				fieldCompareState == FieldCompareState.SourceDifferent ||
				fieldCompareState == FieldCompareState.SourceRemove
				);
		}

		/// <summary>
		/// States where only the target changed. A state in both lists would still go to the
		/// source, since the source list is checked first.
		/// </summary>
		private bool IsTargetAutomergable(FieldCompareState fieldCompareState)
		{
			return (
				fieldCompareState == FieldCompareState.TargetAdd ||
				fieldCompareState == FieldCompareState.TargetDifferent ||
				fieldCompareState == FieldCompareState.TargetRemove
				);
		}

		/// <summary>
		/// Switches between a collapsed height of 18 and an expanded height of 120; the open flag
		/// records which one is current.
		/// </summary>
		private void DoToggleResolvedValueArea(object param)
		{
			ResolvedValueView field = param as ResolvedValueView;
			if (field.ValueAreaOpen)
			{
				field.ValueEditHeight = 18;
				field.ValueAreaOpen = false;
			}
			else
			{
				field.ValueEditHeight = 120;
				field.ValueAreaOpen = true;
			}
		}

		/// <summary>
		/// Same toggle as the resolved pane, applied to both value editors of a compare row at
		/// once.
		/// </summary>
		private void DoToggleCompareValueArea(object param)
		{
			CompareFieldView field = param as CompareFieldView;
			if (field.ValueAreaOpen)
			{
				field.TargetValueEditHeight = 18;
				field.SourceValueEditHeight = 18;
				field.ValueAreaOpen = false;
			}
			else
			{
				field.SourceValueEditHeight = 120;
				field.TargetValueEditHeight = 120;
				field.ValueAreaOpen = true;
			}
		}

		/// <summary>
		/// The left side shows the source value. The right side starts from any earlier edit, or
		/// else from the base value, so repeated edits build on each other.
		/// </summary>
		private void DoEditSourceValue(object param)
		{
			if( param is CompareFieldView)
			{
				CompareFieldView field = param as CompareFieldView;
				string leftValue = field.SourceValue;
				string resultValue = field.EditedTargetValue ?? field.BaseValue;
				ShowFieldEditor( field, leftValue, resultValue, _model.SourceFileLabel );
			}
		}

		/// <summary>
		/// Mirror of DoEditSourceValue with the target value and label on the left; the right side
		/// starts from the same value.
		/// </summary>
		private void DoEditTargetValue(object param)
		{
			if (param is CompareFieldView )
			{
				CompareFieldView field = param as CompareFieldView;
				string leftValue = field.TargetValue;
				string resultValue = field.EditedTargetValue ?? field.BaseValue;
				ShowFieldEditor( field, leftValue, resultValue, _model.TargetFileLabel );
			}
		}

		/// <summary>
		/// Chooses the editor by content. If both values parse as XML, the XML editor is used.
		/// Otherwise the multi-list editor is used when both are GUID lists, or when one is empty
		/// and the other is a GUID list. Everything else falls back to plain text. The dialog
		/// geometry is loaded from settings and written back whatever the dialog result.
		/// </summary>
		private FieldEditorDialogViewModel ShowFieldEditor( CompareFieldView field, string mergeLeftValue, string mergeResultValue, string mergeLeftLabel )
		{
			EventManager.AddEvent( new Event() { EventID = EventIDs.UsedSitecoreCompareToolFieldEditor } );

			FieldEditorDialogViewModel viewModel;
			FieldEditorDialog dialog = new FieldEditorDialog();
			bool controlIsXml = false;
			try
			{
				// XDocument.Parse throws on malformed text, and on null too, so any throw just
				// means the values are not treated as XML.
				XDocument.Parse( mergeLeftValue );
				XDocument.Parse( mergeResultValue );
				controlIsXml = true;
			}
			catch
			{
			}
			if ( controlIsXml )
			{
				viewModel = new XmlFieldEditorDialogViewModel(new GuidResolver(), mergeLeftValue, mergeResultValue);
			}
			else if ( ( IsValidMultiList( mergeLeftValue ) && IsValidMultiList( mergeResultValue ) ) || 
				      ( string.IsNullOrEmpty( mergeLeftValue ) && IsValidMultiList( mergeResultValue ) ) ||
					  ( IsValidMultiList( mergeLeftValue ) && string.IsNullOrEmpty( mergeResultValue ) ) )
			{
				viewModel = new MultiListFieldEditorDialogViewModel(new GuidResolver(), mergeLeftValue, mergeResultValue);
			}
			else
			{
				viewModel = new TextFieldEditorDialogViewModel(mergeLeftValue, mergeResultValue);
			}

			// setup the dialog size and position
			viewModel.DialogTop = Settings.Default.FieldEditorTop;
			viewModel.DialogLeft = Settings.Default.FieldEditorLeft;
			viewModel.DialogWidth = Settings.Default.FieldEditorWidth;
			viewModel.DialogHeight = Settings.Default.FieldEditorHeight;

			viewModel.MergeDirection = SollaRo.Controls.FieldEditor.MergeDirection.RightToLeft;
			viewModel.DialogTitle = "Sitecore TDS Item Merge";
			viewModel.LeftColumnCaption = $"{mergeLeftLabel} Field Value";
			viewModel.RightColumnCaption = $"{_model.FinalFileLabel} Field Value";

			dialog.DataContext = viewModel;
			// Owned by the main window, so the dialog stays in front of it while it is modal.
			dialog.Owner = System.Windows.Application.Current.MainWindow;

			bool? result = dialog.ShowDialog();

			// Only an explicit OK (true) applies the edit; Cancel or closing (false or null)
			// discards it.
			if( result != null && result.Value )
			{
				field.EditedTargetValue = viewModel.RightContent;
				// The edited text is sent to the engine as the chosen value for this field,
				// language and version, under the source name.
				_engine.SelectFieldValue( 
					Guid.Parse( field.Id ), 
					field.SourceName, 
					field.Language, 
					field.Version, 
					field.EditedTargetValue );
			}

			// save the dialog size and position
			Settings.Default.FieldEditorTop = viewModel.DialogTop;
			Settings.Default.FieldEditorLeft = viewModel.DialogLeft;
			Settings.Default.FieldEditorWidth = viewModel.DialogWidth;
			Settings.Default.FieldEditorHeight = viewModel.DialogHeight;

			return viewModel;
		}

		/// <summary>
		/// Accepts pipe-separated GUIDs such as "{id}|{id}", where each segment must be at most 38
		/// characters (the braced GUID form) and must parse as a Guid. Empty segments are dropped,
		/// so a string of only pipes yields no ids and returns true.
		/// </summary>
		private bool IsValidMultiList( string possibleMultilistString )
		{
			if (String.IsNullOrEmpty( possibleMultilistString ) )
				return false;
			string[] ids = possibleMultilistString.Split( new[] { '|' }, StringSplitOptions.RemoveEmptyEntries );
			foreach( string id in ids )
			{
				if( id.Length > 38 )
					return false;
				Guid guid;
				if (Guid.TryParse( id, out guid ) == false)
					return false;
			}
			return true;
		}

		/// <summary>
		/// A checked box selects that side's value in the engine and an unchecked one unselects it.
		/// For fields, the engine returns the resolved view, whose editor height is then recomputed
		/// because its value changed. Properties need no height update.
		/// </summary>
		private void DoSourceSelected(object param)
		{
			if (param is ComparePropertyView)
			{
				ComparePropertyView property = param as ComparePropertyView;
				if (property.SourceChecked)
					_engine.SelectPropertyValue( property.Name, property.SourceValue );
				else
					_engine.UnselectPropertyValue( property.Name );
			}
			else if (param is CompareFieldView)
			{
				CompareFieldView field = param as CompareFieldView;
				ResolvedValueView resolvedField;
				if (field.SourceChecked)
					resolvedField = _engine.SelectFieldValue( Guid.Parse( field.Id ), field.SourceName, field.Language, field.Version, field.SourceValue );
				else
					resolvedField = _engine.UnselectFieldValue( Guid.Parse( field.Id ), field.Language, field.Version );
				UpdateResolvedFieldValueEditHeight( resolvedField );
			}

			// Runs after every selection, including each item during auto-merge, so the counts
			// stay current.
			UpdateResolvedStatus();
		}

		/// <summary>
		/// Mirror of DoSourceSelected that reads the target checkbox, name and value.
		/// </summary>
		private void DoTargetSelected(object param)
		{
			if (param is ComparePropertyView)
			{
				ComparePropertyView property = param as ComparePropertyView;
				if (property.TargetChecked)
					_engine.SelectPropertyValue( property.Name, property.TargetValue );
				else
					_engine.UnselectPropertyValue( property.Name );
			}
			else if (param is CompareFieldView)
			{
				CompareFieldView field = param as CompareFieldView;
				ResolvedValueView resolvedField;
				if (field.TargetChecked)
					resolvedField = _engine.SelectFieldValue( Guid.Parse( field.Id ), field.TargetName, field.Language, field.Version, field.TargetValue );
				else
					resolvedField = _engine.UnselectFieldValue( Guid.Parse( field.Id ), field.Language, field.Version );
				UpdateResolvedFieldValueEditHeight( resolvedField );
			}

			UpdateResolvedStatus();
		}
		#endregion

		private void ValidateArguments(string[] args)
		{
			// Valid counts are 5 to 8: four required paths after index 0, plus up to three labels.
			if (args.Count() < 5 || args.Count() > 8)
			{
				_frameworkServices.ShowErrorMessage(Strings.InvalidArguments);
				_frameworkServices.Exit(1);
			}
		}

		private void InitModel(string baseFilename, string sourceFilename, string targetFilename, 
		                       string sourceFileLabel, string targetFileLabel, string finalFileLabel)
		{
			// The model is rebuilt here. Each of the three loads has its own message, so the user
			// learns which file failed, and any failure exits with code 1.
			_model = new ItemMergeModel(_frameworkServices);

			_baseItem = null;
			IItem sourceItem = null;
			IItem targetItem = null;
			try
			{
				_baseItem = LoadItem(baseFilename);
			}
			catch(Exception exc)
			{
				_frameworkServices.ShowErrorMessage(string.Format(Strings.ErrorParsingBase, exc.Message));
				_frameworkServices.Exit(1);
			}

			try
			{
				sourceItem = LoadItem(sourceFilename);
			}
			catch(Exception exc)
			{
				_frameworkServices.ShowErrorMessage(string.Format(Strings.ErrorParsingSource, exc.Message));
				_frameworkServices.Exit(1);
			}

			try
			{
				targetItem = LoadItem(targetFilename);
			}
			catch(Exception exc)
			{
				_frameworkServices.ShowErrorMessage(string.Format(Strings.ErrorParsingTarget, exc.Message));
				_frameworkServices.Exit(1);
			}

			_model.SourceFileLabel = sourceFileLabel;
			_model.TargetFileLabel = targetFileLabel;
			_model.FinalFileLabel = finalFileLabel;

			// calculate the initial differences (and previous bases)
			_engine = new CompareAndMergeEngine();
			// Loads all three items into the engine, which produces both the compare tree and the
			// resolved tree read below.
			_engine.LoadItems(_baseItem, sourceItem, targetItem);

			foreach (ISplittableTreeItem compareItem in _engine.GetCompareResult())
			{
				_model.ComparedFields.Add(compareItem);
				// Wires events and sets the initial expansion for each top-level folder.
				this.SetChildCompareStates(compareItem);
			}

			foreach (IResolvedTreeItem resolvedItem in _engine.GetResolvedResult())
			{
				_model.ResolvedFields.Add(resolvedItem);
			}

			// Margins and tooltips need the compare states, so this runs after the trees are
			// filled.
			this.SetupFieldItemMargins();

			// Make sure our comparison values don't take up the entire height of the compare field
			foreach (CompareFieldView compareField in this.FindFields( _model.ComparedFields ))
			{
				compareField.TargetValueEditHeight = 18;
				compareField.SourceValueEditHeight = 18;
				// Editors start at one line of height 18. The expand toggle is offered only when
				// either value is over 100 characters or spans lines.
				if ((compareField.SourceValue != null && (compareField.SourceValue.Length > 100 || compareField.SourceValue.Contains("\n"))) ||
					(compareField.TargetValue != null && (compareField.TargetValue.Length > 100 || compareField.TargetValue.Contains("\n"))) )
				{
					compareField.ValueAreaOpenVisible = true;
				}
			}

			// Make sure our comparison values don't take up the entire height of the compare field
			foreach (ResolvedValueView resolvedField in this.FindFields(_model.ResolvedFields))
			{
				UpdateResolvedFieldValueEditHeight(resolvedField);
			}

			// Differences are all non-Same items, and conflicts are the subset that neither
			// auto-merge rule accepts. For example, SourceDifferent, TargetAdd and
			// BothDifferentFromEachOther give 3 differences and 1 conflict.
			int countDiffs = this.FindAllComparableItems(this.FindAllItems(_model.ComparedFields)).Where(i => i.CompareState != FieldCompareState.Same).Count();
			int countConflicts = this.FindAllComparableItems(this.FindAllItems(_model.ComparedFields)).Where(i => i.CompareState != FieldCompareState.Same && !this.IsSourceAutomergable(i.CompareState) && !this.IsTargetAutomergable(i.CompareState)).Count();
			_model.FoundStatus = string.Format(Strings.FoundStatus, countDiffs, countConflicts);
			this.UpdateResolvedStatus();
		}

		private void UpdateResolvedStatus()
		{
			// Counts differences, and conflicts among them, whose paired resolved item is marked
			// Resolved. The same filters as the found counts are used, so the two status lines
			// line up.
			int countResolved = this.FindAllComparableItems(this.FindAllItems(_model.ComparedFields)).Where(i => i.CompareState != FieldCompareState.Same && ((ISplittableTreeItem)i).ResolvedTreeItem.MergeState == MergeState.Resolved).Count();
			int countResolvedConflicts = this.FindAllComparableItems(this.FindAllItems(_model.ComparedFields)).Where(i => i.CompareState != FieldCompareState.Same && !this.IsSourceAutomergable(i.CompareState) && !this.IsTargetAutomergable(i.CompareState) && ((ISplittableTreeItem)i).ResolvedTreeItem.MergeState == MergeState.Resolved).Count();
			_model.ResolvedStatus = string.Format(Strings.ResolvedStatus, countResolved, countResolvedConflicts);
		}

		/// <summary>
		/// A folder expands when any direct comparable child differs or any sub-folder ended up
		/// expanded, so a change deep down opens every folder above it. Only folders and their
		/// comparable children are subscribed to events here; a top-level item that is not a folder
		/// is left as it is.
		/// </summary>
		private void SetChildCompareStates(ISplittableTreeItem item)
		{
			if (item is CompareFolderView)
			{
				((INotifyPropertyChanged)item).PropertyChanged += this.FolderPropertyChanged;

				bool containsChange = false;
				foreach (ISplittableTreeItem subitem in (item as CompareFolderView).Items)
				{
					if (subitem is CompareFolderView)
					{
						this.SetChildCompareStates(subitem);
						containsChange |= ((CompareFolderView) subitem).IsExpanded;
					}
					else if (subitem is IComparableTreeItem)
					{
						containsChange |= ((IComparableTreeItem) subitem).CompareState != FieldCompareState.Same;
						(subitem as BaseSplittableTreeItem).PropertyChanged += this.ComparableItemPropertyChanged;
					}
				}
				(item as CompareFolderView).IsExpanded = containsChange;
			}
		}

		/// <summary>
		/// Selecting a compare row also selects its resolved counterpart. Deselection is not
		/// mirrored.
		/// </summary>
		private void ComparableItemPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName ==  "IsSelected")
			{
				BaseSplittableTreeItem item = sender as BaseSplittableTreeItem;
				if (item != null && item.ResolvedTreeItem != null && item.IsSelected )
				{
					item.ResolvedTreeItem.IsSelected = true;
				}
			}
		}

		private void SetupFieldItemMargins()
		{
			foreach (ISplittableTreeItem item in this.FindAllItems(_model.ComparedFields))
			{
				// Items that are not comparable pass null to SetToolTips, which ignores them.
				item.TargetColumnMargin = "0,0,0,0";
				this.SetToolTips( item as IComparableTreeItem );
			}
		}

		/// <summary>
		/// Mirrors expand and collapse from the compare tree to the resolved tree, including the
		/// initial IsExpanded set by SetChildCompareStates once the handler is attached.
		/// </summary>
		private void FolderPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "IsExpanded")
			{
				CompareFolderView item = sender as CompareFolderView;
				if (item != null && item.ResolvedTreeItem != null)
				{
					item.ResolvedTreeItem.IsExpanded = item.IsExpanded;
				}
			}
		}

		/// <summary>
		/// Always resets to the collapsed height. Unlike the compare rows, the toggle is also
		/// hidden again, because this runs after each selection and the new value may be short.
		/// </summary>
		private static void UpdateResolvedFieldValueEditHeight(ResolvedValueView field)
		{
			field.ValueEditHeight = 18;
			if ((field.Value != null && (field.Value.Length > 100 || field.Value.Contains("\n"))) )
			{
				field.ValueAreaOpenVisible = true;
			}
			else
			{
				field.ValueAreaOpenVisible = false;
			}
		}

		/// <summary>
		/// For two-sided states the format arguments are swapped for the target, so each tooltip
		/// names its own side first. States not listed keep their current tooltips.
		/// </summary>
		private void SetToolTips( IComparableTreeItem item )
		{
			if( item == null )
				return;

			switch (item.CompareState)
			{
				case FieldCompareState.AddBothDifferent:
					item.SourceTooltip = string.Format(Strings.AddBothDifferent, Strings.Source, Strings.Target);
					item.TargetTooltip = string.Format(Strings.AddBothDifferent, Strings.Target, Strings.Source);
					break;
				case FieldCompareState.AddBothSame:
					item.SourceTooltip = string.Format(Strings.AddBothSame, Strings.Source, Strings.Target);
					item.TargetTooltip = string.Format(Strings.AddBothSame, Strings.Target, Strings.Source);
					break;
				case FieldCompareState.BothDifferentFromBase:
					item.SourceTooltip = string.Format(Strings.BothDifferentFromBase, Strings.Source, Strings.Target);
					item.TargetTooltip = string.Format(Strings.BothDifferentFromBase, Strings.Target, Strings.Source);
					break;
				case FieldCompareState.BothDifferentFromEachOther:
					item.SourceTooltip = string.Format(Strings.BothDifferentFromEachOther, Strings.Source, Strings.Target);
					item.TargetTooltip = string.Format(Strings.BothDifferentFromEachOther, Strings.Target, Strings.Source);
					break;
				case FieldCompareState.ChangeSourceRemoveTarget:
					item.SourceTooltip = string.Format(Strings.ChangeSourceRemoveTarget_Source);
					item.TargetTooltip = string.Format(Strings.ChangeSourceRemoveTarget_Target);
					break;
				case FieldCompareState.RemoveBoth:
					item.SourceTooltip = string.Format(Strings.RemoveBoth);
					item.TargetTooltip = string.Format(Strings.RemoveBoth);
					break;
				case FieldCompareState.RemoveSourceChangeTarget:
					item.SourceTooltip = string.Format(Strings.RemoveSourceChangeTarget_Source);
					item.TargetTooltip = string.Format(Strings.RemoveSourceChangeTarget_Target);
					break;
				case FieldCompareState.Same:
					item.SourceTooltip = null;
					item.TargetTooltip = null;
					break;
				case FieldCompareState.SourceAdd:
					item.SourceTooltip = string.Format(Strings.FieldAdd, Strings.Source);
					item.TargetTooltip = null;
					break;
				case FieldCompareState.SourceDifferent:
					item.SourceTooltip = string.Format(Strings.FieldDifferent, Strings.Source);
					item.TargetTooltip = null;
					break;
				case FieldCompareState.SourceRemove:
					item.SourceTooltip = string.Format(Strings.FieldRemove, Strings.Source);
					item.TargetTooltip = null;
					break;
				case FieldCompareState.TargetAdd:
					item.SourceTooltip = null;
					item.TargetTooltip = string.Format(Strings.FieldAdd, Strings.Target);
					break;
				case FieldCompareState.TargetDifferent:
					item.SourceTooltip = null;
					item.TargetTooltip = string.Format(Strings.FieldDifferent, Strings.Target);
					break;
				case FieldCompareState.TargetRemove:
					item.SourceTooltip = null;
					item.TargetTooltip = string.Format(Strings.FieldRemove, Strings.Target);
					break;
			}
		}

		/// <summary>
		/// Reads the whole file and parses it through the item factory; any read or parse error
		/// reaches InitModel's catch blocks.
		/// </summary>
		private IItem LoadItem(string filename)
		{
			string itemData = System.IO.File.ReadAllText(filename);
			return SollaRo.SitecoreCommon.Data.Factory.GetItem(itemData);
		}

		/// <summary>
		/// In design mode this returns the empty model built in the constructor.
		/// </summary>
		public ItemMergeModel GetModel()
		{
			return _model;
		}

		#region Flatten Methods
		/// <summary>
		/// Depth-first and lazy: each folder is yielded before its children, which is the order
		/// that next and previous navigation follow.
		/// </summary>
		private IEnumerable<ISplittableTreeItem> FindAllItems(IEnumerable<ISplittableTreeItem> items)
		{
			foreach( ISplittableTreeItem item in items )
			{
				yield return item;
				if (item is CompareFolderView)
				{
					foreach (ISplittableTreeItem i in FindAllItems((item as CompareFolderView).Items))
					{
						yield return i;
					}
				}
			}
		}

		private IEnumerable<CompareFieldView> FindFields(IEnumerable<ISplittableTreeItem> items)
		{
			return 
				this.
				FindAllItems(items).
				Where( i => i is CompareFieldView ).
				Select( i => i as CompareFieldView );
		}

		/// <summary>
		/// Same flattening for the resolved tree, used to reach every ResolvedValueView.
		/// </summary>
		private IEnumerable<IResolvedTreeItem> FindAllItems(IEnumerable<IResolvedTreeItem> items)
		{
			foreach (IResolvedTreeItem item in items)
			{
				yield return item;
				if (item is ResolvedFolderView)
				{
					foreach (IResolvedTreeItem i in FindAllItems((item as ResolvedFolderView).Items))
					{
						yield return i;
					}
				}
			}
		}

		private IEnumerable<ResolvedValueView> FindFields(IEnumerable<IResolvedTreeItem> items)
		{
			return
				this.
				FindAllItems(items).
				Where(i => i is ResolvedValueView).
				Select(i => i as ResolvedValueView);
		}

		/// <summary>
		/// Does not flatten; callers pass the output of FindAllItems to cover the whole tree.
		/// </summary>
		private IEnumerable<IComparableTreeItem> FindAllComparableItems(IEnumerable<ISplittableTreeItem> items)
		{
			return
				items.
				Where( i => i is IComparableTreeItem ).
				Select( i => i as IComparableTreeItem );
		}
		#endregion Flatten Methods

		#region Licensing


		/// <summary>
		/// Called during ValidateTDSLicense through the key-provider interface.
		/// </summary>
		public LicenseKeyInfo GetLicenseKeyInfo()
		{
			return _frameworkServices.LoadLicense();
		}

		public void SendLicenseFailureMessages(string licenseKey, IEnumerable<string> messages)
		{
			// we don't send any failure messages
		}

		public void LogMessage(string message)
		{
			// Failure details go to the console only; messages meant for the user go through
			// ShowLicenseFailureMessage.
			Console.WriteLine(message);
		}

		public void LogException(Exception ex)
		{
			LogMessage($"Exception {ex.Message}({ex.GetType().Name}): {ex.StackTrace}");
		}

		public void ShowLicenseFailureMessage(string message)
		{
			_frameworkServices.ShowErrorMessage(message);
		}

		/// <summary>
		/// The license type and days until expiry are ignored; only the message is shown.
		/// </summary>
		public void ShowLicenseFailureMessage(string message, string licenseType, int numDaysUntilExpire)
		{
			_frameworkServices.ShowErrorMessage(message);
		}

		#endregion

	}
}
