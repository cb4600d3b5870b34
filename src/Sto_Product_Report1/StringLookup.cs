/*
 * Maps fixed integer ids to the plug-in's text: table and column names, SQL parameter names, whole
 * queries and query fragments, tab and line-break separators, captions and an error prefix. The
 * table is filled once, when the class is first used, and is then only read, through bq.
 */
using System.Collections.Generic;

namespace Sto_Product_Report1
{
    // The plug-in's string table: every literal of the code goes through bq(id).
    internal static class StringLookup
    {
        /// <summary>
        /// Each id must be distinct, or the type initializer fails on first use; different ids may
        /// still share a text, as two of them both give "WarehouseID". The warehouse query ends in
        /// "u.UserID = ", so it is not complete SQL until a user id is appended to it.
        /// </summary>
        private static readonly Dictionary<int, string> Strings = new Dictionary<int, string>
        {
            { 825788852, "StockMain" }, { 825788835, "StockDetail" }, { 825788817, "StockSummary" }, { 825788830, "UserWarehouse" },
            { 825788814, "query" }, { 825788923, "excel" }, { 825788903, "\t" }, { 825788911, "\r\n" },
            { 825788888, "OpenQty" }, { 825788702, "OpenUnitCost" }, { 825788687, "OpenCost" }, { 825788774, "OpenUnitPrice" }, { 825788760, "OpenAmount" },
            { 825788872, "InQty" }, { 825788592, "PurchaseCost" }, { 825788579, "OtherInCost" }, { 825788574, "InUnitCost" }, { 825788656, "InCost" },
            { 825788648, "InUnitPrice" }, { 825788635, "InAmount" }, { 825789115, "LastInDate" },
            { 825788729, "OutQty" }, { 825788468, "SalesCost" }, { 825788456, "OtherOutCost" }, { 825788420, "OutUnitCost" }, { 825788535, "OutCost" },
            { 825788496, "OutUnitPrice" }, { 825788483, "OutAmount" }, { 825789372, "SalesAmount" }, { 825789331, "OtherOutAmount" }, { 825789077, "LastOutDate" },
            { 825788715, "CloseQty" }, { 825789431, "SalesProfit" }, { 825789420, "OtherProfit" }, { 825789385, "CloseUnitCost" }, { 825789245, "CloseCost" },
            { 825789207, "CloseUnitPrice" }, { 825789196, "CloseAmount" }, { 825789168, "LastDocDate" }, { 825789287, "CostChange" }, { 825789277, "ProfitTotal" },
            { 825789164, "@DateFrom" }, { 825789150, "@DateTo" }, { 825789134, "@WarehouseID" },
            { 825788962, "StockReport" }, { 825788952, "zh-TW" }, { 825788932, "The stock report failed: " },
            { 825789001, "StockMainDetail" }, { 825789878, "WarehouseID" }, { 825789862, "ProductID" }, { 825789850, "CategoryID" },
            { 825789829, "UserField" }, { 825789941, "SELECT Caption FROM UserColumn ORDER BY ColumnNo" }, { 825789699, "UserColumn" }, { 825789817, "Caption" },
            { 825789796, "SELECT -1 AS WarehouseID, '(All warehouses)' AS WarehouseName, 0 AS IsDefault UNION ALL SELECT w.WarehouseID, w.WarehouseName, u.IsDefault FROM UserWarehouse u JOIN Warehouse w ON w.WarehouseID = u.WarehouseID WHERE u.UserID = " },
            { 825789501, " ORDER BY WarehouseID" }, { 825789534, "IsDefault = 1" }, { 825790390, "WarehouseID" }, { 825790399, "WarehouseID = " },
            { 825790379, "Stock by product" }, { 825790449, "Stock by document" }, { 825790430, "Stock by category" },
            { 825790255, "ThirdGridView" }, { 825790237, "DocNo" }, { 825790219, "DocType" },
        };

        /// <summary>
        /// An id that is not in the table throws KeyNotFoundException; there is no fallback text.
        /// </summary>
        internal static string bq(int id) => Strings[id];
    }
}
