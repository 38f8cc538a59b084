-- SQLite schema of the tables the business layer reads. Dates are text "yyyy-MM-dd HH:mm:ss".

CREATE TABLE Base_Role (RoleId TEXT PRIMARY KEY, OrganizeId TEXT, FullName TEXT);
CREATE TABLE Base_User (UserId TEXT PRIMARY KEY, Account TEXT, RealName TEXT, OrganizeId TEXT, DepartmentId TEXT);

-- Product catalogue
CREATE TABLE Channel (ChannelId TEXT PRIMARY KEY, ChannelName TEXT);
INSERT INTO Channel VALUES ('gold', '黄金'), ('book', '成品'), ('inlay', '镶嵌'), ('inlay2', '集石'), ('stone', '裸石'), ('ring', '戒指');
CREATE TABLE Factory_Contact (FactoryId TEXT PRIMARY KEY, FactoryName TEXT);
CREATE TABLE Factory_Category (CategoryId TEXT PRIMARY KEY, CategoryName TEXT);
CREATE TABLE Factory_GoldTypeItem (GoldTypeItemId TEXT PRIMARY KEY, GoldTypeItemName TEXT);
CREATE TABLE Factory_Tag (TagId TEXT PRIMARY KEY, TagName TEXT);
CREATE TABLE Product_Main (ProductId TEXT PRIMARY KEY, ChannelId TEXT, ManageId TEXT, FactoryId TEXT, CategoryId TEXT,
    GoldTypeItemId TEXT, Title TEXT, GoodsNo TEXT, ImgUrl TEXT,
    NewMark INTEGER NOT NULL DEFAULT 0, FineMark INTEGER NOT NULL DEFAULT 0, SpecialMark INTEGER NOT NULL DEFAULT 0);
CREATE TABLE Product_Tag (ProductId TEXT, TagId TEXT);
CREATE TABLE Stock_Inlay (ProductId TEXT, Classification TEXT, CategoryItem TEXT);
CREATE TABLE Stock_Ring (ProductId TEXT, GoldTypeName TEXT, CategoryName TEXT, Size TEXT, MainStoneSize TEXT);

-- Report statistics
CREATE TABLE Customer (CustomerId TEXT PRIMARY KEY, ManageId TEXT);
CREATE TABLE Customer_Tem (ManageId TEXT, CreateDate TEXT);
CREATE TABLE Activate_Log (ManageId TEXT, ActivateDate TEXT);
CREATE TABLE Orders (CustomerId TEXT, ChannelId TEXT, GoldTypeItemId TEXT, OrderDate TEXT);
CREATE TABLE Cart (CustomerId TEXT, ProductId TEXT, CreateDate TEXT);
CREATE TABLE Interface_Log (CustomerId TEXT, InterName TEXT, AccessDate TEXT);
CREATE TABLE Access_Product_Count (ManageId TEXT, ProductId TEXT, ChannelId TEXT, AccessDate TEXT, Num INTEGER);
