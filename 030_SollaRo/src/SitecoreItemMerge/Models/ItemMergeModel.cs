/*
 * Builds and holds the data for an item-merge view: a compare tree of source and target
 * differences (ComparedFields), a resolved tree of merged values (ResolvedFields), and status and
 * label strings, all kept in the base class's managed-value storage. Rows are view objects nested
 * inside folder views through their Items collections. The private Add helpers create a row with
 * fixed column widths and with heights derived from its value, attach it to a parent folder or to
 * a root collection, and return it so callers can adjust its flags. In design mode the constructor
 * fills both trees and the status lines with fixed sample data through these helpers; otherwise
 * both collections start empty.
 */
using SollaRo.SitecoreItemMerge.Contracts;
using SollaRo.SitecoreItemMerge.Support;
using SollaRo.SitecoreItemMerge.ViewModel;
using SollaRo.SitecoreItemMerge.ViewModel.Contracts;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace SollaRo.SitecoreItemMerge.Models
{
    public class ItemMergeModel : AutoBindingObject
    {
        /// <summary>
        /// Held only for the design-mode check in the constructor; no other member reads it.
        /// </summary>
        IFrameworkServices _frameworkServices = null;

        public ItemMergeModel(IFrameworkServices frameworkServices)
        {
            _frameworkServices = frameworkServices;

            // Both root collections must exist before the sample builders run, because the
            // root-level folder and property helpers add straight into them.
            ComparedFields = new ObservableCollection<ISplittableTreeItem>();
            ResolvedFields = new ObservableCollection<IResolvedTreeItem>();

            // The compare tree is filled first. ResolvedFields then gets its three property rows
            // before the Shared and English folders, so the property rows come first in that
            // collection.
            if(_frameworkServices.IsInDesignMode() == true)
            {
                AddTestDiffFields();
                AddTestResolvedProperties();
                AddTestResolvedFields();
                // Fixed sample text, not counted from the collections.
                FoundStatus = "Found: 3 differences, 1 conflict";
                ResolvedStatus = "Resolved: 2 differences";
            }
        }

        /// <summary>
        /// Builds a Shared folder with one value in each merge state, then an English folder
        /// holding Unversioned, Version 1 and Version 2 subfolders. The sharedFolder variable is
        /// reused for English, so the three subfolders nest under English, not Shared.
        /// </summary>
        private void AddTestResolvedFields()
        {
            var sharedFolder = AddResolvedFieldFolder("Shared", null);
            AddResolvedField(sharedFolder, "Same", Guid.NewGuid(), "Test", MergeState.Same);
            // ValueAreaOpenVisible is set after construction so the toggle shows on a single-line
            // value whose area the helper left closed.
            AddResolvedField(sharedFolder, "UnresolvedMissing", Guid.NewGuid(), "Value", MergeState.UnResolvedMissing).ValueAreaOpenVisible = true;
            AddResolvedField(sharedFolder, "UnResolved", Guid.NewGuid(), "Value", MergeState.UnResolved).ValueAreaOpenVisible = true;
            AddResolvedField(sharedFolder, "Resolved", Guid.NewGuid(), "Value", MergeState.Resolved);

            sharedFolder = AddResolvedFieldFolder("English", "{en}");

            var unVersionedFolder = AddResolvedFieldFolder(sharedFolder, "Unversioned", null);
            AddResolvedField(unVersionedFolder, "Same", Guid.NewGuid(), "Line1\r\nLine2\r\nLine3\r\nLine4\r\nLine5\r\nLine6\r\nLine7\r\nLine8\r\nLine9\r\nLine10\r\nLine11", MergeState.Same);
            AddResolvedField(unVersionedFolder, "SourceDifferent", Guid.NewGuid(), "Value", MergeState.UnResolvedMissing).ValueAreaOpenVisible = true;
            AddResolvedField(unVersionedFolder, "TargetDifferent", Guid.NewGuid(), "Value", MergeState.Resolved);

            var versionFolder = AddResolvedFieldFolder(sharedFolder, "Version:", "1");
            AddResolvedField(versionFolder, "Same", Guid.NewGuid(), "Line1\r\nLine2\r\nLine3\r\nLine4\r\nLine5\r\nLine6\r\nLine7\r\nLine8\r\nLine9\r\nLine10\r\nLine11", MergeState.Same);
            AddResolvedField(versionFolder, "SourceDifferent", Guid.NewGuid(), "Value", MergeState.UnResolved).ValueAreaOpenVisible = true;
            AddResolvedField(versionFolder, "TargetDifferent", Guid.NewGuid(), "Value", MergeState.Resolved);

            var version2Folder = AddResolvedFieldFolder(sharedFolder, "Version:", "2");
            AddResolvedField(version2Folder, "Same", Guid.NewGuid(), "Line1\r\nLine2\r\nLine3\r\nLine4\r\nLine5\r\nLine6\r\nLine7\r\nLine8\r\nLine9\r\nLine10\r\nLine11", MergeState.Same);
            AddResolvedField(version2Folder, "SourceDifferent", Guid.NewGuid(), "Value", MergeState.UnResolved).ValueAreaOpenVisible = true;
            AddResolvedField(version2Folder, "TargetDifferent", Guid.NewGuid(), "Value", MergeState.Resolved);
        }

        /// <summary>
        /// Creates a value row, appends it to folder, marks that folder expanded and returns the
        /// row. Multi-line detection checks only for \r\n. A value containing it gets edit height
        /// 100 and an open, visible value area; "Value" gets height 20 with both flags false; a
        /// value using bare \n counts as single-line. A null value throws at the Contains call. The
        /// Guid is formatted with "B", which gives hyphenated hex groups inside braces.
        /// </summary>
        private ResolvedValueView AddResolvedField(ResolvedFolderView folder, string name, Guid id, string value, MergeState mergeState)
        {
            var resolvedValue = new ResolvedValueView()
            {
                ColumnWidth = 600,
                Id = id.ToString("B"),
                ValueEditHeight = value.Contains("\r\n") ? 100 : 20,
                ValueAreaOpen = value.Contains("\r\n"),
                ValueAreaOpenVisible = value.Contains("\r\n"),
                MergeState = mergeState,
                Name = name,
                Value = value
            };

            folder.Items.Add(resolvedValue);
            folder.IsExpanded = true;
            return resolvedValue;
        }

        /// <summary>
        /// Nests a new folder under folder and marks the parent expanded. Any folder that receives
        /// a subfolder or a value is therefore expanded, while an empty one keeps its default.
        /// </summary>
        private ResolvedFolderView AddResolvedFieldFolder(ResolvedFolderView folder, string name, string val)
        {
            var resolvedProperty = new ResolvedFolderView() { Name = name, Value = val, ColumnWidth = 600 };
            folder.Items.Add(resolvedProperty);
            folder.IsExpanded = true;
            return resolvedProperty;
        }

        /// <summary>
        /// Root-level overload: the folder goes straight into ResolvedFields and nothing is
        /// expanded, because there is no parent. The folder becomes expanded once a child is added
        /// to it through one of the other helpers.
        /// </summary>
        private ResolvedFolderView AddResolvedFieldFolder(string name, string val)
        {
            var resolvedProperty = new ResolvedFolderView() { Name = name, Value=val, ColumnWidth = 600 };
            ResolvedFields.Add(resolvedProperty);
            return resolvedProperty;
        }

        /// <summary>
        /// Adds three root-level property rows, one each for the merge states Same, UnResolved and
        /// Resolved.
        /// </summary>
        private void AddTestResolvedProperties()
        {
            AddResolvedProperty("Same", "Value", MergeState.Same);
            AddResolvedProperty("UnResolved", "Value", MergeState.UnResolved);
            AddResolvedProperty("Resolved", "Value", MergeState.Resolved);
        }

        /// <summary>
        /// Property rows sit flat in ResolvedFields with no folder, id or edit height. They use the
        /// same 600 width as folders and values.
        /// </summary>
        private void AddResolvedProperty(string name, string val, MergeState mergeState)
        {
            ResolvedFields.Add(new ResolvedPropertyView() { MergeState = mergeState, Name = name, Value = val, ColumnWidth= 600 });
        }

        /// <summary>
        /// Adds one root-level compare property per FieldCompareState, with sample source and
        /// target values. An empty string marks the side with no value: SourceAdd has source
        /// "NewValue" and target "", and RemoveBoth is empty on both sides.
        /// </summary>
        private void AddTestDiffProperties()
        {
            AddDiffProperty("Same", "Value", "Value", FieldCompareState.Same);
            AddDiffProperty("SourceDifferent", "ChangedValue", "OldValue", FieldCompareState.SourceDifferent);
            AddDiffProperty("TargetDifferent", "OldValue", "ChangedValue", FieldCompareState.TargetDifferent);
            AddDiffProperty("BothDifferentFromBase", "ChangedValue", "ChangedValue", FieldCompareState.BothDifferentFromBase);
            AddDiffProperty("BothDifferentFromEachOther", "ChangedValue1", "ChangedValue2", FieldCompareState.BothDifferentFromEachOther);
            AddDiffProperty("SourceAdd", "NewValue", "", FieldCompareState.SourceAdd);
            AddDiffProperty("TargetAdd", "", "NewValue", FieldCompareState.TargetAdd);
            AddDiffProperty("AddBothSame", "NewValue1", "NewValue1", FieldCompareState.AddBothSame);
            AddDiffProperty("AddBothDifferent", "NewValue1", "NewValue2", FieldCompareState.AddBothDifferent);
            AddDiffProperty("SourceRemove", "", "ItemValue1", FieldCompareState.SourceRemove);
            AddDiffProperty("TargetRemove", "ItemValue1", "", FieldCompareState.TargetRemove);
            AddDiffProperty("RemoveBoth", "", "", FieldCompareState.RemoveBoth);
            AddDiffProperty("RemoveSourceChangeTarget", "", "ItemValue1", FieldCompareState.RemoveSourceChangeTarget);
            AddDiffProperty("ChangeSourceRemoveTarget", "ItemValue1", "", FieldCompareState.ChangeSourceRemoveTarget);
        }


        /// <summary>
        /// Fills ComparedFields with a Shared folder listing every compare state, then an English
        /// folder whose Unversioned, Version 1 and Version 2 subfolders split those states among
        /// them. As in the resolved sample, sharedFolder is reassigned, so the subfolders nest
        /// under English.
        /// </summary>
        private void AddTestDiffFields()
        {
            var sharedFolder = AddDiffFieldFolder("Shared", null);
            // This is the only row with a multi-line source value, so only it gets height 100 and
            // an open value area. The SourceDifferent and TargetAdd rows turn the toggle on after
            // construction for single-line values.
            AddDiffField(sharedFolder, "Same", "field1", Guid.NewGuid(), "Line1\r\nLine2\r\nLine3\r\nLine4\r\nLine5\r\nLine6\r\nLine7\r\nLine8\r\nLine9\r\nLine10\r\nLine11", "Value", FieldCompareState.Same);
            AddDiffField(sharedFolder, "SourceDifferent", "field2", Guid.NewGuid(), "Value", "Value", FieldCompareState.SourceDifferent).ValueAreaOpenVisible = true;
            AddDiffField(sharedFolder, "TargetDifferent", "field3", Guid.NewGuid(), "Value", "Value", FieldCompareState.TargetDifferent);
            AddDiffField(sharedFolder, "BothDifferentFromBase", "field4", Guid.NewGuid(), "Value", "Value", FieldCompareState.BothDifferentFromBase);
            AddDiffField(sharedFolder, "BothDifferentFromEachOther", "field5", Guid.NewGuid(), "Value", "Value", FieldCompareState.BothDifferentFromEachOther);
            AddDiffField(sharedFolder, "SourceAdd", "field6", Guid.NewGuid(), "Value", "Value", FieldCompareState.SourceAdd);
            AddDiffField(sharedFolder, "TargetAdd", "field7", Guid.NewGuid(), "Value", "Value", FieldCompareState.TargetAdd).ValueAreaOpenVisible = true;
            AddDiffField(sharedFolder, "AddBothSame", "field8", Guid.NewGuid(), "Value", "Value", FieldCompareState.AddBothSame);
            AddDiffField(sharedFolder, "AddBothDifferent", "field8", Guid.NewGuid(), "Value", "Value", FieldCompareState.AddBothDifferent);
            AddDiffField(sharedFolder, "SourceRemove", "field9", Guid.NewGuid(), "Value", "Value", FieldCompareState.SourceRemove);
            AddDiffField(sharedFolder, "TargetRemove", "field10", Guid.NewGuid(), "Value", "Value", FieldCompareState.TargetRemove);
            AddDiffField(sharedFolder, "RemoveBoth", "field11", Guid.NewGuid(), "Value", "Value", FieldCompareState.RemoveBoth);
            AddDiffField(sharedFolder, "RemoveSourceChangeTarget", "field12", Guid.NewGuid(), "Value", "Value", FieldCompareState.RemoveSourceChangeTarget);
            AddDiffField(sharedFolder, "ChangeSourceRemoveTarget", "field13", Guid.NewGuid(), "Value", "Value", FieldCompareState.ChangeSourceRemoveTarget);

            sharedFolder = AddDiffFieldFolder("English", "{en}");

            var unVersionedFolder = AddDiffFieldFolder(sharedFolder, "Unversioned", null);
            AddDiffField(unVersionedFolder, "Same", "field1", Guid.NewGuid(), "Value", "Value", FieldCompareState.Same);
            AddDiffField(unVersionedFolder, "SourceDifferent", "field2", Guid.NewGuid(), "Value", "Value", FieldCompareState.SourceDifferent);
            AddDiffField(unVersionedFolder, "TargetDifferent", "field3", Guid.NewGuid(), "Value", "Value", FieldCompareState.TargetDifferent);
            AddDiffField(unVersionedFolder, "RemoveSourceChangeTarget", "field12", Guid.NewGuid(), "Value", "Value", FieldCompareState.RemoveSourceChangeTarget);
            AddDiffField(unVersionedFolder, "ChangeSourceRemoveTarget", "field13", Guid.NewGuid(), "Value", "Value", FieldCompareState.ChangeSourceRemoveTarget);

            var versionFolder = AddDiffFieldFolder(sharedFolder, "Version:", "1");
            AddDiffField(versionFolder, "BothDifferentFromBase", "field4", Guid.NewGuid(), "Value", "Value", FieldCompareState.BothDifferentFromBase);
            AddDiffField(versionFolder, "BothDifferentFromEachOther", "field5", Guid.NewGuid(), "Value", "Value", FieldCompareState.BothDifferentFromEachOther);
            AddDiffField(versionFolder, "SourceAdd", "field6", Guid.NewGuid(), "Value", "Value", FieldCompareState.SourceAdd);
            AddDiffField(versionFolder, "TargetAdd", "field7", Guid.NewGuid(), "Value", "Value", FieldCompareState.TargetAdd);

            var versionFolder2 = AddDiffFieldFolder(sharedFolder, "Version:", "2");
            AddDiffField(versionFolder2, "AddBothSame", "field8", Guid.NewGuid(), "Value", "Value", FieldCompareState.AddBothSame);
            AddDiffField(versionFolder2, "AddBothDifferent", "field8", Guid.NewGuid(), "Value", "Value", FieldCompareState.AddBothDifferent);
            AddDiffField(versionFolder2, "SourceRemove", "field9", Guid.NewGuid(), "Value", "Value", FieldCompareState.SourceRemove);
            AddDiffField(versionFolder2, "TargetRemove", "field10", Guid.NewGuid(), "Value", "Value", FieldCompareState.TargetRemove);
            AddDiffField(versionFolder2, "RemoveBoth", "field11", Guid.NewGuid(), "Value", "Value", FieldCompareState.RemoveBoth);
        }

        /// <summary>
        /// Creates a compare row, adds it to folder, marks that folder expanded and returns the
        /// row. Both edit heights and both value-area flags come from sourceValue alone. For the
        /// Shared "Same" sample, a multi-line source with target "Value" gives
        /// SourceValueEditHeight and TargetValueEditHeight of 100 and an open area. A null
        /// sourceValue throws at Contains; targetValue is never inspected. The widths are fixed at
        /// 380 and 370, the same pair the folder and property helpers use.
        /// </summary>
        private CompareFieldView AddDiffField(CompareFolderView folder, string sourceName, string targetName, Guid id, string sourceValue, string targetValue, FieldCompareState fieldCompareState)
        {
            var fieldView = new CompareFieldView()
            {
                CompareState = fieldCompareState,
                SourceName = sourceName,
                TargetName = targetName,
                SourceValue = sourceValue,
                TargetValue = targetValue,
                Id = id.ToString("B"),
                SourceColumnWidth = 380,
                TargetColumnWidth = 370,
                SourceValueEditHeight = sourceValue.Contains("\r\n") ? 100 : 20,
                TargetValueEditHeight = sourceValue.Contains("\r\n") ? 100 : 20,
                ValueAreaOpen = sourceValue.Contains("\r\n"),
                ValueAreaOpenVisible = sourceValue.Contains("\r\n")
            };
            folder.Items.Add(fieldView);
            folder.IsExpanded = true;
            return fieldView;
        }

        /// <summary>
        /// Nests a compare folder under folder and marks the parent expanded. It uses the same
        /// 380/370 widths as the field rows, so every level has the same split.
        /// </summary>
        private CompareFolderView AddDiffFieldFolder(CompareFolderView folder, string name, string folderValue)
        {
            var folderView = new CompareFolderView() { Name = name, FolderValue = folderValue, SourceColumnWidth = 380, TargetColumnWidth = 370 };
            folder.Items.Add(folderView);
            folder.IsExpanded = true;
            return folderView;
        }

        /// <summary>
        /// Root-level overload that adds to ComparedFields without expanding anything.
        /// </summary>
        private CompareFolderView AddDiffFieldFolder(string name, string folderValue)
        {
            var folderView = new CompareFolderView() { Name = name, FolderValue = folderValue, SourceColumnWidth = 380, TargetColumnWidth = 370 };
            ComparedFields.Add(folderView);
            return folderView;
        }

        /// <summary>
        /// Adds a flat property row straight to ComparedFields. Unlike field rows, it has no id, no
        /// separate source and target names, and no edit heights.
        /// </summary>
        private void AddDiffProperty(string propertyName, string sourceValue, string targetValue, FieldCompareState state)
        {
            ComparedFields.Add(new ComparePropertyView()
            {
                Name = propertyName,
                SourceValue = sourceValue,
                TargetValue = targetValue,
                CompareState = state,
                SourceColumnWidth = 380,
                TargetColumnWidth = 370
            });
        }


        /// <summary>
        /// Root of the compare tree. It holds folders and property rows, and field rows sit inside
        /// the folders. Like the properties below, it is read and written through the base's
        /// managed storage.
        /// </summary>
        public ObservableCollection<ISplittableTreeItem> ComparedFields
        {
            get { return GetManagedValue<ObservableCollection<ISplittableTreeItem>>(); }
            set { SetManagedValue(value); }
        }

        /// <summary>
        /// Root of the resolved tree, holding property rows and folders that contain value rows.
        /// </summary>
        public ObservableCollection<IResolvedTreeItem> ResolvedFields
        {
            get { return GetManagedValue<ObservableCollection<IResolvedTreeItem>>(); }
            set { SetManagedValue(value); }
        }

        public string FoundStatus
        {
            get { return GetManagedValue<string>(); }
            set { SetManagedValue(value); }
        }

        public string ResolvedStatus
        {
            get { return GetManagedValue<string>(); }
            set { SetManagedValue(value); }
        }
        public string SourceFileLabel
        {
            get { return GetManagedValue<string>(); }
            set { SetManagedValue(value); }
        }

        public string TargetFileLabel
        {
            get { return GetManagedValue<string>(); }
            set { SetManagedValue(value); }
        }

        public string FinalFileLabel
        {
            get { return GetManagedValue<string>(); }
            set { SetManagedValue(value); }
        }
    }
}
