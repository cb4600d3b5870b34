// The host's part, and no more: the ERP program that loads the plug-in can't be had here.
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Windows.Forms;
using PluginInterface;

static class Program
{
    [STAThread]
    static void Main()
    {
        var settings = ConfigurationManager.AppSettings;
        var conn = new SqlConnection(ConfigurationManager.ConnectionStrings["erp"].ConnectionString);
        conn.Open();
        DefaultSettings.active_warehouse_id = int.Parse(settings["ActiveWarehouseID"]);
        DefaultSettings.export_folder = settings["ExportFolder"];
        Application.Run(new Sto_Product_Report1.PMain { Conn = conn, UserID = int.Parse(settings["UserID"]) });
    }
}
