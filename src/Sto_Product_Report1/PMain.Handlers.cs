/*
 * Handles UI events for a plugin form that shows data in four grid views and three exportable
 * grids. ApplyColumnVisibility first makes columns visible again in all four views. It then hides
 * fixed sets of them, depending on the mode combo box and the is_can_see_cost flag. Two paths open
 * a row: a double-click on SecondGridView, and OpenFocusedDetail on whichever view of mainGrid has
 * focus. Both read two fields from the focused row, pass them to OpenExtForm, and call
 * OnRebuildRequested when it returns true. Three export handlers pass a lookup value and a grid to
 * ToExcel, and SyncViewScrollPosition copies MainGridView's horizontal scroll offset into matching
 * views of mainGrid.
 */
using System;
using System.Data;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using PluginInterface;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Base;

namespace Sto_Product_Report1
{
    public partial class PMain : PluginInterface.FormPlugin
    {
        /// <summary>
        /// Resets and then narrows column visibility in MainGridView, ThirdGridView, SecondGridView
        /// and FourthGridView. Every hide step runs after the reset loops, so changing the mode
        /// brings back columns that an earlier call hid. With mode index 1 and is_can_see_cost
        /// true, or with any index other than 0 and 1, nothing is hidden after the reset and the
        /// views keep every column the loops made visible.
        /// </summary>
        private void ApplyColumnVisibility(object sender, EventArgs e)
        {
            // In the first three views, a column is forced visible unless its field name is longer
            // than nine characters and its first nine characters equal the lookup value. Columns
            // that match keep whatever visibility they already had, since nothing in this method
            // sets them either way.
            for (int i = 0; i < MainGridView.Columns.Count; i++)
            {
                // The length test comes first, so the || short-circuits and Substring(0, 9) is
                // only called on names of ten or more characters. For example, a 12-character name
                // is compared on its first 9, while a 9-character name is shown without any
                // comparison.
                if (
                    (MainGridView.Columns[i].FieldName.Length <= 9)
                    || (
                        MainGridView.Columns[i].FieldName.Substring(0, 9) != StringLookup.bq(825789829)
                        )
                    )
                {
                    // Setting Visible to true here is what undoes any hiding left over from an
                    // earlier mode.
                    MainGridView.Columns[i].Visible = true;
                }
            }

            // Same prefix rule as for MainGridView, applied to ThirdGridView.
            for (int i = 0; i < ThirdGridView.Columns.Count; i++)
            {
                if (
                    (ThirdGridView.Columns[i].FieldName.Length <= 9)
                    || (
                        ThirdGridView.Columns[i].FieldName.Substring(0, 9) != StringLookup.bq(825789829)
                        )
                    )
                {
                    ThirdGridView.Columns[i].Visible = true;
                }
            }

            // Same prefix rule again, for SecondGridView.
            for (int i = 0; i < SecondGridView.Columns.Count; i++)
            {
                if (
                    (SecondGridView.Columns[i].FieldName.Length <= 9)
                    || (
                        SecondGridView.Columns[i].FieldName.Substring(0, 9) != StringLookup.bq(825789829)
                        )
                    )
                {
                    SecondGridView.Columns[i].Visible = true;
                }
            }

            // FourthGridView has no field-name exception: each of its columns is made visible
            // before the mode checks, with no prefix comparison.
            for (int i = 0; i < FourthGridView.Columns.Count; i++)
            {
                FourthGridView.Columns[i].Visible = true;
            }

            // Mode index 0 hides the widest set: 29 named columns in each of the first three views
            // and 21 in FourthGridView. It does so regardless of is_can_see_cost.
            if (ModeComboBox.SelectedIndex == 0)
            {
                // The same 29 lookup keys are used, in the same order, for MainGridView,
                // ThirdGridView and SecondGridView. A column added to or removed from this list
                // must be changed in all three blocks to keep the views in step.
                MainGridView.Columns[StringLookup.bq(825788702)].Visible = false;
                MainGridView.Columns[StringLookup.bq(825788687)].Visible = false;
                MainGridView.Columns[StringLookup.bq(825788774)].Visible = false;
                MainGridView.Columns[StringLookup.bq(825788760)].Visible = false;
                MainGridView.Columns[StringLookup.bq(825788592)].Visible = false;
                MainGridView.Columns[StringLookup.bq(825788579)].Visible = false;
                MainGridView.Columns[StringLookup.bq(825788574)].Visible = false;
                MainGridView.Columns[StringLookup.bq(825788656)].Visible = false;
                MainGridView.Columns[StringLookup.bq(825788648)].Visible = false;
                MainGridView.Columns[StringLookup.bq(825788635)].Visible = false;
                MainGridView.Columns[StringLookup.bq(825789115)].Visible = false;
                MainGridView.Columns[StringLookup.bq(825788468)].Visible = false;
                MainGridView.Columns[StringLookup.bq(825788456)].Visible = false;
                MainGridView.Columns[StringLookup.bq(825788420)].Visible = false;
                MainGridView.Columns[StringLookup.bq(825788535)].Visible = false;
                MainGridView.Columns[StringLookup.bq(825788496)].Visible = false;
                MainGridView.Columns[StringLookup.bq(825788483)].Visible = false;
                MainGridView.Columns[StringLookup.bq(825789372)].Visible = false;
                MainGridView.Columns[StringLookup.bq(825789331)].Visible = false;
                MainGridView.Columns[StringLookup.bq(825789077)].Visible = false;
                MainGridView.Columns[StringLookup.bq(825789431)].Visible = false;
                MainGridView.Columns[StringLookup.bq(825789420)].Visible = false;
                MainGridView.Columns[StringLookup.bq(825789385)].Visible = false;
                MainGridView.Columns[StringLookup.bq(825789245)].Visible = false;
                MainGridView.Columns[StringLookup.bq(825789207)].Visible = false;
                MainGridView.Columns[StringLookup.bq(825789196)].Visible = false;
                MainGridView.Columns[StringLookup.bq(825789168)].Visible = false;
                MainGridView.Columns[StringLookup.bq(825789287)].Visible = false;
                MainGridView.Columns[StringLookup.bq(825789277)].Visible = false;

                // Same 29 keys as the MainGridView block above.
                ThirdGridView.Columns[StringLookup.bq(825788702)].Visible = false;
                ThirdGridView.Columns[StringLookup.bq(825788687)].Visible = false;
                ThirdGridView.Columns[StringLookup.bq(825788774)].Visible = false;
                ThirdGridView.Columns[StringLookup.bq(825788760)].Visible = false;
                ThirdGridView.Columns[StringLookup.bq(825788592)].Visible = false;
                ThirdGridView.Columns[StringLookup.bq(825788579)].Visible = false;
                ThirdGridView.Columns[StringLookup.bq(825788574)].Visible = false;
                ThirdGridView.Columns[StringLookup.bq(825788656)].Visible = false;
                ThirdGridView.Columns[StringLookup.bq(825788648)].Visible = false;
                ThirdGridView.Columns[StringLookup.bq(825788635)].Visible = false;
                ThirdGridView.Columns[StringLookup.bq(825789115)].Visible = false;
                ThirdGridView.Columns[StringLookup.bq(825788468)].Visible = false;
                ThirdGridView.Columns[StringLookup.bq(825788456)].Visible = false;
                ThirdGridView.Columns[StringLookup.bq(825788420)].Visible = false;
                ThirdGridView.Columns[StringLookup.bq(825788535)].Visible = false;
                ThirdGridView.Columns[StringLookup.bq(825788496)].Visible = false;
                ThirdGridView.Columns[StringLookup.bq(825788483)].Visible = false;
                ThirdGridView.Columns[StringLookup.bq(825789372)].Visible = false;
                ThirdGridView.Columns[StringLookup.bq(825789331)].Visible = false;
                ThirdGridView.Columns[StringLookup.bq(825789077)].Visible = false;
                ThirdGridView.Columns[StringLookup.bq(825789431)].Visible = false;
                ThirdGridView.Columns[StringLookup.bq(825789420)].Visible = false;
                ThirdGridView.Columns[StringLookup.bq(825789385)].Visible = false;
                ThirdGridView.Columns[StringLookup.bq(825789245)].Visible = false;
                ThirdGridView.Columns[StringLookup.bq(825789207)].Visible = false;
                ThirdGridView.Columns[StringLookup.bq(825789196)].Visible = false;
                ThirdGridView.Columns[StringLookup.bq(825789168)].Visible = false;
                ThirdGridView.Columns[StringLookup.bq(825789287)].Visible = false;
                ThirdGridView.Columns[StringLookup.bq(825789277)].Visible = false;

                // Same 29 keys again, for SecondGridView.
                SecondGridView.Columns[StringLookup.bq(825788702)].Visible = false;
                SecondGridView.Columns[StringLookup.bq(825788687)].Visible = false;
                SecondGridView.Columns[StringLookup.bq(825788774)].Visible = false;
                SecondGridView.Columns[StringLookup.bq(825788760)].Visible = false;
                SecondGridView.Columns[StringLookup.bq(825788592)].Visible = false;
                SecondGridView.Columns[StringLookup.bq(825788579)].Visible = false;
                SecondGridView.Columns[StringLookup.bq(825788574)].Visible = false;
                SecondGridView.Columns[StringLookup.bq(825788656)].Visible = false;
                SecondGridView.Columns[StringLookup.bq(825788648)].Visible = false;
                SecondGridView.Columns[StringLookup.bq(825788635)].Visible = false;
                SecondGridView.Columns[StringLookup.bq(825789115)].Visible = false;
                SecondGridView.Columns[StringLookup.bq(825788468)].Visible = false;
                SecondGridView.Columns[StringLookup.bq(825788456)].Visible = false;
                SecondGridView.Columns[StringLookup.bq(825788420)].Visible = false;
                SecondGridView.Columns[StringLookup.bq(825788535)].Visible = false;
                SecondGridView.Columns[StringLookup.bq(825788496)].Visible = false;
                SecondGridView.Columns[StringLookup.bq(825788483)].Visible = false;
                SecondGridView.Columns[StringLookup.bq(825789372)].Visible = false;
                SecondGridView.Columns[StringLookup.bq(825789331)].Visible = false;
                SecondGridView.Columns[StringLookup.bq(825789077)].Visible = false;
                SecondGridView.Columns[StringLookup.bq(825789431)].Visible = false;
                SecondGridView.Columns[StringLookup.bq(825789420)].Visible = false;
                SecondGridView.Columns[StringLookup.bq(825789385)].Visible = false;
                SecondGridView.Columns[StringLookup.bq(825789245)].Visible = false;
                SecondGridView.Columns[StringLookup.bq(825789207)].Visible = false;
                SecondGridView.Columns[StringLookup.bq(825789196)].Visible = false;
                SecondGridView.Columns[StringLookup.bq(825789168)].Visible = false;
                SecondGridView.Columns[StringLookup.bq(825789287)].Visible = false;
                SecondGridView.Columns[StringLookup.bq(825789277)].Visible = false;

                // FourthGridView's list takes 21 of the 29 keys used above and leaves out the
                // other eight. Its index-0 hide set is therefore narrower than in the other three
                // views.
                FourthGridView.Columns[StringLookup.bq(825788687)].Visible = false;
                FourthGridView.Columns[StringLookup.bq(825788760)].Visible = false;
                FourthGridView.Columns[StringLookup.bq(825788592)].Visible = false;
                FourthGridView.Columns[StringLookup.bq(825788579)].Visible = false;
                FourthGridView.Columns[StringLookup.bq(825788656)].Visible = false;
                FourthGridView.Columns[StringLookup.bq(825788635)].Visible = false;
                FourthGridView.Columns[StringLookup.bq(825789115)].Visible = false;
                FourthGridView.Columns[StringLookup.bq(825788468)].Visible = false;
                FourthGridView.Columns[StringLookup.bq(825788456)].Visible = false;
                FourthGridView.Columns[StringLookup.bq(825788535)].Visible = false;
                FourthGridView.Columns[StringLookup.bq(825788483)].Visible = false;
                FourthGridView.Columns[StringLookup.bq(825789372)].Visible = false;
                FourthGridView.Columns[StringLookup.bq(825789331)].Visible = false;
                FourthGridView.Columns[StringLookup.bq(825789077)].Visible = false;
                FourthGridView.Columns[StringLookup.bq(825789431)].Visible = false;
                FourthGridView.Columns[StringLookup.bq(825789420)].Visible = false;
                FourthGridView.Columns[StringLookup.bq(825789245)].Visible = false;
                FourthGridView.Columns[StringLookup.bq(825789196)].Visible = false;
                FourthGridView.Columns[StringLookup.bq(825789168)].Visible = false;
                FourthGridView.Columns[StringLookup.bq(825789287)].Visible = false;
                FourthGridView.Columns[StringLookup.bq(825789277)].Visible = false;
            }

            // Index 1 hides columns only when is_can_see_cost is false. The 16 keys per view here
            // are all drawn from the index-0 list, so this is a smaller subset of what mode 0
            // hides.
            if (ModeComboBox.SelectedIndex == 1 && !is_can_see_cost)
            {
                // The same 16 keys are repeated in order for MainGridView, ThirdGridView and
                // SecondGridView, so edits must be mirrored across the three blocks.
                MainGridView.Columns[StringLookup.bq(825788702)].Visible = false;
                MainGridView.Columns[StringLookup.bq(825788687)].Visible = false;
                MainGridView.Columns[StringLookup.bq(825788592)].Visible = false;
                MainGridView.Columns[StringLookup.bq(825788579)].Visible = false;
                MainGridView.Columns[StringLookup.bq(825788574)].Visible = false;
                MainGridView.Columns[StringLookup.bq(825788656)].Visible = false;
                MainGridView.Columns[StringLookup.bq(825788468)].Visible = false;
                MainGridView.Columns[StringLookup.bq(825788456)].Visible = false;
                MainGridView.Columns[StringLookup.bq(825788420)].Visible = false;
                MainGridView.Columns[StringLookup.bq(825788535)].Visible = false;
                MainGridView.Columns[StringLookup.bq(825789431)].Visible = false;
                MainGridView.Columns[StringLookup.bq(825789420)].Visible = false;
                MainGridView.Columns[StringLookup.bq(825789385)].Visible = false;
                MainGridView.Columns[StringLookup.bq(825789245)].Visible = false;
                MainGridView.Columns[StringLookup.bq(825789287)].Visible = false;
                MainGridView.Columns[StringLookup.bq(825789277)].Visible = false;

                ThirdGridView.Columns[StringLookup.bq(825788702)].Visible = false;
                ThirdGridView.Columns[StringLookup.bq(825788687)].Visible = false;
                ThirdGridView.Columns[StringLookup.bq(825788592)].Visible = false;
                ThirdGridView.Columns[StringLookup.bq(825788579)].Visible = false;
                ThirdGridView.Columns[StringLookup.bq(825788574)].Visible = false;
                ThirdGridView.Columns[StringLookup.bq(825788656)].Visible = false;
                ThirdGridView.Columns[StringLookup.bq(825788468)].Visible = false;
                ThirdGridView.Columns[StringLookup.bq(825788456)].Visible = false;
                ThirdGridView.Columns[StringLookup.bq(825788420)].Visible = false;
                ThirdGridView.Columns[StringLookup.bq(825788535)].Visible = false;
                ThirdGridView.Columns[StringLookup.bq(825789431)].Visible = false;
                ThirdGridView.Columns[StringLookup.bq(825789420)].Visible = false;
                ThirdGridView.Columns[StringLookup.bq(825789385)].Visible = false;
                ThirdGridView.Columns[StringLookup.bq(825789245)].Visible = false;
                ThirdGridView.Columns[StringLookup.bq(825789287)].Visible = false;
                ThirdGridView.Columns[StringLookup.bq(825789277)].Visible = false;

                SecondGridView.Columns[StringLookup.bq(825788702)].Visible = false;
                SecondGridView.Columns[StringLookup.bq(825788687)].Visible = false;
                SecondGridView.Columns[StringLookup.bq(825788592)].Visible = false;
                SecondGridView.Columns[StringLookup.bq(825788579)].Visible = false;
                SecondGridView.Columns[StringLookup.bq(825788574)].Visible = false;
                SecondGridView.Columns[StringLookup.bq(825788656)].Visible = false;
                SecondGridView.Columns[StringLookup.bq(825788468)].Visible = false;
                SecondGridView.Columns[StringLookup.bq(825788456)].Visible = false;
                SecondGridView.Columns[StringLookup.bq(825788420)].Visible = false;
                SecondGridView.Columns[StringLookup.bq(825788535)].Visible = false;
                SecondGridView.Columns[StringLookup.bq(825789431)].Visible = false;
                SecondGridView.Columns[StringLookup.bq(825789420)].Visible = false;
                SecondGridView.Columns[StringLookup.bq(825789385)].Visible = false;
                SecondGridView.Columns[StringLookup.bq(825789245)].Visible = false;
                SecondGridView.Columns[StringLookup.bq(825789287)].Visible = false;
                SecondGridView.Columns[StringLookup.bq(825789277)].Visible = false;

                // FourthGridView hides 12 of those 16 keys. The four it skips are also absent from
                // its index-0 list above, so its two lists stay consistent with each other.
                FourthGridView.Columns[StringLookup.bq(825788687)].Visible = false;
                FourthGridView.Columns[StringLookup.bq(825788592)].Visible = false;
                FourthGridView.Columns[StringLookup.bq(825788579)].Visible = false;
                FourthGridView.Columns[StringLookup.bq(825788656)].Visible = false;
                FourthGridView.Columns[StringLookup.bq(825788468)].Visible = false;
                FourthGridView.Columns[StringLookup.bq(825788456)].Visible = false;
                FourthGridView.Columns[StringLookup.bq(825788535)].Visible = false;
                FourthGridView.Columns[StringLookup.bq(825789431)].Visible = false;
                FourthGridView.Columns[StringLookup.bq(825789420)].Visible = false;
                FourthGridView.Columns[StringLookup.bq(825789245)].Visible = false;
                FourthGridView.Columns[StringLookup.bq(825789287)].Visible = false;
                FourthGridView.Columns[StringLookup.bq(825789277)].Visible = false;
            }
        }

        private void OnFormClosed(object sender, FormClosedEventArgs e)
        {

        }

        /// <summary>
        /// Exports mainGrid through ToExcel, passing the lookup value as its first argument.
        /// </summary>
        private void ExportMainToExcel(object sender, EventArgs e)
        {
            ToExcel(StringLookup.bq(825790379), mainGrid);
        }

        /// <summary>
        /// Same export path, applied to detailGrid.
        /// </summary>
        private void ExportDetailToExcel(object sender, EventArgs e)
        {
            ToExcel(StringLookup.bq(825790449), detailGrid);
        }

        /// <summary>
        /// Same export path, applied to summaryGrid.
        /// </summary>
        private void ExportSummaryToExcel(object sender, EventArgs e)
        {
            ToExcel(StringLookup.bq(825790430), summaryGrid);
        }

        /// <summary>
        /// Keeps other views of mainGrid horizontally aligned with MainGridView by copying its
        /// LeftCoord, the horizontal scroll offset, into them.
        /// </summary>
        private void SyncViewScrollPosition(object sender, EventArgs e)
        {
            for (int i = 0; i < mainGrid.Views.Count; i++)
            {
                // Views are matched by Name against the lookup value. Every view with that name,
                // not only the first, receives the offset; views with other names are left
                // untouched.
                if (mainGrid.Views[i].Name == StringLookup.bq(825790255))
                {
                    (mainGrid.Views[i] as GridView).LeftCoord = MainGridView.LeftCoord;
                }
            }
        }

        /// <summary>
        /// Opens the record behind a double-clicked row of SecondGridView and calls
        /// OnRebuildRequested when OpenExtForm returns true.
        /// </summary>
        private void OnDetailGridDoubleClick(object sender, MouseEventArgs e)
        {
            // Returns early whenever _static._MouseCheck rejects the mouse event for
            // SecondGridView. Only double-clicks it accepts go on to read the focused row.
            if (!_static._MouseCheck(e, SecondGridView))
                return;

            string 原始單號 = string.Empty;
            // Reading the field is wrapped so that any exception, for example when no data row is
            // focused, ends the handler quietly instead of surfacing an error to the user.
            try
            {
                原始單號 = SecondGridView.GetFocusedDataRow()[StringLookup.bq(825790237)].ToString();
            }
            catch
            {
                return;
            }

            // A row with an empty value in that field opens nothing and triggers no rebuild.
            if (原始單號 == string.Empty)
                return;

            // The focused row is fetched again here, and its second field is passed to OpenExtForm
            // alongside the first.
            DataRow DR = SecondGridView.GetFocusedDataRow();

            // OnRebuildRequested receives null for both its sender and its event arguments.
            if (OpenExtForm(原始單號, DR[StringLookup.bq(825790219)].ToString()))
                OnRebuildRequested(null, null);
        }

        /// <summary>
        /// Runs the same open-and-rebuild flow as the double-click handler, but for whichever view
        /// of mainGrid currently has focus rather than a fixed view.
        /// </summary>
        private void OpenFocusedDetail(object sender, EventArgs e)
        {
            // FocusedView may be a child view of mainGrid rather than MainGridView itself. The row
            // read below therefore comes from the view the user focused.
            GridView GV = mainGrid.FocusedView as GridView;

            // Negative row handles, which the grid uses for group rows and other non-data rows,
            // are rejected before GetFocusedDataRow is called.
            if (GV.FocusedRowHandle < 0)
                return;

            DataRow DR = GV.GetFocusedDataRow();

            // The focused view's rows must carry this field and the one read below, because both
            // values are read directly from the row.
            string 原始單號 = DR[StringLookup.bq(825790237)].ToString();

            if (原始單號 == string.Empty)
                return;

            // A true result from OpenExtForm triggers the same rebuild, with null arguments, as
            // the double-click path.
            if (OpenExtForm(原始單號, DR[StringLookup.bq(825790219)].ToString()))
                OnRebuildRequested(null, null);
        }

        /// <summary>
        /// 清除任何使用中的資源。
        /// </summary>
        /// <param name="disposing">如果應該處置 Managed 資源則為 true，否則為 false。</param>
        protected override void Dispose(bool disposing)
        {
            // The component container is disposed only on an explicit Dispose call, not from a
            // finalizer, and only if one was created.
            if (disposing && (Components != null))
            {
                Components.Dispose();
            }
            // This call runs on both paths, so the base FormPlugin also releases its own
            // resources.
            base.Dispose(disposing);
        }
    }
}
