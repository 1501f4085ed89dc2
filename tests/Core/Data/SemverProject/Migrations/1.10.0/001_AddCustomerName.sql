-- <Migration ID="7a2e9b84-5c3d-4f16-8b0e-1d9c6a5f4e21" />
ALTER TABLE [dbo].[Customer] ADD [Name] NVARCHAR(50) NULL;
GO
