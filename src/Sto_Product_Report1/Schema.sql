-- The tables the stock report reads, in SQL that SQL Server and SQLite both run.
CREATE TABLE Warehouse (WarehouseID INT PRIMARY KEY, WarehouseName NVARCHAR(50) NOT NULL);
CREATE TABLE UserWarehouse (UserID INT NOT NULL, WarehouseID INT NOT NULL REFERENCES Warehouse, IsDefault BIT NOT NULL DEFAULT 0, PRIMARY KEY (UserID, WarehouseID));
CREATE TABLE Category (CategoryID INT PRIMARY KEY, CategoryName NVARCHAR(50) NOT NULL);
CREATE TABLE Product (ProductID INT PRIMARY KEY, ProductCode NVARCHAR(20) NOT NULL, ProductName NVARCHAR(100) NOT NULL,
  CategoryID INT NOT NULL REFERENCES Category, Price FLOAT NOT NULL DEFAULT 0,
  UserField1 NVARCHAR(50), UserField2 NVARCHAR(50), UserField3 NVARCHAR(50));
-- One line of a stock document: Qty, Cost and Amount are negative for what leaves the warehouse.
CREATE TABLE StockMove (WarehouseID INT NOT NULL REFERENCES Warehouse, ProductID INT NOT NULL REFERENCES Product,
  DocNo NVARCHAR(20) NOT NULL, DocType NVARCHAR(10) NOT NULL, DocDate DATETIME NOT NULL,
  Qty FLOAT NOT NULL, Cost FLOAT NOT NULL, Amount FLOAT NOT NULL);
-- Captions of the user-defined product columns UserField1, UserField2, ... in ColumnNo order.
CREATE TABLE UserColumn (ColumnNo INT PRIMARY KEY, Caption NVARCHAR(50) NOT NULL);
