/*
 * Builds a stock report shown in DevExpress grids. On form load, HandleFormLoad fills the
 * warehouse list for the current user, picks a starting warehouse and a seven-day date range, and
 * sets up the user-field columns. A rebuild request runs RebuildReport, which clears the grids and
 * StockDataSet and then runs LoadReportData through ShowLoading. When the query returns at least
 * three result sets, RebuildReport names them main, detail and summary, joins main rows to detail
 * rows through a three-column relation and binds each grid. ColorCells then shades cells by the
 * sign of their values while the grids draw.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Drawing;
using System.Data.SqlClient;
using DevExpress.XtraEditors;
using DevExpress.LookAndFeel;
using DevExpress.XtraBars;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.Utils;
using PluginInterface;
using System.Globalization;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.BandedGrid;

namespace Sto_Product_Report1
{
    public partial class PMain: PluginInterface.FormPlugin
    {
        #region Deklarasi
        /// <summary>
        /// Handles custom cell drawing by setting colours on the event's Appearance. Three separate
        /// checks follow, each for its own set of field names from StringLookup.bq. Cells whose
        /// value fails a check keep their default look.
        /// </summary>
        private void ColorCells(Object as_sender, RowCellCustomDrawEventArgs ev_arg)
        {
            GridView ls_view = as_sender as GridView;

            // A selected cell in the focused view is painted blue on white. The return skips the
            // value-based colours below, so a selection always stays visible.
            if (ls_view.IsFocusedView && ls_view.IsCellSelected(ev_arg.RowHandle, ev_arg.Column))
            {
                ev_arg.Appearance.BackColor = Color.Blue;
                ev_arg.Appearance.ForeColor = Color.White;
                return;
            }
            else if (ev_arg.Column.FieldName == StringLookup.bq(825788888) || ev_arg.Column.FieldName == StringLookup.bq(825788872) || ev_arg.Column.FieldName == StringLookup.bq(825788729) || ev_arg.Column.FieldName == StringLookup.bq(825788715))
            {//cek dulu bukan null
                // Positive values turn pale green. Negatives are tested only after rounding to
                // four places, so -0.00001 rounds to 0, is not below zero and stays uncoloured.
                // Exact zero is also left uncoloured.
                if (!NULL.Contains(ev_arg.CellValue) && System.Convert.ToDecimal(ev_arg.CellValue) > 0)
                {
                    ev_arg.Appearance.BackColor = Color.PaleGreen;
                }
                else if (!NULL.Contains(ev_arg.CellValue) && System.Math.Round(System.Convert.ToDecimal(ev_arg.CellValue), 4) < 0)
                {
                    ev_arg.Appearance.BackColor = Color.FromArgb(255, 192, 192);
                }
            }

            // Same rule as above for a second, larger set of fields, but with yellow for positive
            // values and rounding to two places. Here -0.004 rounds to 0 and gets no red.
            if (ev_arg.Column.FieldName == StringLookup.bq(825788702) || ev_arg.Column.FieldName == StringLookup.bq(825788687) || ev_arg.Column.FieldName == StringLookup.bq(825788774) || ev_arg.Column.FieldName == StringLookup.bq(825788760)
             || ev_arg.Column.FieldName == StringLookup.bq(825788592) || ev_arg.Column.FieldName == StringLookup.bq(825788579) || ev_arg.Column.FieldName == StringLookup.bq(825788574) || ev_arg.Column.FieldName == StringLookup.bq(825788656)
             || ev_arg.Column.FieldName == StringLookup.bq(825788648) || ev_arg.Column.FieldName == StringLookup.bq(825788635) || ev_arg.Column.FieldName == StringLookup.bq(825788468) || ev_arg.Column.FieldName == StringLookup.bq(825788456)
             || ev_arg.Column.FieldName == StringLookup.bq(825788420) || ev_arg.Column.FieldName == StringLookup.bq(825788535) || ev_arg.Column.FieldName == StringLookup.bq(825788496) || ev_arg.Column.FieldName == StringLookup.bq(825788483)
             || ev_arg.Column.FieldName == StringLookup.bq(825789372) || ev_arg.Column.FieldName == StringLookup.bq(825789331) || ev_arg.Column.FieldName == StringLookup.bq(825789431) || ev_arg.Column.FieldName == StringLookup.bq(825789420)
             || ev_arg.Column.FieldName == StringLookup.bq(825789385) || ev_arg.Column.FieldName == StringLookup.bq(825789245) || ev_arg.Column.FieldName == StringLookup.bq(825789207) || ev_arg.Column.FieldName == StringLookup.bq(825789196)
             || ev_arg.Column.FieldName == StringLookup.bq(825789287) || ev_arg.Column.FieldName == StringLookup.bq(825789277)
                )
            {//cek dulu bukan null
                if (!NULL.Contains(ev_arg.CellValue) && System.Convert.ToDecimal(ev_arg.CellValue) > 0)
                {
                    ev_arg.Appearance.BackColor = Color.FromArgb(255, 255, 192);//yellow
                }
                else if (!NULL.Contains(ev_arg.CellValue) && System.Math.Round(System.Convert.ToDecimal(ev_arg.CellValue), 2) < 0)
                {
                    ev_arg.Appearance.BackColor = Color.FromArgb(255, 192, 192);//red
                }
            }

            // For these fields, the cell turns yellow whenever its value is not in NULL, whatever
            // its sign.
            if (ev_arg.Column.FieldName == StringLookup.bq(825789115) || ev_arg.Column.FieldName == StringLookup.bq(825789077) || ev_arg.Column.FieldName == StringLookup.bq(825789168))
            {//cek dulu bukan null
                if (!NULL.Contains(ev_arg.CellValue))
                {
                    ev_arg.Appearance.BackColor = Color.FromArgb(255, 255, 192);//yellow
                }
            }

        }

        /// <summary>
        /// Fills StockDataSet by running one SQL command that takes a date range and an optional
        /// warehouse. The command text comes from the SqlResources resource manager.
        /// </summary>
        private void LoadReportData()
        {
            SqlCommand cmd = new SqlCommand(string.Empty, Conn);
            // CommandTimeout is in seconds, so the query may run up to twenty minutes before it is
            // cancelled.
            cmd.CommandTimeout = 1200;
            cmd.Parameters.Add(StringLookup.bq(825789164), System.Data.SqlDbType.DateTime).Value = FromDateEdit.EditValue;
            cmd.Parameters.Add(StringLookup.bq(825789150), System.Data.SqlDbType.DateTime).Value = ToDateEdit.EditValue;
            // Any warehouse value above -1 is sent as a filter. A value of -1 sends SQL NULL
            // instead.
            if (System.Convert.ToInt32(WarehouseLookUp.EditValue) > -1)
                cmd.Parameters.Add(StringLookup.bq(825789134), System.Data.SqlDbType.Int).Value = WarehouseLookUp.EditValue;
            else
                cmd.Parameters.Add(StringLookup.bq(825789134), System.Data.SqlDbType.Int).Value = System.DBNull.Value;

            cmd.CommandText = SqlResources.GetResourceManager().GetString(StringLookup.bq(825788962), CultureInfo.GetCultureInfo(StringLookup.bq(825788952)));
            System.Data.SqlClient.SqlDataAdapter da = new System.Data.SqlClient.SqlDataAdapter(cmd);
            try
            {
                // If the text returns several result sets, Fill adds one table for each, in order.
                // RebuildReport relies on that order when it names the tables.
                da.Fill(StockDataSet);
            }
            catch (System.Data.SqlClient.SqlException ex)
            {
                // On a SqlException, the command is released and the message is shown with a
                // prefix from StringLookup.bq. StockDataSet may then hold fewer than three tables,
                // and RebuildReport's table-count check skips binding.
                cmd.Parameters.Clear();
                cmd.Dispose();
                SetOrShowErrMsg(StringLookup.bq(825788932) + ex.Message);
                return;
            }
            cmd.Parameters.Clear();
            cmd.Dispose();
            da.Dispose();
            da = null;

        }

        /// <summary>
        /// Runs a full refresh. It unbinds the grids, empties StockDataSet, reloads the data,
        /// rebinds and then reapplies the column setup.
        /// </summary>
        private void RebuildReport()
        {
            // The grids are unbound first so that none of them is still bound to a table while
            // that table is removed.
            mainGrid.DataSource = null;
            mainGrid.LevelTree.Nodes.Clear();
            detailGrid.DataSource = null;
            summaryGrid.DataSource = null;

            // Relations and constraints are cleared before the tables, because a DataSet will not
            // drop tables that are still joined by relations or foreign-key constraints.
            StockDataSet.Relations.Clear();

            if (StockDataSet.Tables.IndexOf(MainTableName) >= 0)
                StockDataSet.Tables[MainTableName].Constraints.Clear();

            if (StockDataSet.Tables.IndexOf(DetailTableName) >= 0)
                StockDataSet.Tables[DetailTableName].Constraints.Clear();

            StockDataSet.Tables.Clear();

            ShowLoading(LoadReportData);

            // All three tables are needed before binding. With fewer, for example after a failed
            // query, the grids are left empty.
            if (StockDataSet.Tables.Count > 2)
            {
                StockDataSet.Tables[0].TableName = MainTableName;
                StockDataSet.Tables[1].TableName = DetailTableName;
                StockDataSet.Tables[2].TableName = SummaryTableName;

                // Each main row is linked to the detail rows that share the same values in all
                // three key columns. The relation name is taken from StringLookup.bq.
                StockDataSet.Relations.Add(StringLookup.bq(825789001), new System.Data.DataColumn[] { StockDataSet.Tables[MainTableName].Columns[StringLookup.bq(825789878)], StockDataSet.Tables[MainTableName].Columns[StringLookup.bq(825789862)], StockDataSet.Tables[MainTableName].Columns[StringLookup.bq(825789850)] }, new System.Data.DataColumn[] { StockDataSet.Tables[DetailTableName].Columns[StringLookup.bq(825789878)], StockDataSet.Tables[DetailTableName].Columns[StringLookup.bq(825789862)], StockDataSet.Tables[DetailTableName].Columns[StringLookup.bq(825789850)] });
                mainGrid.DataSource = StockDataSet.Tables[MainTableName];

                detailGrid.DataSource = StockDataSet.Tables[DetailTableName];

                summaryGrid.DataSource = StockDataSet.Tables[SummaryTableName];

                // The level-tree node uses the same name as the relation, so ThirdGridView shows
                // each main row's detail rows under it.
                mainGrid.LevelTree.Nodes.Add(StringLookup.bq(825789001), ThirdGridView);
            }

            // Runs even when binding was skipped, so captions and hidden columns are reapplied
            // after every rebuild.
            ConfigureColumns();
        }

        /// <summary>
        /// Hides the user-field columns in all three views. It then shows one column for each row
        /// of the caption table, using that row's text as the column caption.
        /// </summary>
        private void ConfigureColumns()
        {
            for (int i = 0; i < MainGridView.Columns.Count; i++)
            {
                // A column is hidden when its field name is longer than nine characters and its
                // first nine characters match the user-field prefix. Setting VisibleIndex to -1
                // hides it.
                if (MainGridView.Columns[i].FieldName.Length > 9 && MainGridView.Columns[i].FieldName.Substring(0, 9) == StringLookup.bq(825789829)) MainGridView.Columns[i].VisibleIndex = -1;
            }
            for (int i = 0; i < ThirdGridView.Columns.Count; i++)
            {
                if (ThirdGridView.Columns[i].FieldName.Length > 9 && ThirdGridView.Columns[i].FieldName.Substring(0, 9) == StringLookup.bq(825789829)) ThirdGridView.Columns[i].VisibleIndex = -1;
            }
            for (int i = 0; i < SecondGridView.Columns.Count; i++)
            {
                if (SecondGridView.Columns[i].FieldName.Length > 9 && SecondGridView.Columns[i].FieldName.Substring(0, 9) == StringLookup.bq(825789829)) SecondGridView.Columns[i].VisibleIndex = -1;
            }
            // Loads the caption rows into StockDataSet. The query and the table name come from
            // StringLookup.bq.
            DBRes.Fill(StockDataSet, StringLookup.bq(825789941), StringLookup.bq(825789699));
            // With no caption rows, the user-field bands in all three views are hidden completely.
            if (StockDataSet.Tables[StringLookup.bq(825789699)].Rows.Count == 0)
            {
                ThirdUserFieldBand.Visible = false;
                MainUserFieldBand.Visible = false;
                SecondUserFieldBand.Visible = false;
            }

            // Caption row i maps to the column named prefix plus (i + 1). For example, row 0
            // titles column prefix1 and puts it at position 0, and row 1 titles prefix2 at
            // position 1.
            for (int i = 0; i < StockDataSet.Tables[StringLookup.bq(825789699)].Rows.Count; i++)
            {
                MainGridView.Columns[StringLookup.bq(825789829) + (i + 1).ToString()].Caption = StockDataSet.Tables[StringLookup.bq(825789699)].Rows[i][StringLookup.bq(825789817)].ToString();
                MainGridView.Columns[StringLookup.bq(825789829) + (i + 1).ToString()].VisibleIndex = i;

                ThirdGridView.Columns[StringLookup.bq(825789829) + (i + 1).ToString()].Caption = StockDataSet.Tables[StringLookup.bq(825789699)].Rows[i][StringLookup.bq(825789817)].ToString();
                ThirdGridView.Columns[StringLookup.bq(825789829) + (i + 1).ToString()].VisibleIndex = i;

                SecondGridView.Columns[StringLookup.bq(825789829) + (i + 1).ToString()].Caption = StockDataSet.Tables[StringLookup.bq(825789699)].Rows[i][StringLookup.bq(825789817)].ToString();
                SecondGridView.Columns[StringLookup.bq(825789829) + (i + 1).ToString()].VisibleIndex = i;
            }

        }

        /// <summary>
        /// Runs on form load. It sets up permissions, fills the warehouse picker, chooses a
        /// warehouse and dates, and then configures the columns before any report data exists.
        /// </summary>
        private void HandleFormLoad(Object as_sender, System.EventArgs e)
        {
            base.SetPermissionVars();

            // The warehouse query is built from two StringLookup.bq parts with the current UserID
            // placed between them.
            DBRes.Fill(WarehouseDataSet, StringLookup.bq(825789796) + UserID.ToString() + StringLookup.bq(825789501), WarehouseTableName);
            WarehouseLookUp.Properties.DataSource = WarehouseDataSet.Tables[WarehouseTableName];

            // Warehouse choice runs in this order. First, the first row that matches the filter
            // string. Otherwise, DefaultSettings.active_warehouse_id if the list contains it.
            // Otherwise, the first row in the list.
            if (WarehouseDataSet.Tables[WarehouseTableName].Select(StringLookup.bq(825789534)).Length != 0)
                WarehouseLookUp.EditValue = WarehouseDataSet.Tables[WarehouseTableName].Select(StringLookup.bq(825789534))[0][StringLookup.bq(825790390)];
            else
            {
                // With an empty warehouse list, the picker's value is not changed.
                if (WarehouseDataSet.Tables[WarehouseTableName].Rows.Count > 0)
                {
                    if (WarehouseDataSet.Tables[WarehouseTableName].Select(StringLookup.bq(825790399) + DefaultSettings.active_warehouse_id.ToString()).Length != 0)
                        WarehouseLookUp.EditValue = DefaultSettings.active_warehouse_id;
                    else
                        WarehouseLookUp.EditValue = WarehouseDataSet.Tables[WarehouseTableName].Rows[0][StringLookup.bq(825790390)];
                }
            }
            // The default range ends at the current moment and starts exactly seven days earlier,
            // time of day included.
            FromDateEdit.EditValue = DateTime.Now.AddDays(-7);
            ToDateEdit.EditValue = DateTime.Now;

            ConfigureColumns();
            ModeComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Rebuilds the whole report with the current dates and warehouse each time it is called.
        /// </summary>
        private void OnRebuildRequested(Object as_sender, System.EventArgs e)
        {
            RebuildReport();

        }
        #endregion    	
    }
}
