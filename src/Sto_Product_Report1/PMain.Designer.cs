using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraTab;

namespace Sto_Product_Report1
{
    partial class PMain
    {
        // The report's figures in the order they show: opening, incoming, outgoing, closing.
        private static readonly int[] MeasureFields =
        {
            825788888, 825788702, 825788687, 825788774, 825788760,
            825788872, 825788592, 825788579, 825788574, 825788656, 825788648, 825788635, 825789115,
            825788729, 825788468, 825788456, 825788420, 825788535, 825788496, 825788483, 825789372, 825789331, 825789077,
            825788715, 825789431, 825789420, 825789385, 825789245, 825789207, 825789196, 825789168, 825789287, 825789277,
        };

        // The per-unit figures, which do not add up and so are not in the summary.
        private static readonly int[] UnitFields = { 825788702, 825788774, 825788574, 825788648, 825788420, 825788496, 825789385, 825789207 };

        private void InitializeComponent()
        {
            MainTabControl = new XtraTabControl { Dock = DockStyle.Fill };
            TopPanel = new PanelControl { Dock = DockStyle.Top, Height = 36 };
            WarehouseLabel = Put(new LabelControl { Text = "Warehouse" }, 70);
            WarehouseLookUp = Put(new LookUpEdit(), 160);
            WarehouseLookUp.Properties.ValueMember = StringLookup.bq(825790390);
            WarehouseLookUp.Properties.DisplayMember = "WarehouseName";
            DateLabel = Put(new LabelControl { Text = "From / to" }, 65);
            FromDateEdit = Put(new PluginInterface._dateEdit(), 110);
            ToDateEdit = Put(new PluginInterface._dateEdit(), 110);
            ModeComboBox = Put(new ComboBoxEdit(), 140);
            ModeComboBox.Items.AddRange(new object[] { "Quantity", "Quantity and amount" });
            QueryButton = Put(new SimpleButton { Text = "Query" }, 80);
            MainExportButton = Put(new SimpleButton { Text = "Products to Excel" }, 130);
            DetailExportButton = Put(new SimpleButton { Text = "Documents to Excel" }, 140);
            SummaryExportButton = Put(new SimpleButton { Text = "Categories to Excel" }, 140);

            MainGridView = AddColumns(new BandedGridView(), MainUserFieldBand = new GridBand(), MeasureFields,
                "WarehouseName", "ProductCode", "ProductName", "CategoryName");
            ThirdGridView = AddColumns(new BandedGridView { Name = StringLookup.bq(825790255) }, ThirdUserFieldBand = new GridBand(), MeasureFields,
                StringLookup.bq(825790237), StringLookup.bq(825790219), "DocDate");
            SecondGridView = AddColumns(new BandedGridView(), SecondUserFieldBand = new GridBand(), MeasureFields,
                "WarehouseName", "ProductCode", "ProductName", StringLookup.bq(825790237), StringLookup.bq(825790219), "DocDate");
            FourthGridView = AddColumns(new BandedGridView(), null, MeasureFields.Except(UnitFields), "CategoryName");

            ReportTabPage = AddPage("By product", mainGrid = new GridControl { Dock = DockStyle.Fill, MainView = MainGridView });
            ButtonPanel = new PanelControl { Dock = DockStyle.Top, Height = 34 };
            OpenDocumentButton = new SimpleButton { Text = "Open document", Bounds = new Rectangle(4, 4, 130, 26) };
            ButtonPanel.Controls.Add(OpenDocumentButton);
            ReportTabPage.Controls.Add(ButtonPanel);
            DetailTabPage = AddPage("By document", detailGrid = new GridControl { Dock = DockStyle.Fill, MainView = SecondGridView });
            SummaryTabPage = AddPage("By category", summaryGrid = new GridControl { Dock = DockStyle.Fill, MainView = FourthGridView });

            Controls.Add(MainTabControl);
            Controls.Add(TopPanel);
            Name = "PMain";
            Text = "Stock report";
            ClientSize = new Size(1200, 700);

            Load += HandleFormLoad;
            FormClosed += OnFormClosed;
            QueryButton.Click += OnRebuildRequested;
            ModeComboBox.SelectedIndexChanged += ApplyColumnVisibility;
            MainExportButton.Click += ExportMainToExcel;
            DetailExportButton.Click += ExportDetailToExcel;
            SummaryExportButton.Click += ExportSummaryToExcel;
            SecondGridView.MouseDoubleClick += OnDetailGridDoubleClick;
            OpenDocumentButton.Click += OpenFocusedDetail;
            MainGridView.Scroll += SyncViewScrollPosition;
        }

        // Puts a control into the top panel, right of the last one.
        private T Put<T>(T control, int width) where T : Control
        {
            int left = TopPanel.Controls.Count == 0 ? 6 : TopPanel.Controls[TopPanel.Controls.Count - 1].Right + 6;
            control.SetBounds(left, 6, width, 24);
            TopPanel.Controls.Add(control);
            return control;
        }

        // A column for each field, then the user-defined columns UserField1-3 in their band.
        private static BandedGridView AddColumns(BandedGridView view, GridBand band, IEnumerable<int> measures, params string[] fields)
        {
            foreach (string field in fields.Concat(measures.Select(StringLookup.bq)))
                view.Columns.Add(new BandedGridColumn { FieldName = field });
            for (int i = 1; band != null && i <= 3; i++)
                view.Columns.Add(new BandedGridColumn { FieldName = StringLookup.bq(825789829) + i, OwnerBand = band });
            return view;
        }

        private XtraTabPage AddPage(string text, GridControl grid)
        {
            var page = new XtraTabPage { Text = text };
            page.Controls.Add(grid);
            MainTabControl.TabPages.Add(page);
            return page;
        }
    }
}
