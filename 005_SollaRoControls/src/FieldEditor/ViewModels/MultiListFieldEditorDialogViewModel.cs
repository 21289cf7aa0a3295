/*
 * Turns two bar-separated guid lists into aligned rows. Equal guids go on the same row, and
 * unmatched entries get rows of their own, in their original order. PopulateFieldLines walks both
 * lists with two cursors and uses FindMinMatch and FindMatch to locate the nearest point where
 * they agree again. It emits one-sided rows up to that point and then a paired row. Each row's
 * delete event removes it from FieldLines, and on accept UpdateModelContent reads the remaining
 * rows back into two bar-separated strings.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using SollaRo.Controls.FieldEditor.Contracts;
using SollaRo.Controls.FieldEditor.Models;
using SollaRo.Controls.SitecoreGuid.ViewModels;

#endregion

namespace SollaRo.Controls.FieldEditor.ViewModels
{
    public class MultiListFieldEditorDialogViewModel: FieldEditorDialogViewModel
    {
        #region MemberVariables
        /// <summary>
        /// Turns each guid into display text for the row view models; in design mode the nested
        /// designer resolver is used.
        /// </summary>
        private IGuidResolver _guidResolver;
        #endregion
 
       #region Constructor

       // constructors

       public MultiListFieldEditorDialogViewModel()
       {

            // Outside a designer, this parameterless constructor leaves the resolver and both
            // contents unset and builds no rows.
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
           {
               _guidResolver = new DesignerGuidResolver();
               LeftContent = "{A3D24E41-985C-4866-BC52-0CAE2EA2E429}|{88EA94AF-067B-4AF0-9F4A-182D3EE0176C}|{4DD8B3D2-0A5A-4D68-9AF8-D58318898FC2}|{73C98496-32E3-4D5B-AD94-F753E27D391A}|{13C98496-32E3-4D5B-AD94-F753E27D391A}|{253A32C6-E89D-423F-A6B6-0D067B10B449}";
               RightContent = "{4B61BD86-1D38-4EF2-871F-0141E5B6D2B5}|{88EA94AF-067B-4AF0-9F4A-182D3EE0176C}|{73C98496-32E3-4D5B-AD94-F753E27D391A}|{253A32C6-E89D-423F-A6B6-0D067B10B449}|{0B0517CA-EB97-400F-AB05-F1651BB8CED1}|{13C98496-32E3-4D5B-AD94-F753E27D391A}|{2B51D49F-31A1-4185-AA5B-134CFB04056D}";
               PopulateFieldLines();
           }
       }

       public MultiListFieldEditorDialogViewModel(IGuidResolver guidResolver, string leftContent, string rightContent)
       {
           
           _guidResolver = guidResolver;
           LeftContent = leftContent;
           RightContent = rightContent;
           // Read-only flags stay false while rows are built here; setting them afterwards still
           // reaches these rows through the base setters.
           AllowMouseHighlight = true;
           AllowDragAndDrop = true;
           PopulateFieldLines();
       }
        #endregion

        #region Methods
        private void PopulateFieldLines()
       {

           Guid[] leftGuidList = ParseGuidArray(LeftContent);
           Guid[] rightGuidList = ParseGuidArray(RightContent);

           int leftListPos = 0;
           int rightListPos = 0;

           // Each pass emits the rows before the next match and then one more row, so at least one
           // cursor advances whenever either list has entries left.
           while ((leftListPos < leftGuidList.Length) || (rightListPos < rightGuidList.Length))
           {
               // posDiffLeft is the smallest left index holding any remaining right guid, and
               // posDiffRight is the reverse; each equals its list's length when nothing matches.
               int posDiffLeft = FindMinMatch(leftGuidList, leftListPos, rightGuidList, rightListPos);
               int posDiffRight = FindMinMatch(rightGuidList, rightListPos, leftGuidList, leftListPos);
               
               // calculate the number of positions each pointer needs to advance to bring the list back into sync

               // move the pointer with the smallest movement first
               if (posDiffLeft - leftListPos < posDiffRight - rightListPos)
               {
                   // A value equal to the list length means no match. In that case both targets
                   // stay as computed, and everything left on each side becomes one-sided rows.
                   if (posDiffLeft < leftGuidList.Length)
                   {
                       posDiffRight = FindMatch(rightGuidList, rightListPos, leftGuidList[posDiffLeft]);
                   }
               }
               else if (posDiffRight < rightGuidList.Length)
               {
                   // The nearer match wins, and the other target is reset to where that same guid
                   // sits, so both targets point at one shared guid. Example: for left A B C and
                   // right B C, posDiffLeft is 1 and posDiffRight is 0. The right side wins, and
                   // posDiffLeft becomes the index of B in left, which is 1.
                   posDiffLeft = FindMatch(leftGuidList, leftListPos, rightGuidList[posDiffRight]);
               }

               // Left entries before the match get rows with only a left guid; each row copies the
               // dialog's current read-only flags.
               while (leftListPos < posDiffLeft)
               {
                   var newFieldLine = new MultiListFieldLineViewModel
                                      {
                                          Model = new MultiListFieldLineModel
                                                  {   LeftGuid = new SitecoreGuidViewModel(_guidResolver, leftGuidList[leftListPos++]),
                                                      LeftReadOnly = LeftReadOnly,
                                                      RightReadOnly = RightReadOnly
                                                  }
                                      };

                   // Every row is wired to the delete handler so its delete command can remove it
                   // from FieldLines.
                   newFieldLine.DeleteItemLink += NewFieldLine_DeleteFieldLine;
                   FieldLines.Add(newFieldLine);
               }

               while (rightListPos < posDiffRight)
               {
                   var newFieldLine = new MultiListFieldLineViewModel
                                      {
                                          Model = new MultiListFieldLineModel
                                                  {   RightGuid = new SitecoreGuidViewModel(_guidResolver, rightGuidList[rightListPos++]),
                                                      LeftReadOnly = LeftReadOnly,
                                                      RightReadOnly = RightReadOnly
                                                  }
                                      };

                   newFieldLine.DeleteItemLink += NewFieldLine_DeleteFieldLine;
                   FieldLines.Add(newFieldLine);
               }

               // This row takes the next guid from each side, which is the matched pair when a
               // match was found; if one list is exhausted, the row is one-sided. In the example,
               // the first pass yields A alone on the left, then B on both sides; the next pass
               // pairs C with C.
               if (leftListPos < leftGuidList.Length || rightListPos < rightGuidList.Length)
               {
                   var newFieldLine = new MultiListFieldLineViewModel
                                      {
                                          Model = new MultiListFieldLineModel
                                                  {
                                                      LeftGuid = leftListPos < leftGuidList.Length ? new SitecoreGuidViewModel(_guidResolver, leftGuidList[leftListPos++]) : null,
                                                      RightGuid = rightListPos < rightGuidList.Length ? new SitecoreGuidViewModel(_guidResolver, rightGuidList[rightListPos++]) : null,
                                                      LeftReadOnly = LeftReadOnly,
                                                      RightReadOnly = RightReadOnly
                                                  }
                                      };

                   newFieldLine.DeleteItemLink += NewFieldLine_DeleteFieldLine;
                   FieldLines.Add(newFieldLine);
               }
           }
       }

       /// <summary>
       /// Raised by a row's delete command; the row is removed from FieldLines and so is left out
       /// of the written-back content.
       /// </summary>
       void NewFieldLine_DeleteFieldLine(object sender, EventArgs e)
       {
           var fieldLine = sender as MultiListFieldLineViewModel;
           if (sender != null)
           {
               FieldLines.Remove(fieldLine);
           }
       }

       /// <summary>
       /// Returns the lowest index in guidList, from listPos on, that holds any guid from
       /// matchGuidList at matchStartPos or later, or guidList.Length if none does.
       /// </summary>
       private int FindMinMatch(Guid[] guidList, int listPos, Guid[] matchGuidList, int matchStartPos)
       {
           // Starting at the length makes "no match" the result when nothing is found or
           // matchGuidList is already exhausted.
           int minMatch = guidList.Length;

           for (int matchPos = matchStartPos; matchPos < matchGuidList.Length; matchPos++)
           {
               int matchPosResult = FindMatch(guidList, listPos, matchGuidList[matchPos]);
               if (matchPosResult < minMatch)
               {
                   minMatch = matchPosResult;
               }

               // The scan stops early once the best index equals listPos,
               // so later candidates are not searched.
               if (minMatch <= listPos)
               {
                   break;
               }
           }

           return minMatch;
       }

       /// <summary>
       /// Searches linearly from listPos and returns the first index holding guidToMatch, or
       /// guidList.Length when the guid is absent or listPos is already at the end.
       /// </summary>
       private int FindMatch(Guid[] guidList, int listPos, Guid guidToMatch)
       {
           while (listPos < guidList.Length)
           {
               if (guidList[listPos] == guidToMatch)
               {
                   return listPos;
               }
               listPos++;
           } 

           return listPos;
       }

        private Guid[] ParseGuidArray(string barSeperatedListOfGuids)
        {
            // Null or empty text yields an empty array, so that side contributes no rows of its
            // own.
            if (string.IsNullOrEmpty(barSeperatedListOfGuids))
            {
                return new Guid[0];
            }
         
            var guidList = new List<Guid>();
            // Empty segments from doubled or trailing bars are dropped, and entries that do not
            // parse as guids are skipped silently, so neither becomes a row or survives the
            // write-back.
            var guidStringList = barSeperatedListOfGuids.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

            foreach (string guidString in guidStringList)
            {
                Guid guidValue;
                if (Guid.TryParse(guidString, out guidValue))
                {
                    guidList.Add(guidValue);
                }
            }

            return guidList.ToArray();
        }

        protected override void UpdateModelContent()
        {
            // Rows keep their aligned order, and rows with no guid on a side are skipped. Each
            // guid is written in braced uppercase form and joined with bars, so input in any other
            // accepted format comes back in that form; a side with no guids becomes an empty
            // string.
            LeftContent = string.Join("|", FieldLines.OfType<MultiListFieldLineViewModel>().Where(fl => fl.Model.LeftGuid != null).Select(fl => fl.Model.LeftGuid.Model.GuidValue.ToString("B").ToUpper()));
            RightContent = string.Join("|", FieldLines.OfType<MultiListFieldLineViewModel>().Where(fl => fl.Model.RightGuid != null).Select(fl => fl.Model.RightGuid.Model.GuidValue.ToString("B").ToUpper()));
        }
        #endregion

        #region DesignerGuidResolver
        class DesignerGuidResolver : IGuidResolver
        {
            public string GetGuidPath(Guid guid)
            {
                // Design-time display text is built from the guid itself, so the designer needs no
                // lookup.
                return "Text for " + guid;
            }
        }
        #endregion
    }
}
