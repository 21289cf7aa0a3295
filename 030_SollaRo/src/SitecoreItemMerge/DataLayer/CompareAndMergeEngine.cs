/*
 * Performs a three-way comparison of a base, a source and a target item and builds two parallel
 * trees. The compare tree shows each property and field value of source and target with a
 * FieldCompareState; the resolved tree starts from the base values and changes as choices are
 * made. LoadItems must run first: it resets all state, puts the properties in one folder, then
 * groups fields by language and version into a shared folder or into language folders that hold
 * version folders. Each compare node links to its resolved node, and cross-reference dictionaries
 * let the Select and Unselect methods find resolved nodes later. Selecting writes the chosen value
 * straight into the base item and saves a snapshot on the first change, which Unselect uses to put
 * back the earlier value and field object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SollaRo.SitecoreCommon.Data.Items;
using SollaRo.SitecoreItemMerge.ViewModel.Contracts;
using SollaRo.SitecoreItemMerge.ViewModel;
using SG = SollaRo.SitecoreItemMerge.Resources.Strings;

namespace SollaRo.SitecoreItemMerge.DataLayer
{
    public class CompareAndMergeEngine
    {
        /// <summary>
        /// Every list and dictionary is replaced with a new one before comparing, so a second call
        /// discards earlier results and undo history, while lists returned earlier by
        /// GetCompareResult or GetResolvedResult keep their old contents. Properties are compared
        /// before fields, which puts the properties folder first in both result lists.
        /// </summary>
        public void LoadItems(IItem baseItem, IItem sourceItem, IItem targetItem)
        {
            _comparedItems = new List<ISplittableTreeItem>();
            _resolvedItems = new List<IResolvedTreeItem>();
            _fieldXref = new Dictionary<FieldKey, ResolvedValueView>();
            _propertyXref = new Dictionary<string, ResolvedPropertyView>();
            _fieldUndo = new Dictionary<FieldKey, ResolvedValueView>();
            _propertyUndo = new Dictionary<string, ResolvedPropertyView>();

            // The base item is kept because it is the object the merge writes into: the Select and
            // Unselect methods change its properties and field list directly.
            _baseItem = baseItem;
            CompareProperties(baseItem, sourceItem, targetItem);
            CompareFields(baseItem, sourceItem, targetItem);
        }

        /// <summary>
        /// Wraps CompareStrings for one named property; unlike the field views, this view does not
        /// record the base value.
        /// </summary>
        private static ComparePropertyView CompareProperty(string propertyName, string baseValue, string sourceValue, string targetValue)
        {
            ComparePropertyView ret = new ComparePropertyView();
            ret.CompareState = CompareStrings(baseValue, sourceValue, targetValue);
            ret.Name = propertyName;
            ret.SourceValue = sourceValue;
            ret.TargetValue = targetValue;
            return ret;
        }

        /// <summary>
        /// Classifies a three-way difference with ordinal string equality, treating null as "not
        /// present". Examples: base "a", source "a", target "b" gives TargetDifferent; base "a",
        /// source "b", target "b" gives BothDifferentFromBase; base "a", source "b", target "c"
        /// gives BothDifferentFromEachOther; base null, source "x", target null gives SourceAdd.
        /// When base and source are both null, TargetAdd is returned whatever the target holds.
        /// </summary>
        private static FieldCompareState CompareStrings(string baseValue, string sourceValue, string targetValue)
        {
            //Base == Source, Base == Target, Source == Target
            if (baseValue != null)
            {
                if (baseValue == sourceValue)
                {
                    //source value equals base value
                    if (baseValue == targetValue)
                    {
                        //target value equals base value
                        return FieldCompareState.Same;
                    }
                    else
                    {
                        if (targetValue != null)
                        {
                            //target value is not null and it is not the same as base
                            return FieldCompareState.TargetDifferent;
                        }
                        else
                        {
                            //null target value is not the same as non-null base value.
                            return FieldCompareState.TargetRemove;
                        }
                    }
                }
                else
                {
                    if (sourceValue != null)
                    {
                        //base value does not equal source value and source value is not null
                        if (baseValue == targetValue)
                        {
                            //source value is different from base value.  Target value is the same as base value.
                            return FieldCompareState.SourceDifferent;
                        }
                        else
                        {
                            if (targetValue != null)
                            {
                                //base does not equal target, source does not equal base, target is not null
                                if (sourceValue != targetValue)
                                {
                                    //base, source, and target are all different from each other
                                    return FieldCompareState.BothDifferentFromEachOther;
                                }
                                else
                                {
                                    //base, source, and target are all different from base
                                    return FieldCompareState.BothDifferentFromBase;
                                }
                            }
                            else
                            {
                                //target is null
                                return FieldCompareState.ChangeSourceRemoveTarget;
                            }
                        }
                    }
                    else
                    {
                        //source is null
                        if (targetValue != null)
                        {
                            // Reached with a non-null base, a null source and a non-null target; a
                            // target equal to the base means only the source side dropped the
                            // value.
                            if (targetValue == baseValue)
                            {
                                //source is null
                                return FieldCompareState.SourceRemove;
                            }
                            else
                            {
                                //source is null and is not the same as base.
                                return FieldCompareState.RemoveSourceChangeTarget;
                            }
                        }
                        else
                        {
                            //source and target are null
                            return FieldCompareState.RemoveBoth;
                        }
                    }
                }
            }
            else
            {
                //base value is not present
                if (sourceValue != null)
                {
                    //base value is not present but source value is.
                    if (targetValue != null)
                    {
                        //base value is not present but source value and target values are.
                        if (sourceValue == targetValue)
                        {
                            //base value is not present but source value equals target value.
                            return FieldCompareState.AddBothSame;
                        }
                        else
                        {
                            //base value is not present but source value differs from target value.
                            return FieldCompareState.AddBothDifferent;
                        }
                    }
                    else
                    {
                        //base value is not present, source value is present, target value is not present.
                        return FieldCompareState.SourceAdd;
                    }
                }
                else
                {
                    //base value is not present.  source is not present.  
                    return FieldCompareState.TargetAdd;
                }
            }
        }

        /// <summary>
        /// Returns the live list built by the last LoadItems, not a copy; its top-level entries are
        /// the properties folder, then the shared and language folders in creation order. Before
        /// LoadItems has run it returns null.
        /// </summary>
        public IEnumerable<ISplittableTreeItem> GetCompareResult()
        {
            return _comparedItems;
        }

        /// <summary>
        /// Matches the compare list one to one at top level, because every compare folder is
        /// created together with its resolved folder.
        /// </summary>
        public IEnumerable<IResolvedTreeItem> GetResolvedResult()
        {
            return _resolvedItems;
        }

        /// <summary>
        /// Fields are bucketed by language and version in each item, and the union of buckets is
        /// walked in sorted order. Within each bucket the union of field ids is compared, and every
        /// field yields one compare view, one resolved view seeded from the base, and one entry in
        /// _fieldXref.
        /// </summary>
        private void CompareFields(IItem baseItem, IItem sourceItem, IItem targetItem)
        {
            //fields may be
            //not in any of the 3 items is not possible - not represented in data as they don't exist
            //only in base item
            //not in source but in target
            //in source not in target
            //in all same value
            //in all with different source
            //in all with different target
            //in all with both different which is a merge conflict

            //key value pair
            //base is one member of the pair of dictionaries
            var baseFields = baseItem.Fields.GroupBy(
                                    f => new { Language = f.Language, Version = f.Version }
                                    )
                                    .ToDictionary(grp => grp.Key);

            // Anonymous-type keys compare by value, so the same language and version in different
            // items give equal keys, and the Union below merges them into one bucket.
            var sourceFields = sourceItem.Fields.GroupBy(
                                    f => new { Language = f.Language, Version = f.Version }
                                    )
                                    .ToDictionary(grp => grp.Key);

            var targetFields = targetItem.Fields.GroupBy(
                                    f => new { Language = f.Language, Version = f.Version }
                                    )
                                    .ToDictionary(grp => grp.Key);

            //now union them all
            var languageVersionKeys = baseFields.Keys.Union(sourceFields.Keys).Union(targetFields.Keys)
                                                     .Select(k => k).Distinct()
                                                     .OrderBy(o => o.Language + (o.Version.HasValue ? o.Version.Value.ToString() : "0"));

            //loop through each key
            CompareFolderView comparedLanguageFolder = null;
            // These two locals carry the current language folder from one bucket to the next
            // through the ref parameters of CreateFoldersForItems.
            ResolvedFolderView resolvedLanguageFolder = null;
            // Buckets are visited in text order of the language followed by the version, with "0"
            // for a missing version and an empty string for a missing language.
            // CreateFoldersForItems starts a new language folder whenever the language differs
            // from that of the previous bucket, so this order decides how version folders gather
            // under language folders. Because the ordering is textual, "en10" sorts before "en2".
            foreach (var k in languageVersionKeys)
            {
                // ToDictionary throws ArgumentException if one item has two fields with the same
                // id in the same language and version. A bucket an item lacks becomes an empty
                // dictionary, so the lookups below find nothing for it.
                var baseFieldsById = baseFields.ContainsKey(k) ? baseFields[k].ToDictionary(f => f.ID) : new Dictionary<Guid, SollaRo.SitecoreCommon.Data.Fields.Field>();
                var sourceFieldsById = sourceFields.ContainsKey(k) ? sourceFields[k].ToDictionary(f => f.ID) : new Dictionary<Guid, SollaRo.SitecoreCommon.Data.Fields.Field>();
                var targetFieldsById = targetFields.ContainsKey(k) ? targetFields[k].ToDictionary(f => f.ID) : new Dictionary<Guid, SollaRo.SitecoreCommon.Data.Fields.Field>();
                //now union the field ids and see what we get.
                var fieldIDs = baseFieldsById.Keys.Union(sourceFieldsById.Keys).Union(targetFieldsById.Keys).Select(id => id).Distinct();
                

                //loop for create view items
                List<CompareFieldView> compareFieldViews = new List<CompareFieldView>();
                List<ResolvedValueView> resolvedValueViews = new List<ResolvedValueView>();

                // Each id comes from at least one of the three items, so at least one of the three
                // field objects below is non-null.
                foreach (var f in fieldIDs)
                {
                    var sourceField = sourceFieldsById.ContainsKey(f) ? sourceFieldsById[f] : null;
                    var targetField = targetFieldsById.ContainsKey(f) ? targetFieldsById[f] : null;
                    var baseField = baseFieldsById.ContainsKey(f) ? baseFieldsById[f] : null;

                    // An absent field gives a null value, which CompareStrings reads as "not
                    // present" on that side.
                    var baseValue = baseFieldsById.ContainsKey(f) ? baseFieldsById[f].Value : null;
                    var sourceValue = sourceField != null ? sourceField.Value : null;
                    var targetValue = targetField != null ? targetField.Value : null;

                    CompareFieldView fieldView = new CompareFieldView();
                    fieldView.CompareState = CompareStrings(baseValue, sourceValue, targetValue);
                    fieldView.Id = f.ToString("B");
                    // When a side lacks the field, its displayed name falls back through
                    // GetFieldName so both columns still show a label: a missing source takes the
                    // target name and then the base name, and a missing target takes the source
                    // name and then the base name.
                    fieldView.SourceName = sourceField != null ? sourceField.Name : GetFieldName(sourceField, targetField, baseField);
                    fieldView.SourceValue = sourceValue;
                    fieldView.TargetName = targetField != null ? targetField.Name : GetFieldName(sourceField, targetField, baseField);
                    fieldView.TargetValue = targetValue;
                    fieldView.Language = k.Language;
                    fieldView.Version = k.Version;
                    fieldView.BaseValue = baseValue;

                    compareFieldViews.Add(fieldView);

                    // The resolved view prefers the base field's name and takes its value only
                    // from the base, so a field the base lacks starts with a null value and the
                    // name of the source field or, failing that, the target field.
                    string fieldName;
                    string fieldValue = null;
                    if (baseField == null)
                    {
                        if (sourceField == null)
                        {
                            fieldName = targetField.Name;
                        }
                        else
                        {
                            fieldName = sourceField.Name;
                        }
                    }
                    else
                    {
                        fieldName = baseField.Name;
                        fieldValue = baseField.Value;
                    }

                    //now add the resolved item
                    FieldKey fieldKey = new FieldKey();
                    fieldKey.Id = f;
                    fieldKey.Language = k.Language;
                    fieldKey.Version = k.Version;

                    // Keeps the rule that each id, language and version maps to exactly one
                    // resolved view; the error message includes the base item's path.
                    if (_fieldXref.ContainsKey(fieldKey))
                    {
                        throw new InvalidOperationException(
                            string.Format(SG.DuplicateKey, fieldKey.Id, fieldKey.Language, fieldKey.Version, baseItem.Path)
                            );
                    }

                    var resolvedValue = new ResolvedValueView();
                    resolvedValue.Id = f.ToString("B");
                    // Identical values in all three items need no decision. A field the base lacks
                    // is marked ResolvedMissing because the base has no such field, even when both
                    // sides added it. Anything else waits for a choice. CompareStrings never
                    // returns Same when the base value is null, so the two tests cannot overlap.
                    resolvedValue.MergeState = fieldView.CompareState == FieldCompareState.Same ? MergeState.Same : (baseField == null ? MergeState.ResolvedMissing : MergeState.UnResolved);
                    resolvedValue.Name = fieldName;
                    resolvedValue.Value = fieldValue;
                    // Holds the live field object from the base item, so later selections edit the
                    // base item's field in place; it is null when the base lacks the field.
                    resolvedValue.Field = baseField;

                    // Links the compare row to its resolved row so a caller can reach the resolved
                    // node from the compared one.
                    fieldView.ResolvedTreeItem = resolvedValue;

                    _fieldXref.Add(fieldKey, resolvedValue);

                    resolvedValueViews.Add(resolvedValue);
                }

                // Folders are built only after every view in the bucket exists, so each folder can
                // add its rows in sorted order.
                CreateFoldersForItems(ref comparedLanguageFolder, ref resolvedLanguageFolder, k.Language, k.Version, compareFieldViews, resolvedValueViews);
            }

        }

        /// <summary>
        /// Returns the first non-null name in the order source, target, base, or null when all
        /// three fields are missing.
        /// </summary>
        private string GetFieldName(SollaRo.SitecoreCommon.Data.Fields.Field sourceField, SollaRo.SitecoreCommon.Data.Fields.Field targetField, SollaRo.SitecoreCommon.Data.Fields.Field baseField)
        {
            if (sourceField == null)
            {
                if (targetField == null)
                {
                    if (baseField == null)
                    {
                        return null;
                    }
                    else
                    {
                        return baseField.Name;
                    }
                }
                else
                {
                    return targetField.Name;
                }
            }
            else
            {
                return sourceField.Name;
            }
        }

        /// <summary>
        /// Places one language/version bucket into both trees. The (null, null) bucket gets its own
        /// top-level shared folder. Any other bucket gets a version folder inside a language
        /// folder: the folder passed by reference is reused when its language matches, otherwise a
        /// new top-level folder is created and handed back through the ref parameters.
        /// </summary>
        private void CreateFoldersForItems(ref CompareFolderView comparedLanguageFolder, ref ResolvedFolderView resolvedLanguageFolder, string language, int? version, List<CompareFieldView> comparedFields, List<ResolvedValueView> resolvedFields)
        {
            //items are the merge language / merge version / merge name now been set.  
            //add them to their own special folder.  

            CompareFolderView comparedVersionFolder;
            ResolvedFolderView resolvedVersionFolder;

            if (language == null && version == null)
            {
                //shared folder
                comparedVersionFolder = new CompareFolderView();
                comparedVersionFolder.Name = SG.SharedFolderName;

                resolvedVersionFolder = new ResolvedFolderView();
                // Folder merge states start as Same and are not derived from the rows the folder
                // holds.
                resolvedVersionFolder.MergeState = MergeState.Same;
                resolvedVersionFolder.Name = SG.SharedFolderName;

                //hook resolved item to its compared item for easy update later
                comparedVersionFolder.ResolvedTreeItem = resolvedVersionFolder;

                //add to collections
                _comparedItems.Add(comparedVersionFolder);
                _resolvedItems.Add(resolvedVersionFolder);
            }
            else
            {
                // Reuse depends only on the previous bucket's language: buckets visited as (en,1)
                // then (en,2) share one folder, while a different language visited in between
                // would start a new one.
                if (comparedLanguageFolder == null || comparedLanguageFolder.FolderValue != language)
                {
                    //new language folder
                    comparedLanguageFolder = new CompareFolderView();
                    comparedLanguageFolder.FolderValue = language;
                    comparedLanguageFolder.Name = SG.LanguageFolderName;

                    resolvedLanguageFolder = new ResolvedFolderView();
                    resolvedLanguageFolder.MergeState = MergeState.Same;
                    resolvedLanguageFolder.Name = SG.LanguageFolderName;
                    resolvedLanguageFolder.Value = language;

                    //hook resolved item to its compared item for easy update later
                    comparedLanguageFolder.ResolvedTreeItem = resolvedLanguageFolder;

                    //add to collections
                    _comparedItems.Add(comparedLanguageFolder);
                    _resolvedItems.Add(resolvedLanguageFolder);
                }
                
                //add the version folder to language folder
                comparedVersionFolder = new CompareFolderView();
                comparedVersionFolder.Name = SG.VersionedFieldsFolderName;
                // Any bucket other than (null, null) must carry a version, since Nullable.Value
                // throws InvalidOperationException when it has none.
                comparedVersionFolder.FolderValue = version.Value.ToString();

                resolvedVersionFolder = new ResolvedFolderView();
                resolvedVersionFolder.MergeState = MergeState.Same;
                resolvedVersionFolder.Name = SG.VersionedFieldsFolderName;
                resolvedVersionFolder.Value = version.Value.ToString();

                //hook resolved item to its compared item for easy update later
                comparedVersionFolder.ResolvedTreeItem = resolvedVersionFolder;
                
                //add to collections
                comparedLanguageFolder.Items.Add(comparedVersionFolder);
                resolvedLanguageFolder.Items.Add(resolvedVersionFolder);
            }

            // Compare rows are ordered by the source name joined to the target name, and resolved
            // rows by the resolved name, so the two folders can list the same fields in different
            // orders when names differ between items.
            foreach (var f in comparedFields.OrderBy(f => f.SourceName + f.TargetName))
            {
                comparedVersionFolder.Items.Add(f);
            }

            foreach (var f in resolvedFields.OrderBy(f => f.Name))
            {
                resolvedVersionFolder.Items.Add(f);
            }
        }
        /// <summary>
        /// Builds one properties folder in both trees. For every property name found in any of the
        /// three items, it adds a compare row and a resolved row seeded from the base value, and
        /// records the resolved row in _propertyXref.
        /// </summary>
        private void CompareProperties(IItem baseItem, IItem sourceItem, IItem targetItem)
        {
            CompareFolderView propertyFolder = new CompareFolderView();
            propertyFolder.Name = Resources.Strings.PropertiesFolderName;

            ResolvedFolderView resolvedPropertiesFolder = new ResolvedFolderView();
            resolvedPropertiesFolder.Name = Resources.Strings.PropertiesFolderName;
            resolvedPropertiesFolder.MergeState = MergeState.Same;
            //link to resolved item
            propertyFolder.ResolvedTreeItem = resolvedPropertiesFolder;

            //add compare result and editable set
            _comparedItems.Add(propertyFolder);
            _resolvedItems.Add(resolvedPropertiesFolder);

            // The union of names from all three items means a property present in only one of them
            // still gets a row.
            foreach (var n in baseItem.Properties.Keys.Union(sourceItem.Properties.Keys)
                                                      .Union(targetItem.Properties.Keys)
                                                      .Select(n => n).Distinct()
                                                      )
            {

                // A missing name gives null, which CompareStrings reads as "not present".
                var baseValue = baseItem.Properties.ContainsKey(n) ? baseItem.Properties[n] : null;
                var sourceValue = sourceItem.Properties.ContainsKey(n) ? sourceItem.Properties[n] : null;
                var targetValue = targetItem.Properties.ContainsKey(n) ? targetItem.Properties[n] : null;

                var compareProp = CompareProperty(n, baseValue, sourceValue, targetValue);
                propertyFolder.Items.Add(compareProp);

                ResolvedPropertyView resolvedPropsView = new ResolvedPropertyView();
                resolvedPropsView.Name = n;
                resolvedPropsView.Value = baseValue;
                // Unlike fields, a property the base lacks is marked UnResolved rather than
                // ResolvedMissing.
                resolvedPropsView.MergeState = compareProp.CompareState == FieldCompareState.Same ? MergeState.Same : MergeState.UnResolved;

                //set xref and add folder
                compareProp.ResolvedTreeItem = resolvedPropsView;
                resolvedPropertiesFolder.Items.Add(resolvedPropsView);

                // Keeps one resolved row per name in _propertyXref; the Union above already yields
                // distinct names within one call.
                if (_propertyXref.ContainsKey(n))
                {
                    throw new Exception("Duplicate property name '" + n + "' found.");
                }

                _propertyXref.Add(n, resolvedPropsView);
            }
        }

        /// <summary>
        /// Records a chosen value for a property: the resolved row becomes Resolved and the value
        /// is written into the base item through the Properties indexer. LoadItems must have run
        /// first, and a name not seen during comparison throws.
        /// </summary>
        public void SelectPropertyValue(string propertyName, string newValue)
        {
            if(!_propertyXref.ContainsKey(propertyName))
            {
                throw new Exception("Unknown property name");
            }

            var resolvedProperty = _propertyXref[propertyName];
            //save the undo information
            if (!_propertyUndo.ContainsKey(propertyName))
            {
                _propertyUndo.Add(propertyName, new ResolvedPropertyView() { MergeState = resolvedProperty.MergeState, Name = resolvedProperty.Name, Value = resolvedProperty.Value });
            }

            resolvedProperty.Value = newValue;
            resolvedProperty.MergeState = MergeState.Resolved;

            //set the value in the base item
            _baseItem.Properties[resolvedProperty.Name] = newValue;
        }

        /// <summary>
        /// Restores a property's resolved row and the base item's value from the first-selection
        /// snapshot. The snapshot is kept afterwards, so repeated unselects, or a later select
        /// followed by another unselect, return to that same pre-selection state.
        /// </summary>
        public void UnselectPropertyValue(string propertyName)
        {
            if (!_propertyXref.ContainsKey(propertyName))
            {
                throw new Exception("Unknown property name");
            }
            else if (!_propertyUndo.ContainsKey(propertyName))
            {
                throw new Exception("No undo information found");
            }

            var resolvedProperty = _propertyXref[propertyName];
            //get the undo information
            var undoProperty = _propertyUndo[propertyName];

            resolvedProperty.MergeState = undoProperty.MergeState;
            resolvedProperty.Value = undoProperty.Value;

            //set the base item value
            _baseItem.Properties[resolvedProperty.Name] = undoProperty.Value;
        }

        /// <summary>
        /// Dictionary key for one field in one language and version. Dictionary uses the default
        /// equality comparer, which calls this IEquatable Equals, so lookups match by value even
        /// though Equals(object) is not overridden.
        /// </summary>
        private class FieldKey : IEquatable<FieldKey>
        {
            public Guid Id { get; set; }
            public int? Version { get; set; }
            public string Language { get; set; }

            public bool Equals(FieldKey other)
            {
                //test for equality every individual property
                return Id == other.Id && Version == other.Version && Language == other.Language;
            }

            /// <summary>
            /// XORs the hash of each component that is present. Keys that are Equal have identical
            /// components, so their hashes agree, as Dictionary requires.
            /// </summary>
            public override int GetHashCode()
            {
                //do we have a language field ??
                if (Version.HasValue)
                {
                    if (Language != null)
                    {
                        return Id.GetHashCode() ^ Version.GetHashCode() ^ Language.GetHashCode();
                    }
                    else
                    {
                        //no language field but version contained.
                        return Id.GetHashCode() ^ Version.GetHashCode();
                    }
                }
                else
                {
                    //no version
                    if (Language != null)
                    {
                        return Id.GetHashCode() ^ Language.GetHashCode();
                    }
                    else
                    {
                        //no language or version
                        return Id.GetHashCode();
                    }
                }
            }
        }

        /// <summary>
        /// Applies a chosen value to one field of the base item and returns the updated resolved
        /// row so the caller can refresh it. A null value removes the field from the base and marks
        /// the row ResolvedMissing. Any other value edits the existing base field in place, or,
        /// when the base has none, creates a field with this id, language and version and adds it.
        /// </summary>
        public ResolvedValueView SelectFieldValue(Guid id, string fieldName, string language, int? version, string newValue)
        {
            FieldKey key = new FieldKey();
            key.Id = id;
            key.Language = language;
            key.Version = version;

            if (!_fieldXref.ContainsKey(key))
            {
                throw new Exception("Field not found in engine");
            }

            var resolvedValue = _fieldXref[key];

            // The snapshot keeps a reference to the original field object. That object is then
            // edited in place below, so its own Value and Name stop holding the old text, which is
            // why the snapshot also copies Value and Name.
            if (!_fieldUndo.ContainsKey(key))
            {
                //save the undo
                _fieldUndo.Add(key, new ResolvedValueView()
                {
                    Id = resolvedValue.Id,
                    MergeState = resolvedValue.MergeState,
                    Name = resolvedValue.Name,
                    Value = resolvedValue.Value,
                    Field = resolvedValue.Field
                });
            }

            resolvedValue.Value = newValue;
            resolvedValue.Name = fieldName;
            if (newValue == null)
            {
                //remove the field
                _baseItem.Fields.Remove(resolvedValue.Field);
                resolvedValue.Field = null;
                resolvedValue.MergeState = MergeState.ResolvedMissing;
            }
            else
            {
                //set it to resolved
                resolvedValue.MergeState = MergeState.Resolved;

                //does the base item contain this field
                if (resolvedValue.Field != null)
                {
                    // This is the same object held by the base item's field list and referenced by
                    // the undo snapshot.
                    resolvedValue.Field.Value = newValue;
                    resolvedValue.Field.Name = fieldName;
                }
                else
                {
                    //add it
                    var baseField = new SollaRo.SitecoreCommon.Data.Fields.Field()
                    {
                        Name = fieldName, Language = language, Version = version, ID = id, Value = newValue
                    };

                    resolvedValue.Field = baseField;
                    _baseItem.Fields.Add(baseField);
                }
            }

            return resolvedValue;
        }

        /// <summary>
        /// Reverses SelectFieldValue using the first-selection snapshot. If base "a" was selected
        /// to "b", the same object was edited, so only its value and name go back to "a". If base
        /// "a" was selected to null, the field was removed, so the original object is added back
        /// and reset. If the base lacked the field and "x" was selected, there is no original
        /// object, so the created field is removed again. The snapshot is kept, so later selections
        /// share this undo point.
        /// </summary>
        public ResolvedValueView UnselectFieldValue(Guid id, string language, int? version)
        {
            FieldKey key = new FieldKey();
            key.Id = id;
            key.Language = language;
            key.Version = version;

            if (!_fieldXref.ContainsKey(key))
            {
                throw new Exception("Field not found in engine");
            }
            else if(!_fieldUndo.ContainsKey(key))
            {
                throw new Exception("Undo info not found");
            }

            var resolvedValue = _fieldXref[key];
            var undoValue = _fieldUndo[key];
            resolvedValue.Value = undoValue.Value;
            resolvedValue.Name = undoValue.Name;
            resolvedValue.MergeState = undoValue.MergeState;

            var currentField = resolvedValue.Field;
            resolvedValue.Field = undoValue.Field;
            if (resolvedValue.Field != null)
            {
                // The original field is added back only when a different object, or none, now
                // stands in its place, so undoing an in-place edit does not add a second copy.
                if (currentField != resolvedValue.Field)
                {
                    //put the original field back in base
                    if (currentField != null)
                    {
                        _baseItem.Fields.Remove(currentField);
                    }
                    _baseItem.Fields.Add(resolvedValue.Field);
                }
                // Needed because the original object may have been edited in place; the snapshot's
                // copied Value and Name hold the pre-selection text.
                resolvedValue.Field.Value = undoValue.Value;
                resolvedValue.Field.Name = undoValue.Name;
            }
            else
            {
                //remove the item in base
                _baseItem.Fields.Remove(currentField);
            }

            return resolvedValue;
        }

        /// <summary>
        /// Top-level nodes of the compare tree in creation order: the properties folder, then the
        /// shared and language folders.
        /// </summary>
        private List<ISplittableTreeItem> _comparedItems;
        /// <summary>
        /// Top-level nodes of the resolved tree, created in step with _comparedItems.
        /// </summary>
        private List<IResolvedTreeItem> _resolvedItems;
        /// <summary>
        /// Maps a property name to its resolved row, the same object held in the resolved tree, so
        /// edits made through it show in the tree.
        /// </summary>
        private Dictionary<string, ResolvedPropertyView> _propertyXref;
        /// <summary>
        /// Maps id, language and version to the resolved field row, the same object held in a
        /// resolved version or shared folder.
        /// </summary>
        private Dictionary<FieldKey, ResolvedValueView> _fieldXref;
        
        //Undo information
        private Dictionary<FieldKey, ResolvedValueView> _fieldUndo;
        /// <summary>
        /// Undo snapshots, keyed like the cross-references, are filled on the first selection of an
        /// entry and cleared only by LoadItems.
        /// </summary>
        private Dictionary<string, ResolvedPropertyView> _propertyUndo;

        /// <summary>
        /// The merge output: selections and undos write into this item's properties and field list.
        /// </summary>
        private IItem _baseItem;
    }

    
}
