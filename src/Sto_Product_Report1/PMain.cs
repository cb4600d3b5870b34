/*
 * Builds a plugin form that shows report data in banded grid views and lets users copy selected
 * cells as text. The constructor sets button images, then attaches the same key-down and
 * cell-drawing handlers to MainGridView, SecondGridView, ThirdGridView and FourthGridView. It
 * attaches a lost-focus handler to MainGridView and ThirdGridView only. Pressing Ctrl+C or
 * Ctrl+Insert in one of those four views goes through HandleGridKeyDown into
 * BuildSelectedCellsText, and the joined display text is placed on the clipboard. Two DataSet
 * fields and four table-name strings are instance state, created with the form before the
 * constructor body runs.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Drawing;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraTab;
using PluginInterface;
using DevExpress.XtraGrid.Views.Grid;


namespace Sto_Product_Report1
{
    public partial class PMain : FormPlugin
    {
        /// <summary>
        /// Public field that starts false; any code holding a reference to the form can change it.
        /// </summary>
        public bool IsShowOnlyQty = false;

        #region 초기화 함수

        /// <summary>
        /// Each PMain instance gets its own empty DataSet here, so data loaded into one form is not
        /// shared with another instance.
        /// </summary>
        DataSet StockDataSet = new DataSet();
        /// <summary>
        /// A second, separate DataSet, also empty at construction and owned by this form instance
        /// alone.
        /// </summary>
        DataSet WarehouseDataSet = new DataSet();

        /// <summary>
        /// The four table-name strings come from StringLookup.bq calls in field initializers. In C#
        /// these run before the base constructor and the PMain body, so the names already hold
        /// their values when the constructor starts.
        /// </summary>
        private string MainTableName = StringLookup.bq(825788852);
        private string DetailTableName = StringLookup.bq(825788835);
        private string SummaryTableName = StringLookup.bq(825788817);
        private string WarehouseTableName = StringLookup.bq(825788830);

        /// <summary>
        /// Calls the FormPlugin parameterless constructor, builds the controls, then assigns images
        /// and event handlers. The order matters because the later statements dereference the
        /// control fields.
        /// </summary>
        public PMain()
            : base()
        {
            // Must come first: every statement after it reads a control field, and a field still
            // unassigned would be null and throw NullReferenceException on these lines.
            InitializeComponent();

            // The GetObject result is cast directly, so an object that is not an Image throws
            // InvalidCastException during construction, while null just leaves the button without
            // an image.
            QueryButton.Image = (Image)PluginInterface._static.rm.GetObject(StringLookup.bq(825788814));
            // All three export buttons receive the object fetched with the same lookup argument,
            // so they show one shared image.
            MainExportButton.Image = (Image)PluginInterface._static.rm.GetObject(StringLookup.bq(825788923));
            DetailExportButton.Image = (Image)PluginInterface._static.rm.GetObject(StringLookup.bq(825788923));
            SummaryExportButton.Image = (Image)PluginInterface._static.rm.GetObject(StringLookup.bq(825788923));

            // MainGridView is a BandedGridView, which derives from GridView, so the as-cast in
            // HandleGridKeyDown succeeds for it and for the other three views wired below.
            MainGridView.KeyDown += (this.HandleGridKeyDown);
            // ColorCells handles CustomDrawCell for all four wired views, so a change to it alters
            // cell drawing in every one of them.
            MainGridView.CustomDrawCell += (this.ColorCells);
            // Only MainGridView and ThirdGridView clear their selection when they lose focus;
            // SecondGridView and FourthGridView keep their selection.
            MainGridView.LostFocus += (this.ClearGridSelection);

            ThirdGridView.KeyDown += (this.HandleGridKeyDown);
            ThirdGridView.CustomDrawCell += (this.ColorCells);
            ThirdGridView.LostFocus += (this.ClearGridSelection);

            SecondGridView.KeyDown += (this.HandleGridKeyDown);
            SecondGridView.CustomDrawCell += (this.ColorCells);

            // FifthGridView is left out here: the constructor gives it no key, draw or focus
            // handler.
            FourthGridView.KeyDown += (this.HandleGridKeyDown);
            FourthGridView.CustomDrawCell += (this.ColorCells);

        }

        // 현황 페이지에서 Ctrl+C 동작
        private void HandleGridKeyDown(object s, System.Windows.Forms.KeyEventArgs e)
        {
            // The as-cast yields null when the sender is not a GridView; every view subscribed in
            // the constructor is a BandedGridView, so view is non-null for them.
            DevExpress.XtraGrid.Views.Grid.GridView view = s as DevExpress.XtraGrid.Views.Grid.GridView;
            // e.Control is true while Ctrl is held, so only Ctrl+C and Ctrl+Insert reach the copy;
            // the same keys without Ctrl fall through untouched.
            if (e.Control)
            {
                if (e.KeyCode == System.Windows.Forms.Keys.C || e.KeyCode == System.Windows.Forms.Keys.Insert)
                {
                    // While a cell editor is open the keystroke is not handled here, so the
                    // multi-cell copy does not override the editor's own handling of the key.
                    if (!view.IsEditing)
                    {
                        // SetDataObject with a string puts plain text on the clipboard; the text
                        // is rebuilt from the current selection on every press.
                        Clipboard.SetDataObject(BuildSelectedCellsText(view));
                        // Marking the event handled keeps the grid from acting on the same
                        // keystroke again after the cells have been copied.
                        e.Handled = true;
                    }
                }
            }
        }

        // 선택영역 바인딩하기
        private string BuildSelectedCellsText(GridView view)
        {
            // Both separators come from StringLookup.bq: cells within one row are joined with
            // columnSeparator and rows with lineSeparator.
            string columnSeparator = StringLookup.bq(825788903);
            string lineSeparator = StringLookup.bq(825788911);
            // The result grows by string concatenation. A separator is prefixed only when text is
            // already non-empty, so the output never starts with a separator.
            string text = "";
            string lineText;

            // Rows are visited in the order GetSelectedRows returns their handles, and that array
            // is fetched again on each pass. With no selection the loop does not run and an empty
            // string is returned.
            for (int iRow = 0; iRow < view.SelectedRowsCount; iRow++)
            {
                int rowHandle = view.GetSelectedRows()[iRow];
                // Reset for each row so cell text from one row never carries into the next line.
                lineText = string.Empty;

                // Only the columns GetSelectedCells reports for this row handle are read, in the
                // order it returns them.
                foreach (DevExpress.XtraGrid.Columns.GridColumn colSel in view.GetSelectedCells(rowHandle))
                {
                    // GetRowCellDisplayText returns the formatted text shown in the cell, not the
                    // raw value. Example: selected cells showing 10 and 2.5 give "10", then
                    // columnSeparator, then "2.5".
                    lineText = lineText + ((lineText != string.Empty) ? columnSeparator : string.Empty) + view.GetRowCellDisplayText(rowHandle, colSel);
                }

                // Trace: lines A and B give A + lineSeparator + B. A row with no selected cells
                // yields an empty line. At the start it leaves text empty and is dropped; later it
                // adds a trailing or doubled lineSeparator.
                text = text + ((text != string.Empty) ? lineSeparator : string.Empty) + lineText;

            }

            // Nothing is appended after the last row, so the text ends with the last row's final
            // cell text, unless that row contributed an empty line.
            return text;
        }

        #endregion

        /// <summary>
        /// Registered only on MainGridView and ThirdGridView. The sender is cast with as, and
        /// ClearSelection removes all selected rows and cells, so the next Ctrl+C in that view
        /// copies only what is selected afterwards.
        /// </summary>
        private void ClearGridSelection(object s, EventArgs e)
        {
            (s as GridView).ClearSelection();
        }

        /// <summary>
        /// IContainer groups IComponent instances so they can be disposed together with their
        /// owner.
        /// </summary>
        private System.ComponentModel.IContainer Components;
        private SimpleButton OpenDocumentButton;
        private SimpleButton SecondButton;
        private SimpleButton ThirdButton;
        private XtraTabPage FirstTabPage;
        private XtraTabPage SecondTabPage;
        private BarDockControl BarDockArea;
        private PanelControl TopPanel;
        /// <summary>
        /// QueryButton is one of four buttons whose image the constructor assigns.
        /// </summary>
        private SimpleButton QueryButton;
        private LabelControl WarehouseLabel;
        private LabelControl DateLabel;
        /// <summary>
        /// LookUpEdit is a dropdown editor whose list items come from a bound data source.
        /// </summary>
        private LookUpEdit WarehouseLookUp;
        private XtraTabControl MainTabControl;
        private XtraTabPage ReportTabPage;
        /// <summary>
        /// ToDateEdit and FromDateEdit use the _dateEdit type from PluginInterface, not a
        /// DevExpress editor type.
        /// </summary>
        private PluginInterface._dateEdit ToDateEdit;
        private PluginInterface._dateEdit FromDateEdit;
        private ComboBoxEdit ModeComboBox;
        private XtraTabPage DetailTabPage;
        private PanelControl FilterPanel;
        private PanelControl GridPanel;
        /// <summary>
        /// mainGrid, detailGrid and summaryGrid are the three GridControl fields; five
        /// BandedGridView fields are declared alongside them.
        /// </summary>
        private GridControl mainGrid;
        /// <summary>
        /// MainGridView has 41 column fields, MainGridColumn01 through MainGridColumn41, and
        /// receives copy, draw and lost-focus handlers in the constructor.
        /// </summary>
        private BandedGridView MainGridView;
        private BandedGridColumn MainGridColumn01;
        private BandedGridColumn MainGridColumn02;
        private BandedGridColumn MainGridColumn03;
        private BandedGridColumn MainGridColumn04;
        private BandedGridColumn MainGridColumn05;
        private BandedGridColumn MainGridColumn06;
        private BandedGridColumn MainGridColumn07;
        private BandedGridColumn MainGridColumn08;
        private BandedGridColumn MainGridColumn09;
        private BandedGridColumn MainGridColumn10;
        private BandedGridColumn MainGridColumn11;
        private BandedGridColumn MainGridColumn12;
        private BandedGridColumn MainGridColumn13;
        private BandedGridColumn MainGridColumn14;
        private BandedGridColumn MainGridColumn15;
        private BandedGridColumn MainGridColumn16;
        private BandedGridColumn MainGridColumn17;
        private BandedGridColumn MainGridColumn18;
        private BandedGridColumn MainGridColumn19;
        private BandedGridColumn MainGridColumn20;
        private BandedGridColumn MainGridColumn21;
        private BandedGridColumn MainGridColumn22;
        private BandedGridColumn MainGridColumn23;
        private BandedGridColumn MainGridColumn24;
        private BandedGridColumn MainGridColumn25;
        private BandedGridColumn MainGridColumn26;
        private BandedGridColumn MainGridColumn27;
        private BandedGridColumn MainGridColumn28;
        private BandedGridColumn MainGridColumn29;
        private BandedGridColumn MainGridColumn30;
        private BandedGridColumn MainGridColumn31;
        private BandedGridColumn MainGridColumn32;
        private BandedGridColumn MainGridColumn33;
        private BandedGridColumn MainGridColumn34;
        private BandedGridColumn MainGridColumn35;
        private BandedGridColumn MainGridColumn36;
        private BandedGridColumn MainGridColumn37;
        private BandedGridColumn MainGridColumn38;
        private BandedGridColumn MainGridColumn39;
        private BandedGridColumn MainGridColumn40;
        private BandedGridColumn MainGridColumn41;
        private XtraTabPage SummaryTabPage;
        private GridControl detailGrid;
        /// <summary>
        /// SecondGridView has 47 column fields and receives copy and draw handlers but no
        /// lost-focus handler.
        /// </summary>
        private BandedGridView SecondGridView;
        private BandedGridColumn SecondGridColumn01;
        private BandedGridColumn SecondGridColumn02;
        private BandedGridColumn SecondGridColumn03;
        private BandedGridColumn SecondGridColumn04;
        private BandedGridColumn SecondGridColumn05;
        private BandedGridColumn SecondGridColumn06;
        private BandedGridColumn SecondGridColumn07;
        private BandedGridColumn SecondGridColumn08;
        private BandedGridColumn SecondGridColumn09;
        private BandedGridColumn SecondGridColumn10;
        private BandedGridColumn SecondGridColumn11;
        private BandedGridColumn SecondGridColumn12;
        private BandedGridColumn SecondGridColumn13;
        private BandedGridColumn SecondGridColumn14;
        private BandedGridColumn SecondGridColumn15;
        private BandedGridColumn SecondGridColumn16;
        private BandedGridColumn SecondGridColumn17;
        private BandedGridColumn SecondGridColumn18;
        private BandedGridColumn SecondGridColumn19;
        private BandedGridColumn SecondGridColumn20;
        private BandedGridColumn SecondGridColumn21;
        private BandedGridColumn SecondGridColumn22;
        private BandedGridColumn SecondGridColumn23;
        private BandedGridColumn SecondGridColumn24;
        private BandedGridColumn SecondGridColumn25;
        private BandedGridColumn SecondGridColumn26;
        private BandedGridColumn SecondGridColumn27;
        private BandedGridColumn SecondGridColumn28;
        private BandedGridColumn SecondGridColumn29;
        private BandedGridColumn SecondGridColumn30;
        private BandedGridColumn SecondGridColumn31;
        private BandedGridColumn SecondGridColumn32;
        private BandedGridColumn SecondGridColumn33;
        private BandedGridColumn SecondGridColumn34;
        private BandedGridColumn SecondGridColumn35;
        private BandedGridColumn SecondGridColumn36;
        private BandedGridColumn SecondGridColumn37;
        private BandedGridColumn SecondGridColumn38;
        private BandedGridColumn SecondGridColumn39;
        private BandedGridColumn SecondGridColumn40;
        private BandedGridColumn SecondGridColumn41;
        private BandedGridColumn SecondGridColumn42;
        private BandedGridColumn SecondGridColumn43;
        private BandedGridColumn SecondGridColumn44;
        private BandedGridColumn SecondGridColumn45;
        private BandedGridColumn SecondGridColumn46;
        private BandedGridColumn SecondGridColumn47;
        /// <summary>
        /// ThirdGridView has 40 column fields and, like MainGridView, clears its selection when it
        /// loses focus.
        /// </summary>
        private BandedGridView ThirdGridView;
        private BandedGridColumn ThirdGridColumn01;
        private BandedGridColumn ThirdGridColumn02;
        private BandedGridColumn ThirdGridColumn03;
        private BandedGridColumn ThirdGridColumn04;
        private BandedGridColumn ThirdGridColumn05;
        private BandedGridColumn ThirdGridColumn06;
        private BandedGridColumn ThirdGridColumn07;
        private BandedGridColumn ThirdGridColumn08;
        private BandedGridColumn ThirdGridColumn09;
        private BandedGridColumn ThirdGridColumn10;
        private BandedGridColumn ThirdGridColumn11;
        private BandedGridColumn ThirdGridColumn12;
        private BandedGridColumn ThirdGridColumn13;
        private BandedGridColumn ThirdGridColumn14;
        private BandedGridColumn ThirdGridColumn15;
        private BandedGridColumn ThirdGridColumn16;
        private BandedGridColumn ThirdGridColumn17;
        private BandedGridColumn ThirdGridColumn18;
        private BandedGridColumn ThirdGridColumn19;
        private BandedGridColumn ThirdGridColumn20;
        private BandedGridColumn ThirdGridColumn21;
        private BandedGridColumn ThirdGridColumn22;
        private BandedGridColumn ThirdGridColumn23;
        private BandedGridColumn ThirdGridColumn24;
        private BandedGridColumn ThirdGridColumn25;
        private BandedGridColumn ThirdGridColumn26;
        private BandedGridColumn ThirdGridColumn27;
        private BandedGridColumn ThirdGridColumn28;
        private BandedGridColumn ThirdGridColumn29;
        private BandedGridColumn ThirdGridColumn30;
        private BandedGridColumn ThirdGridColumn31;
        private BandedGridColumn ThirdGridColumn32;
        private BandedGridColumn ThirdGridColumn33;
        private BandedGridColumn ThirdGridColumn34;
        private BandedGridColumn ThirdGridColumn35;
        private BandedGridColumn ThirdGridColumn36;
        private BandedGridColumn ThirdGridColumn37;
        private BandedGridColumn ThirdGridColumn38;
        private BandedGridColumn ThirdGridColumn39;
        private BandedGridColumn ThirdGridColumn40;
        private GridControl summaryGrid;
        /// <summary>
        /// FourthGridView has 26 column fields and receives copy and draw handlers only.
        /// </summary>
        private BandedGridView FourthGridView;
        private BandedGridColumn FourthGridColumn01;
        private BandedGridColumn FourthGridColumn02;
        private BandedGridColumn FourthGridColumn03;
        private BandedGridColumn FourthGridColumn04;
        private BandedGridColumn FourthGridColumn05;
        private BandedGridColumn FourthGridColumn06;
        private BandedGridColumn FourthGridColumn07;
        private BandedGridColumn FourthGridColumn08;
        private BandedGridColumn FourthGridColumn09;
        private BandedGridColumn FourthGridColumn10;
        private BandedGridColumn FourthGridColumn11;
        private BandedGridColumn FourthGridColumn12;
        private BandedGridColumn FourthGridColumn13;
        private BandedGridColumn FourthGridColumn14;
        private BandedGridColumn FourthGridColumn15;
        private BandedGridColumn FourthGridColumn16;
        private BandedGridColumn FourthGridColumn17;
        private BandedGridColumn FourthGridColumn18;
        private BandedGridColumn FourthGridColumn19;
        private BandedGridColumn FourthGridColumn20;
        private BandedGridColumn FourthGridColumn21;
        private BandedGridColumn FourthGridColumn22;
        private BandedGridColumn FourthGridColumn23;
        private BandedGridColumn FourthGridColumn24;
        private BandedGridColumn FourthGridColumn25;
        private BandedGridColumn FourthGridColumn26;
        /// <summary>
        /// FifthGridView gets no handlers from the constructor. The numbered band fields run from
        /// FifthGridBand01 to FifthGridBand33, with 13, 20 and 28 absent, and are interleaved with
        /// FifthGridColumn fields 01 through 73.
        /// </summary>
        private BandedGridView FifthGridView;
        private GridBand FifthGridBand01;
        private BandedGridColumn FifthGridColumn01;
        private BandedGridColumn FifthGridColumn02;
        private BandedGridColumn FifthGridColumn03;
        private BandedGridColumn FifthGridColumn04;
        private BandedGridColumn FifthGridColumn05;
        private GridBand FifthGridBand02;
        private BandedGridColumn FifthGridColumn06;
        private BandedGridColumn FifthGridColumn07;
        private BandedGridColumn FifthGridColumn08;
        private BandedGridColumn FifthGridColumn09;
        private BandedGridColumn FifthGridColumn10;
        private BandedGridColumn FifthGridColumn11;
        private BandedGridColumn FifthGridColumn12;
        private GridBand FifthGridBand03;
        private BandedGridColumn FifthGridColumn13;
        private BandedGridColumn FifthGridColumn14;
        private BandedGridColumn FifthGridColumn15;
        private BandedGridColumn FifthGridColumn16;
        private BandedGridColumn FifthGridColumn17;
        private BandedGridColumn FifthGridColumn18;
        private BandedGridColumn FifthGridColumn19;
        private BandedGridColumn FifthGridColumn20;
        private GridBand FifthGridBand04;
        private BandedGridColumn FifthGridColumn21;
        private BandedGridColumn FifthGridColumn22;
        private BandedGridColumn FifthGridColumn23;
        private BandedGridColumn FifthGridColumn24;
        private BandedGridColumn FifthGridColumn25;
        private BandedGridColumn FifthGridColumn26;
        private BandedGridColumn FifthGridColumn27;
        private BandedGridColumn FifthGridColumn28;
        private BandedGridColumn FifthGridColumn29;
        private BandedGridColumn FifthGridColumn30;
        private GridBand FifthGridBand05;
        private BandedGridColumn FifthGridColumn31;
        private BandedGridColumn FifthGridColumn32;
        private BandedGridColumn FifthGridColumn33;
        private BandedGridColumn FifthGridColumn34;
        private BandedGridColumn FifthGridColumn35;
        private BandedGridColumn FifthGridColumn36;
        private BandedGridColumn FifthGridColumn37;
        private BandedGridColumn FifthGridColumn38;
        private GridBand FifthGridBand06;
        private BandedGridColumn FifthGridColumn39;
        private BandedGridColumn FifthGridColumn40;
        /// <summary>
        /// MainExportButton, DetailExportButton and SummaryExportButton are declared among the band
        /// fields but are the three export buttons given images in the constructor.
        /// </summary>
        private SimpleButton MainExportButton;
        private PanelControl ButtonPanel;
        private SimpleButton DetailExportButton;
        private SimpleButton SummaryExportButton;
        private BandedGridColumn FifthGridColumn41;
        private BandedGridColumn FifthGridColumn42;
        private BandedGridColumn FifthGridColumn43;
        private GridBand FifthGridBand07;
        private GridBand FifthGridBand08;
        private GridBand FifthGridBand09;
        private GridBand FifthGridBand10;
        private GridBand FifthGridBand11;
        private GridBand FifthGridBand12;
        /// <summary>
        /// MainUserFieldBand is one of three GridBand fields whose names carry a view prefix
        /// instead of Fifth; ThirdUserFieldBand and SecondUserFieldBand follow below.
        /// </summary>
        private GridBand MainUserFieldBand;
        private BandedGridColumn FifthGridColumn44;
        private BandedGridColumn FifthGridColumn45;
        private BandedGridColumn FifthGridColumn46;
        private BandedGridColumn FifthGridColumn47;
        private BandedGridColumn FifthGridColumn48;
        private BandedGridColumn FifthGridColumn49;
        private BandedGridColumn FifthGridColumn50;
        private BandedGridColumn FifthGridColumn51;
        private BandedGridColumn FifthGridColumn52;
        private BandedGridColumn FifthGridColumn53;
        private GridBand FifthGridBand14;
        private GridBand FifthGridBand15;
        private GridBand FifthGridBand16;
        private GridBand FifthGridBand17;
        private GridBand FifthGridBand18;
        private GridBand FifthGridBand19;
        private GridBand ThirdUserFieldBand;
        private BandedGridColumn FifthGridColumn54;
        private BandedGridColumn FifthGridColumn55;
        private BandedGridColumn FifthGridColumn56;
        private BandedGridColumn FifthGridColumn57;
        private BandedGridColumn FifthGridColumn58;
        private BandedGridColumn FifthGridColumn59;
        private BandedGridColumn FifthGridColumn60;
        private BandedGridColumn FifthGridColumn61;
        private BandedGridColumn FifthGridColumn62;
        private BandedGridColumn FifthGridColumn63;
        private GridBand FifthGridBand21;
        private GridBand FifthGridBand22;
        private GridBand FifthGridBand23;
        private GridBand FifthGridBand24;
        private GridBand FifthGridBand25;
        private GridBand FifthGridBand26;
        private GridBand FifthGridBand27;
        private GridBand SecondUserFieldBand;
        /// <summary>
        /// The final group of ten column fields, FifthGridColumn64 through FifthGridColumn73.
        /// </summary>
        private BandedGridColumn FifthGridColumn64;
        private BandedGridColumn FifthGridColumn65;
        private BandedGridColumn FifthGridColumn66;
        private BandedGridColumn FifthGridColumn67;
        private BandedGridColumn FifthGridColumn68;
        private BandedGridColumn FifthGridColumn69;
        private BandedGridColumn FifthGridColumn70;
        private BandedGridColumn FifthGridColumn71;
        private BandedGridColumn FifthGridColumn72;
        private BandedGridColumn FifthGridColumn73;
        /// <summary>
        /// Five more numbered bands, FifthGridBand29 through FifthGridBand33, end the field list.
        /// </summary>
        private GridBand FifthGridBand29;
        private GridBand FifthGridBand30;
        private GridBand FifthGridBand31;
        private GridBand FifthGridBand32;
        private GridBand FifthGridBand33;
    }
}
