using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ClosedXML.Excel;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid.Views.Grid;
using PluginInterface;
using SqlServerStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Sto_Product_Report1.Tests
{
    // Stands in for the host where it would show a dialog.
    public class TestForm : PMain
    {
        /// <summary>
        /// Holds the last message the form would have shown; it stays null while no error occurs.
        /// </summary>
        public string Error;
        /// <summary>
        /// Records each document the form asked to open, as type then number, for example "SAL
        /// S-1".
        /// </summary>
        public List<string> Opened = new List<string>();
        /// <summary>
        /// Runs while a document counts as open, so a test can change the data the way a user
        /// editing that document would.
        /// </summary>
        public Action OnOpen = () => { };

        public override void SetOrShowErrMsg(string text) => Error = text;

        public override bool OpenExtForm(string docNo, string docType)
        {
            Opened.Add(docType + " " + docNo);
            OnOpen();
            // Returning true reports the document as changed, which makes the form run the report
            // again.
            return true;
        }
    }

    /// <summary>
    /// xUnit builds a new instance for every test, so each test gets its own server and database.
    /// Dispose closes the form before the server goes away.
    /// </summary>
    public class ReportTests : IDisposable
    {
        /// <summary>
        /// Day(-20) falls before the default from-date of seven days ago, so that move counts
        /// toward opening stock. Days -3, -2 and -1 land inside the range.
        /// </summary>
        private static string Day(int days) => DateTime.Now.AddDays(days).ToString("yyyy-MM-dd HH:mm:ss");

        // User 1 may see costs and has warehouse 1 as default; user 2 has no rights and no default.
        private static readonly string Rows = $@"
CREATE TABLE FormRight (UserID INT, FormName NVARCHAR(50), CanSeeCost BIT);
INSERT INTO FormRight VALUES (1, 'PMain', 1), (2, 'PMain', 0);
INSERT INTO Warehouse VALUES (1, 'North'), (2, 'South');
INSERT INTO UserWarehouse VALUES (1, 1, 1), (1, 2, 0), (2, 1, 0), (2, 2, 0);
INSERT INTO Category VALUES (1, 'Tea'), (2, 'Snack');
INSERT INTO Product VALUES (1, 'T1', 'Green tea', 1, 10, 'A1', 'Ho', NULL), (2, 'S1', 'Crackers', 2, 20, 'B1', 'Lin', NULL);
INSERT INTO UserColumn VALUES (1, 'Shelf'), (2, 'Supplier');
INSERT INTO StockMove VALUES (1, 1, 'P-1', 'PUR', '{Day(-20)}', 10, 50, 50), (1, 1, 'P-2', 'PUR', '{Day(-3)}', 5, 30, 30),
  (1, 1, 'S-1', 'SAL', '{Day(-2)}', -8, -44, -120), (2, 2, 'S-2', 'SAL', '{Day(-1)}', -4, -40, -100);";

        /// <summary>
        /// Port 0 leaves the choice of a free port to the system; Connect reads the chosen one back
        /// from Port.
        /// </summary>
        private readonly TdsServer server = new TdsServer(0);
        private TestForm form;

        public ReportTests()
        {
            server.Start();
            // Schema.sql sits beside the test binaries and creates the tables; Rows then fills
            // them.
            Sql(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Schema.sql")) + Rows);
        }

        public void Dispose()
        {
            form?.Close();
            server.Dispose();
        }

        private SqlConnection Connect()
        {
            var conn = new SqlConnection($"Data Source=127.0.0.1,{server.Port};User ID=sa;Password=sa;Pooling=false");
            conn.Open();
            return conn;
        }

        private void Sql(string sql)
        {
            using (var conn = Connect()) new SqlCommand(sql, conn).ExecuteNonQuery();
        }

        // Does what the host does: sets the connection and the user, and shows the form.
        private void Open(int userId = 1)
        {
            form?.Close();
            // Each form gets its own open connection and a user ID, which are the two things the
            // host sets.
            form = new TestForm { Conn = Connect(), UserID = userId };
            // Show raises Load, where the form picks its defaults, so tests can assert them right
            // after this call.
            form.Show();
        }

        /// <summary>
        /// Reads a private field of PMain by name; a misspelt name makes GetField return null and
        /// this line throw.
        /// </summary>
        private T Get<T>(string field) => (T)typeof(PMain).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);

        private BandedGridView Main => Get<BandedGridView>("MainGridView");
        /// <summary>
        /// Level lists the documents of the focused product on the product tab, while Detail lists
        /// every document on the document tab.
        /// </summary>
        private BandedGridView Level => Get<BandedGridView>("ThirdGridView");
        private BandedGridView Detail => Get<BandedGridView>("SecondGridView");
        private BandedGridView Summary => Get<BandedGridView>("FourthGridView");

        private void Run(object warehouse = null)
        {
            // EditValue matches lookup rows by their text, so an int such as -1 selects its row
            // whatever numeric type the database returned.
            if (warehouse != null) Get<LookUpEdit>("WarehouseLookUp").EditValue = warehouse;
            Get<SimpleButton>("QueryButton").PerformClick();
        }

        /// <summary>
        /// Finds the column by field name rather than position, so a change in column order does
        /// not move the lookup.
        /// </summary>
        private static object Cell(GridView view, int row, string field) => view[view.Columns[field].Index, row].Value;

        private static string[] Column(GridView view, string field) =>
            Enumerable.Range(0, view.RowCount).Select(r => Convert.ToString(Cell(view, r, field))).ToArray();

        private static decimal[] Figures(GridView view, int row, params string[] fields) =>
            fields.Select(f => Convert.ToDecimal(Cell(view, row, f))).ToArray();

        // Raises what WinForms raises on user input (protected On... methods of the control).
        private static void Raise(Control control, string method, EventArgs args) =>
            control.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { args.GetType() }, null)
                .Invoke(control, new object[] { args });

        [Fact]
        public void OpeningPicksTheDefaultWarehouseDatesAndQuantityMode()
        {
            Open();
            Assert.Equal("1", Convert.ToString(Get<LookUpEdit>("WarehouseLookUp").EditValue));
            Assert.Equal(DateTime.Today.AddDays(-7), ((DateTime)Get<_dateEdit>("FromDateEdit").EditValue).Date);
            Assert.Equal(DateTime.Today, ((DateTime)Get<_dateEdit>("ToDateEdit").EditValue).Date);
            Assert.Equal(0, Get<ComboBoxEdit>("ModeComboBox").SelectedIndex);
            Assert.True(Main.Columns["CloseQty"].Visible);
            Assert.False(Main.Columns["CloseAmount"].Visible);
            Assert.False(Summary.Columns["LastInDate"].Visible);
        }

        [Fact]
        public void WithoutADefaultTheActiveWarehouseThenTheFirstRowIsPicked()
        {
            // User 2 has no default warehouse, so the form falls back to the active warehouse, 2
            // here. With 7, which matches no row, it takes the first row, whose value is -1.
            DefaultSettings.active_warehouse_id = 2;
            Open(2);
            Assert.Equal("2", Convert.ToString(Get<LookUpEdit>("WarehouseLookUp").EditValue));
            DefaultSettings.active_warehouse_id = 7;
            Open(2);
            Assert.Equal("-1", Convert.ToString(Get<LookUpEdit>("WarehouseLookUp").EditValue));
        }

        [Fact]
        public void RunningFillsProductsWithTheirDocumentsAndTheSummary()
        {
            Open();
            Run();
            Assert.Equal(new[] { "T1" }, Column(Main, "ProductCode"));
            // Worked through: opening 10 from P-1, in 5 from P-2, out 8 from S-1, so closing is
            // 10+5-8=7. Cost is 50+30-44=36, and profit is sales of 120 less cost 44, which gives
            // 76. The closing amount is 7 at price 10, which gives 70.
            Assert.Equal(new[] { 10m, 5m, 8m, 7m, 50m, 36m, 120m, 76m, 70m },
                Figures(Main, 0, "OpenQty", "InQty", "OutQty", "CloseQty", "OpenCost", "CloseCost", "SalesAmount", "SalesProfit", "CloseAmount"));
            // Only T1's moves inside the range show here; P-1 is before the from-date.
            Assert.Equal(new[] { "P-2", "S-1" }, Column(Level, "DocNo"));
            Assert.Equal(new[] { "P-2", "S-1" }, Column(Detail, "DocNo"));
            Assert.Equal(new[] { 5m, 8m }, new[] { Figures(Detail, 0, "InQty")[0], Figures(Detail, 1, "OutQty")[0] });
            Assert.Equal(new[] { "Tea" }, Column(Summary, "CategoryName"));
            Assert.Equal(new[] { 7m, 76m }, Figures(Summary, 0, "CloseQty", "SalesProfit"));

            // The -1 row covers both warehouses, which adds S1 from warehouse 2, listed before T1.
            Run(-1);
            Assert.Equal(new[] { "S1", "T1" }, Column(Main, "ProductCode"));
            // Moving focus to S1 switches the level grid to S1's only document.
            Main.CurrentCell = Main[0, 0];
            Assert.Equal(new[] { "S-2" }, Column(Level, "DocNo"));
            Assert.Equal(new[] { "Snack", "Tea" }, Column(Summary, "CategoryName"));
        }

        [Fact]
        public void ASqlErrorIsShownAndLeavesTheGridsEmpty()
        {
            Open();
            Sql("DROP TABLE StockMove");
            Run();
            Assert.StartsWith("The stock report failed: ", form.Error);
            Assert.Contains("no such table: StockMove", form.Error);
            Assert.Equal(0, Main.RowCount + Detail.RowCount + Summary.RowCount);
        }

        [Fact]
        public void AmountModeShowsCostsOnlyToUsersWithTheCostRight()
        {
            Open();
            Get<ComboBoxEdit>("ModeComboBox").SelectedIndex = 1;
            Assert.True(Main.Columns["CloseCost"].Visible && Main.Columns["CloseAmount"].Visible && Summary.Columns["LastInDate"].Visible);

            // User 2's rights row has CanSeeCost 0, so sales amounts still show but cost and
            // profit columns stay hidden in every view.
            Open(2);
            Get<ComboBoxEdit>("ModeComboBox").SelectedIndex = 1;
            Assert.True(Main.Columns["CloseAmount"].Visible && Detail.Columns["SalesAmount"].Visible);
            Assert.False(Main.Columns["CloseCost"].Visible || Level.Columns["SalesProfit"].Visible || Summary.Columns["OpenCost"].Visible);
        }

        [Fact]
        public void CellsAreColouredBySignAndSelection()
        {
            Open();
            Run(-1);
            DataGridViewCellStyle Style(int row, string field)
            {
                int column = Main.Columns[field].Index;
                // Builds the arguments a paint would pass, so the form's formatting handler can
                // fill in the style.
                var e = new DataGridViewCellFormattingEventArgs(column, row, Main[column, row].Value, typeof(string), new DataGridViewCellStyle());
                Raise(Main, "OnCellFormatting", e);
                return e.CellStyle;
            }
            var red = Color.FromArgb(255, 192, 192);
            var yellow = Color.FromArgb(255, 255, 192);
            // Row 0 is S1 (oversold, no opening stock), row 1 is T1.
            Color Back(int row, string field) => Style(row, field).BackColor;
            Assert.Equal(new[] { red, Color.PaleGreen, red, yellow, yellow, Color.White, Color.White },
                new[] { Back(0, "CloseQty"), Back(1, "CloseQty"), Back(0, "CostChange"), Back(1, "OpenAmount"),
                    Back(1, "LastInDate"), Back(0, "LastInDate"), Back(0, "OpenUnitCost") });
            // A selected cell loses its sign colour and shows white on blue instead.
            Main[Main.Columns["CloseQty"].Index, 1].Selected = true;
            var selected = Style(1, "CloseQty");
            Assert.Equal(new[] { Color.Blue, Color.White }, new[] { selected.BackColor, selected.ForeColor });
        }

        [Fact]
        public void CtrlCCopiesTheSelectedCellsAndLeavingAViewClearsItsSelection()
        {
            Open();
            Run();
            Detail.ClearSelection();
            foreach (var field in new[] { "DocNo", "DocType" })
                for (int row = 0; row < 2; row++) Detail[Detail.Columns[field].Index, row].Selected = true;
            // The copy joins the cells of a row with tabs and the rows with CRLF.
            Raise(Detail, "OnKeyDown", new KeyEventArgs(Keys.Control | Keys.C));
            Assert.Equal("P-2\tPUR\r\nS-1\tSAL", Clipboard.GetText());

            Main[0, 0].Selected = true;
            Raise(Main, "OnLostFocus", EventArgs.Empty);
            Assert.Equal(0, Main.SelectedRowsCount);
        }

        [Fact]
        public void EachGridExportsItsShownColumnsAndRows()
        {
            // A new folder for this run ensures the workbooks read below come from this test only.
            DefaultSettings.export_folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            Open();
            Run();
            // Each button writes one workbook named after its grid: "Stock by product", "Stock by
            // document" and "Stock by category".
            foreach (var button in new[] { "MainExportButton", "DetailExportButton", "SummaryExportButton" }) Get<SimpleButton>(button).PerformClick();
            string Sheet(string name, int row, int column)
            {
                using (var book = new XLWorkbook(Path.Combine(DefaultSettings.export_folder, name + ".xlsx")))
                    return book.Worksheet(1).Cell(row, column).GetString();
            }
            // Shelf, Supplier, WarehouseName, ProductCode, ProductName, CategoryName, OpenQty, InQty, OutQty, CloseQty
            Assert.Equal(new[] { "Shelf", "A1", "T1", "CloseQty", "7" },
                new[] { Sheet("Stock by product", 1, 1), Sheet("Stock by product", 2, 1), Sheet("Stock by product", 2, 4),
                    Sheet("Stock by product", 1, 10), Sheet("Stock by product", 2, 10) });
            // Row 3 holds the second document, S-1. Column 6 is DocNo, which comes after the two
            // shown user fields and three product fields.
            Assert.Equal("S-1", Sheet("Stock by document", 3, 6));
            // The category grid has no user band, so CategoryName is column 1, and CloseQty, after
            // OpenQty, InQty and OutQty, is column 5.
            Assert.Equal(new[] { "Tea", "7" }, new[] { Sheet("Stock by category", 2, 1), Sheet("Stock by category", 2, 5) });
        }

        [Fact]
        public void OpeningADocumentRunsTheReportAgain()
        {
            Open();
            Run();
            form.OnOpen = () => Sql($"INSERT INTO StockMove VALUES (1, 1, 'P-3', 'PUR', '{Day(-1)}', 1, 6, 6)");
            Get<TabControl>("MainTabControl").SelectedIndex = 1;
            // Row 1 is S-1; the double-click lands a little inside that row's first cell, so the
            // hit test finds a row.
            Detail.CurrentCell = Detail[0, 1];
            var cell = Detail.GetCellDisplayRectangle(0, 1, false);
            Raise(Detail, "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, cell.X + 2, cell.Y + 2, 0));
            Assert.Equal(new[] { "SAL S-1" }, form.Opened);
            // P-3 was inserted while S-1 was open, so its presence shows the report ran again.
            Assert.Equal(new[] { "P-2", "S-1", "P-3" }, Column(Detail, "DocNo"));

            Get<TabControl>("MainTabControl").SelectedIndex = 0;
            // Entering the level grid makes the open button act on the level grid's focused row
            // rather than the document grid's.
            Raise(Level, "OnEnter", EventArgs.Empty);
            Level.CurrentCell = Level[0, 0];
            Get<SimpleButton>("OpenDocumentButton").PerformClick();
            Assert.Equal(new[] { "SAL S-1", "PUR P-2" }, form.Opened);
        }

        [Fact]
        public void NothingOpensOffTheRowsOrForARowWithoutADocument()
        {
            Open();
            Run();
            Get<TabControl>("MainTabControl").SelectedIndex = 1;
            // This point lies below the two rows, so the hit test finds no row and the
            // double-click opens nothing.
            Raise(Detail, "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, 5, Detail.Height - 5, 0));
            Get<SimpleButton>("OpenDocumentButton").PerformClick();
            Assert.Empty(form.Opened);
        }

        [Fact]
        public void TheLevelScrollsWithTheMaster()
        {
            Open();
            Run();
            Main.LeftCoord = 250;
            // This guards against a grid too narrow to scroll, where both coordinates would be 0
            // and so equal anyway.
            Assert.NotEqual(0, Main.LeftCoord);
            Assert.Equal(Main.LeftCoord, Level.LeftCoord);
        }

        [Fact]
        public void UserDefinedColumnsGetTheirCaptionsFirstAndHideWithoutAny()
        {
            Open();
            foreach (var view in new[] { Main, Level, Detail })
            {
                Assert.Equal(new[] { "Shelf", "Supplier" }, new[] { view.Columns["UserField1"].Caption, view.Columns["UserField2"].Caption });
                // The two UserColumn rows give captions to UserField1 and UserField2, which show
                // in that order; UserField3 has no caption and stays hidden at -1.
                Assert.Equal(new[] { 0, 1, -1 }, new[] { 1, 2, 3 }.Select(i => view.Columns["UserField" + i].VisibleIndex));
            }
            Sql("DELETE FROM UserColumn");
            // Running again re-reads the captions; with none left, the user band is hidden in all
            // three views that have one.
            Run();
            Assert.False(Get<GridBand>("MainUserFieldBand").Visible || Get<GridBand>("ThirdUserFieldBand").Visible || Get<GridBand>("SecondUserFieldBand").Visible);
        }
    }
}
