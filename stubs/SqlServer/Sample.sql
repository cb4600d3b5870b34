-- Sample data for the SQL Server stand-in (run after src/Sto_Product_Report1/Schema.sql), dated from today.
-- FormRight is the host's rights table, read by the PluginInterface stand-in's SetPermissionVars.
CREATE TABLE FormRight (UserID INT NOT NULL, FormName NVARCHAR(50) NOT NULL, CanSeeCost BIT NOT NULL);
INSERT INTO FormRight VALUES (1, 'PMain', 1);
INSERT INTO Warehouse VALUES (1, 'Main warehouse'), (2, 'Branch warehouse');
INSERT INTO UserWarehouse VALUES (1, 1, 1), (1, 2, 0);
INSERT INTO Category VALUES (1, 'Beverages'), (2, 'Snacks'), (3, 'Household');
INSERT INTO Product VALUES
  (1, 'B-001', 'Green tea 500ml', 1, 25, 'A1', 'Ho Trading', NULL),
  (2, 'B-002', 'Oolong tea 500ml', 1, 28, 'A2', 'Ho Trading', NULL),
  (3, 'S-001', 'Rice crackers', 2, 35, 'B1', 'Lin Foods', NULL),
  (4, 'S-002', 'Peanut candy', 2, 40, 'B2', 'Lin Foods', NULL),
  (5, 'H-001', 'Dish soap', 3, 60, 'C1', 'Chen Supply', NULL);
INSERT INTO UserColumn VALUES (1, 'Shelf'), (2, 'Supplier');
INSERT INTO StockMove VALUES
  (1, 1, 'PUR-0001', 'PUR', datetime('now', 'localtime', '-20 days'), 200, 3000, 3000),
  (1, 2, 'PUR-0001', 'PUR', datetime('now', 'localtime', '-20 days'), 150, 2550, 2550),
  (1, 3, 'PUR-0002', 'PUR', datetime('now', 'localtime', '-18 days'), 100, 2000, 2000),
  (1, 5, 'PUR-0003', 'PUR', datetime('now', 'localtime', '-15 days'), 50, 1750, 1750),
  (2, 4, 'PUR-0004', 'PUR', datetime('now', 'localtime', '-14 days'), 80, 2000, 2000),
  (1, 1, 'SAL-0001', 'SAL', datetime('now', 'localtime', '-12 days'), -40, -600, -1000),
  (1, 3, 'SAL-0002', 'SAL', datetime('now', 'localtime', '-10 days'), -30, -600, -1050),
  (1, 2, 'TRO-0001', 'TRO', datetime('now', 'localtime', '-9 days'), -30, -510, -510),
  (2, 2, 'TRI-0001', 'TRI', datetime('now', 'localtime', '-9 days'), 30, 510, 510),
  (1, 1, 'SAL-0003', 'SAL', datetime('now', 'localtime', '-6 days'), -50, -750, -1250),
  (1, 2, 'SAL-0003', 'SAL', datetime('now', 'localtime', '-6 days'), -20, -340, -560),
  (1, 1, 'PUR-0005', 'PUR', datetime('now', 'localtime', '-5 days'), 100, 1600, 1600),
  (2, 4, 'SAL-0004', 'SAL', datetime('now', 'localtime', '-4 days'), -25, -625, -1000),
  (1, 5, 'ADJ-0001', 'ADJ', datetime('now', 'localtime', '-3 days'), -2, -70, 0),
  (1, 3, 'PUR-0006', 'PUR', datetime('now', 'localtime', '-2 days'), 60, 1260, 1260),
  (2, 2, 'SAL-0005', 'SAL', datetime('now', 'localtime', '-1 days'), -10, -170, -280),
  (1, 5, 'SAL-0006', 'SAL', datetime('now', 'localtime', '-1 days'), -8, -280, -480),
  (1, 4, 'SAL-0007', 'SAL', datetime('now', 'localtime', '-1 days'), -5, -125, -200);
