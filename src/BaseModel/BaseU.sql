-- Creates the database BaseU with the tables of the store model (BaseU.ssdl) and the seed data.
-- Run once: sqlcmd -S "(localdb)\MSSQLLocalDB" -i src\BaseModel\BaseU.sql
CREATE DATABASE [BaseU];
GO
USE [BaseU];
GO

CREATE TABLE [dbo].[Role] (
    [RoleID] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [RoleName] NVARCHAR(100) NOT NULL
);
CREATE TABLE [dbo].[User] (
    [UserID] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [UserSurname] NVARCHAR(100) NOT NULL,
    [UserName] NVARCHAR(100) NOT NULL,
    [UserPatronymic] NVARCHAR(100) NULL,
    [UserLogin] NVARCHAR(MAX) NOT NULL,
    [UserPassword] NVARCHAR(MAX) NOT NULL,
    [UserRole] INT NOT NULL
);
CREATE TABLE [dbo].[ProductCategory] (
    [CategoryId] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [CategoryTitle] NVARCHAR(100) NOT NULL
);
CREATE TABLE [dbo].[Manufacturer] (
    [ManufacturerId] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Manufacturer] NVARCHAR(100) NOT NULL
);
CREATE TABLE [dbo].[Provider] (
    [ProviderId] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Provider] NVARCHAR(100) NOT NULL
);
CREATE TABLE [dbo].[PointsOfIssue] (
    [PointID] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [PointName] NVARCHAR(200) NOT NULL
);
CREATE TABLE [dbo].[StatusOrder] (
    [StatusId] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [StatusTitle] NVARCHAR(100) NOT NULL
);
CREATE TABLE [dbo].[Product] (
    [ProductArticleNumber] NVARCHAR(100) NOT NULL PRIMARY KEY,
    [ProductName] NVARCHAR(MAX) NOT NULL,
    [ProductDescription] NVARCHAR(MAX) NOT NULL,
    [ProductCategory] INT NOT NULL,
    [ProductManufacturer] INT NOT NULL,
    [ProductProvider] INT NOT NULL,
    [ProductCost] DECIMAL(19,4) NOT NULL,
    [ProductDiscountAmount] TINYINT NULL,
    [ProductQuantityInStock] INT NOT NULL,
    [ProductPhoto] NVARCHAR(200) NULL,
    CONSTRAINT [FK_Product_Manufacturer] FOREIGN KEY ([ProductManufacturer]) REFERENCES [dbo].[Manufacturer] ([ManufacturerId])
);
CREATE TABLE [dbo].[Order] (
    [OrderID] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [OrderStatus] INT NOT NULL,
    [OrderDate] DATETIME NOT NULL,
    [OrderDeliveryDate] DATETIME NULL,
    [OrderPickupPoint] INT NOT NULL,
    [UserID] INT NULL,
    [IssueCode] INT NOT NULL,
    CONSTRAINT [FK_Order_StatusOrder] FOREIGN KEY ([OrderStatus]) REFERENCES [dbo].[StatusOrder] ([StatusId]),
    CONSTRAINT [FK_Order_PointsOfIssue] FOREIGN KEY ([OrderPickupPoint]) REFERENCES [dbo].[PointsOfIssue] ([PointID]),
    CONSTRAINT [FK_Order_User] FOREIGN KEY ([UserID]) REFERENCES [dbo].[User] ([UserID])
);
CREATE TABLE [dbo].[OrderProduct] (
    [OrderID] INT NOT NULL,
    [ProductArticleNumber] NVARCHAR(100) NOT NULL,
    [ProductCount] INT NOT NULL,
    CONSTRAINT [PK_OrderProduct] PRIMARY KEY ([OrderID], [ProductArticleNumber]),
    CONSTRAINT [FK_OrderProduct_Order] FOREIGN KEY ([OrderID]) REFERENCES [dbo].[Order] ([OrderID]),
    CONSTRAINT [FK_OrderProduct_Product] FOREIGN KEY ([ProductArticleNumber]) REFERENCES [dbo].[Product] ([ProductArticleNumber])
);
GO

-- The pages find categories, manufacturers, providers, pickup points and statuses by position
-- (id - 1), so their ids run 1..n in the order below.
INSERT INTO [dbo].[Role] ([RoleName]) VALUES (N'Клиент'), (N'Администратор'), (N'Менеджер');
INSERT INTO [dbo].[User] ([UserSurname], [UserName], [UserPatronymic], [UserLogin], [UserPassword], [UserRole]) VALUES
    (N'Иванов', N'Иван', N'Иванович', N'client', N'client', 1),
    (N'Петрова', N'Анна', N'Сергеевна', N'admin', N'admin', 2),
    (N'Сидоров', N'Павел', NULL, N'manager', N'manager', 3);
INSERT INTO [dbo].[ProductCategory] ([CategoryTitle]) VALUES (N'Тетради'), (N'Ручки'), (N'Бумага');
INSERT INTO [dbo].[Manufacturer] ([Manufacturer]) VALUES (N'Листок'), (N'Перо'), (N'Архив');
INSERT INTO [dbo].[Provider] ([Provider]) VALUES (N'Склад-Центр'), (N'Опт-Поставка');
INSERT INTO [dbo].[PointsOfIssue] ([PointName]) VALUES (N'ул. Садовая, 1'), (N'пр. Мира, 15'), (N'ул. Лесная, 7');
INSERT INTO [dbo].[StatusOrder] ([StatusTitle]) VALUES (N'Завершен'), (N'Новый');

INSERT INTO [dbo].[Product] ([ProductArticleNumber], [ProductName], [ProductDescription], [ProductCategory], [ProductManufacturer], [ProductProvider], [ProductCost], [ProductDiscountAmount], [ProductQuantityInStock], [ProductPhoto]) VALUES
    (N'A112T4', N'Тетрадь в клетку', N'48 листов, обложка картон', 1, 1, 1, 60, NULL, 120, N'/Photos/placeholder.png'),
    (N'B321K2', N'Ручка шариковая', N'Синяя, 0,7 мм', 2, 2, 1, 35, 5, 2, NULL),
    (N'C555M1', N'Бумага офисная', N'A4, 500 листов', 3, 3, 2, 450, 12, 40, NULL),
    (N'D743P9', N'Ручка гелевая', N'Черная, 0,5 мм', 2, 2, 2, 80, 20, 25, NULL);

INSERT INTO [dbo].[Order] ([OrderStatus], [OrderDate], [OrderDeliveryDate], [OrderPickupPoint], [UserID], [IssueCode]) VALUES
    (1, '2026-11-02T10:00:00', '2026-11-06T00:00:00', 1, 1, 501),
    (2, '2026-12-01T12:30:00', NULL, 2, 1, 702);
INSERT INTO [dbo].[OrderProduct] ([OrderID], [ProductArticleNumber], [ProductCount]) VALUES
    (1, N'A112T4', 2),
    (1, N'C555M1', 1),
    (2, N'D743P9', 3);
GO
