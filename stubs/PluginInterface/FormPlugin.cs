// Stand-in for the host program's plug-in SDK (PluginInterface; no registry serves it): the members
// the plug-in calls. The rights table it reads is created by stubs/SqlServer/Sample.sql.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using ClosedXML.Excel;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;

namespace PluginInterface
{
    public class FormPlugin : Form
    {
        public SqlConnection Conn;
        public int UserID;
        public bool is_can_see_cost;

        // The values that count as empty.
        protected static readonly List<object> NULL = new List<object> { null, DBNull.Value };

        protected DBResource DBRes => new DBResource(Conn);

        // Reads the user's rights on this form (by its Name); no row means no rights.
        public void SetPermissionVars()
        {
            var rights = new DataSet();
            var cmd = new SqlCommand("SELECT CanSeeCost FROM FormRight WHERE UserID = @UserID AND FormName = @FormName", Conn);
            cmd.Parameters.AddWithValue("@UserID", UserID);
            cmd.Parameters.AddWithValue("@FormName", Name);
            new SqlDataAdapter(cmd).Fill(rights);
            var row = rights.Tables[0].Rows.Cast<DataRow>().FirstOrDefault();
            is_can_see_cost = row != null && Convert.ToBoolean(row[0]);
        }

        public virtual void SetOrShowErrMsg(string text) => MessageBox.Show(this, text, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);

        public void ShowLoading(Action method)
        {
            Cursor = Cursors.WaitCursor;
            try { method(); }
            finally { Cursor = Cursors.Default; }
        }

        // Writes the grid's shown columns (captions) and rows to <export folder>/<name>.xlsx.
        public void ToExcel(string name, GridControl grid)
        {
            DataGridView view = grid.MainView;
            var columns = view.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).OrderBy(c => c.DisplayIndex).ToList();
            using (var book = new XLWorkbook())
            {
                var sheet = book.AddWorksheet(name);
                for (int c = 0; c < columns.Count; c++)
                {
                    sheet.Cell(1, c + 1).Value = columns[c].HeaderText;
                    for (int r = 0; r < view.RowCount; r++)
                    {
                        var value = view[columns[c].Index, r].Value;
                        sheet.Cell(r + 2, c + 1).Value = NULL.Contains(value) ? "" : value;
                    }
                }
                book.SaveAs(Path.Combine(DefaultSettings.export_folder, name + ".xlsx"));
            }
        }

        // The host would open the document's own form; this asks whether the document was changed.
        public virtual bool OpenExtForm(string docNo, string docType) =>
            MessageBox.Show(this, docType + " " + docNo + "\r\nChanged?", Text, MessageBoxButtons.YesNo) == DialogResult.Yes;
    }

    public class DBResource
    {
        private readonly SqlConnection conn;

        public DBResource(SqlConnection conn) { this.conn = conn; }

        public int Fill(DataSet dataSet, string sql, string tableName)
        {
            using (var adapter = new SqlDataAdapter(sql, conn)) return adapter.Fill(dataSet, tableName);
        }
    }

    public static class _static
    {
        public static readonly ResourceManager rm = new PlaceholderImages();

        public static bool _MouseCheck(MouseEventArgs e, GridView view) => view.CalcHitInfo(e.Location).InRow;
    }

    // The host's images: every name gets a blank placeholder.
    internal class PlaceholderImages : ResourceManager
    {
        /// <summary>
        /// Every name, even one with no resource, gives a new blank 16x16 bitmap. A real
        /// ResourceManager gives null for an unknown name.
        /// </summary>
        public override object GetObject(string name) => new Bitmap(16, 16);
    }

    public class _dateEdit : DateEdit { }

    public static class DefaultSettings
    {
        public static int active_warehouse_id;
        public static string export_folder = ".";
    }
}
