-- <Migration ID="c3e4ac8e-4077-4bf9-9fda-a9e05da2bc4d" />
USE [Shop];
GO
INSERT INTO [Shop].[dbo].[Customer] ([Id], [Name]) VALUES (1, N'Ann');
GO
