// Stand-in for the DevExpress editors, tabs, bars and appearance (no registry serves DevExpress):
// each control is the WinForms control that does the work, with the members the plug-in calls.
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    public class SimpleButton : Button { }

    public class LabelControl : Label { }

    public class PanelControl : Panel { }

    public class ComboBoxEdit : ComboBox
    {
        public ComboBoxEdit() { DropDownStyle = ComboBoxStyle.DropDownList; }
    }

    public class DateEdit : DateTimePicker
    {
        public DateEdit() { Format = DateTimePickerFormat.Short; }

        public object EditValue { get => Value; set => Value = Convert.ToDateTime(value); }
    }

    public class LookUpEdit : ComboBox
    {
        private object editValue;
        internal List<DataRow> rows = new List<DataRow>();
        public RepositoryItemLookUpEdit Properties { get; }

        public LookUpEdit()
        {
            Properties = new RepositoryItemLookUpEdit(this);
            DropDownStyle = ComboBoxStyle.DropDownList;
        }

        // The database may hand back a long where the code sets an int: rows are matched by their text.
        public object EditValue
        {
            get => editValue;
            set
            {
                editValue = value;
                SelectedIndex = rows.FindIndex(r => Convert.ToString(r[Properties.ValueMember]) == Convert.ToString(value));
            }
        }

        protected override void OnSelectionChangeCommitted(EventArgs e)
        {
            editValue = rows[SelectedIndex][Properties.ValueMember];
            base.OnSelectionChangeCommitted(e);
        }
    }

    public class RepositoryItemLookUpEdit
    {
        private readonly LookUpEdit owner;
        private object dataSource;
        public string ValueMember { get; set; }
        public string DisplayMember { get; set; }

        internal RepositoryItemLookUpEdit(LookUpEdit owner) { this.owner = owner; }

        public object DataSource
        {
            get => dataSource;
            set
            {
                dataSource = value;
                owner.rows = ((DataTable)value).Rows.Cast<DataRow>().ToList();
                owner.Items.Clear();
                owner.Items.AddRange(owner.rows.Select(r => r[DisplayMember]).ToArray());
            }
        }
    }
}

namespace DevExpress.XtraTab
{
    public class XtraTabControl : TabControl { }

    public class XtraTabPage : TabPage { }
}

namespace DevExpress.XtraBars
{
    public class BarDockControl : Control { }
}

namespace DevExpress.Utils
{
    public class AppearanceObject
    {
        public Color BackColor { get; set; }
        public Color ForeColor { get; set; }
    }
}

namespace DevExpress.LookAndFeel
{
    // The plug-in names this namespace and uses nothing of it.
    public static class UserLookAndFeel { }
}
