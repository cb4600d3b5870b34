// Stand-in for the DevExpress XtraGrid (no registry serves DevExpress): every view is a WinForms
// DataGridView, and GridControl shows its main view with its level views below it.
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.XtraGrid
{
    public class GridControl : Panel
    {
        private GridView mainView;
        public List<GridView> Views { get; } = new List<GridView>();
        public GridLevelTree LevelTree { get; }
        public GridView FocusedView { get; private set; }

        public GridControl() { LevelTree = new GridLevelTree(this); }

        public GridView MainView
        {
            get => mainView;
            set
            {
                mainView = FocusedView = value;
                Attach(value, DockStyle.Fill);
                value.CurrentCellChanged += (s, e) => ShowLevels();
            }
        }

        public object DataSource
        {
            get => mainView.DataSource;
            set { mainView.DataSource = value; ShowLevels(); }
        }

        internal void Attach(GridView view, DockStyle dock)
        {
            Views.Add(view);
            view.Dock = dock;
            view.Height = Height / 3;
            view.Enter += (s, e) => FocusedView = view;
            Controls.Add(view);
        }

        internal void Detach(GridView view)
        {
            Views.Remove(view);
            Controls.Remove(view);
            if (FocusedView == view) FocusedView = mainView;
        }

        // A level view shows the child rows of the master's focused row through its relation.
        internal void ShowLevels()
        {
            var row = mainView.CurrentRow?.DataBoundItem as DataRowView;
            foreach (var node in LevelTree.Nodes.levels)
                node.Value.DataSource = row?.CreateChildView(node.Key);
        }
    }

    public class GridLevelTree
    {
        public GridLevelNodeCollection Nodes { get; }

        internal GridLevelTree(GridControl grid) { Nodes = new GridLevelNodeCollection(grid); }
    }

    public class GridLevelNodeCollection
    {
        private readonly GridControl grid;
        internal readonly Dictionary<string, GridView> levels = new Dictionary<string, GridView>();

        internal GridLevelNodeCollection(GridControl grid) { this.grid = grid; }

        public void Add(string relationName, GridView view)
        {
            levels[relationName] = view;
            grid.Attach(view, DockStyle.Bottom);
            grid.ShowLevels();
        }

        public void Clear()
        {
            foreach (var view in levels.Values) grid.Detach(view);
            levels.Clear();
        }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class GridColumn : DataGridViewTextBoxColumn
    {
        private GridView View => (GridView)DataGridView;

        public string FieldName { get => DataPropertyName; set => DataPropertyName = HeaderText = value; }
        public string Caption { get => HeaderText; set => HeaderText = value; }

        public new bool Visible
        {
            get => VisibleIndex >= 0;
            set
            {
                if (value == Visible) return;
                if (value) View.Show(this);
                else VisibleIndex = -1;
            }
        }

        // -1 hides the column; any other value puts it at that place among the shown columns.
        public int VisibleIndex
        {
            get => View?.order.IndexOf(this) ?? -1;
            set => View.Place(this, value);
        }
    }

    public class GridColumnCollection
    {
        private readonly GridView view;
        private DataGridViewColumnCollection All => ((DataGridView)view).Columns;

        internal GridColumnCollection(GridView view) { this.view = view; }

        public int Count => All.Count;
        public GridColumn this[int index] => (GridColumn)All[index];
        public GridColumn this[string fieldName] => All.Cast<GridColumn>().FirstOrDefault(c => c.FieldName == fieldName);

        public void Add(GridColumn column)
        {
            All.Add(column);
            view.order.Add(column);
            view.LayoutColumns();
        }
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public class RowCellCustomDrawEventArgs : EventArgs
    {
        public int RowHandle { get; }
        public GridColumn Column { get; }
        public object CellValue { get; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();

        public RowCellCustomDrawEventArgs(int rowHandle, GridColumn column, object cellValue)
        {
            RowHandle = rowHandle;
            Column = column;
            CellValue = cellValue;
        }
    }
}

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
    public class GridHitInfo
    {
        public bool InRow { get; set; }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public class GridView : DataGridView
    {
        internal readonly List<GridColumn> order = new List<GridColumn>();

        public event EventHandler<RowCellCustomDrawEventArgs> CustomDrawCell;

        public GridView()
        {
            AutoGenerateColumns = false;
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            SelectionMode = DataGridViewSelectionMode.CellSelect;
            // Ctrl+C copies nothing in this stub, while a DevExpress grid copies its selected
            // cells to the clipboard by default.
            ClipboardCopyMode = DataGridViewClipboardCopyMode.Disable;
        }

        public new GridColumnCollection Columns => new GridColumnCollection(this);
        public bool IsEditing => IsCurrentCellInEditMode;
        public bool IsFocusedView => (Parent as GridControl)?.FocusedView == this;

        // The horizontal scroll offset. Mono's DataGridView scrolls only when its scroll bar raises Scroll.
        public int LeftCoord
        {
            get => HorizontalScrollingOffset;
            set
            {
                HorizontalScrollBar.Value = Math.Max(0, Math.Min(value, HorizontalScrollBar.Maximum));
                typeof(DataGridView).GetMethod("OnHScrollBarScroll", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(this, new object[] { HorizontalScrollBar, new ScrollEventArgs(ScrollEventType.ThumbPosition, HorizontalScrollBar.Value) });
            }
        }

        public int FocusedRowHandle => CurrentCell?.RowIndex ?? int.MinValue;
        public int SelectedRowsCount => GetSelectedRows().Length;

        public DataRow GetFocusedDataRow() => (CurrentRow?.DataBoundItem as DataRowView)?.Row;

        public int[] GetSelectedRows() =>
            SelectedCells.Cast<DataGridViewCell>().Select(c => c.RowIndex).Distinct().OrderBy(r => r).ToArray();

        public GridColumn[] GetSelectedCells(int rowHandle) =>
            SelectedCells.Cast<DataGridViewCell>().Where(c => c.RowIndex == rowHandle)
                .Select(c => (GridColumn)c.OwningColumn).OrderBy(c => c.DisplayIndex).ToArray();

        public bool IsCellSelected(int rowHandle, GridColumn column) => this[column.Index, rowHandle].Selected;

        public string GetRowCellDisplayText(int rowHandle, GridColumn column) => Convert.ToString(this[column.Index, rowHandle].FormattedValue);

        public GridHitInfo CalcHitInfo(Point point) =>
            new GridHitInfo { InRow = HitTest(point.X, point.Y).Type == DataGridViewHitTestType.Cell };

        // Each data cell shows the colours that the CustomDrawCell handlers give its Appearance.
        protected override void OnCellFormatting(DataGridViewCellFormattingEventArgs e)
        {
            base.OnCellFormatting(e);
            if (e.RowIndex < 0) return;
            // In DevExpress, CustomDrawCell is raised as the cell is painted: its Appearance
            // already holds the cell's colours, and a handler may draw the cell itself. Here it is
            // raised while the cell is formatted, and Appearance starts empty. Only BackColor and
            // ForeColor take effect, and colours left unset become a white background with black
            // text, also on selected cells, so the selection is not highlighted.
            var args = new RowCellCustomDrawEventArgs(e.RowIndex, (GridColumn)base.Columns[e.ColumnIndex], e.Value);
            CustomDrawCell?.Invoke(this, args);
            e.CellStyle.BackColor = e.CellStyle.SelectionBackColor = args.Appearance.BackColor.IsEmpty ? Color.White : args.Appearance.BackColor;
            e.CellStyle.ForeColor = e.CellStyle.SelectionForeColor = args.Appearance.ForeColor.IsEmpty ? Color.Black : args.Appearance.ForeColor;
        }

        internal void Place(GridColumn column, int index)
        {
            order.Remove(column);
            if (index >= 0) order.Insert(Math.Min(index, order.Count), column);
            LayoutColumns();
        }

        // A column shown again goes back after the last shown column that was added before it.
        internal void Show(GridColumn column)
        {
            var previous = order.Where(c => c.Index < column.Index).OrderBy(c => c.Index).LastOrDefault();
            Place(column, previous == null ? 0 : order.IndexOf(previous) + 1);
        }

        internal void LayoutColumns()
        {
            // Mono renumbers the display indexes after each change: sending each column to the end, in order, gives the order.
            foreach (var c in order.Concat(base.Columns.Cast<GridColumn>().Except(order)).ToList()) c.DisplayIndex = int.MaxValue;
            foreach (DataGridViewColumn c in base.Columns)
                c.Visible = order.Contains((GridColumn)c) && (c as BandedGridColumn)?.OwnerBand?.Visible != false;
        }
    }
}

namespace DevExpress.XtraGrid.Views.BandedGrid
{
    public class BandedGridView : GridView { }

    public class BandedGridColumn : GridColumn
    {
        private GridBand band;

        public GridBand OwnerBand
        {
            get => band;
            set { band = value; value.columns.Add(this); }
        }
    }

    public class GridBand
    {
        private bool visible = true;
        internal readonly List<BandedGridColumn> columns = new List<BandedGridColumn>();

        // The columns of a hidden band do not show.
        public bool Visible
        {
            get => visible;
            set { visible = value; foreach (var c in columns) (c.DataGridView as GridView)?.LayoutColumns(); }
        }
    }
}
