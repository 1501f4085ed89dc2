-- <Migration ID="5761db6d-1055-4e8d-8d63-d9a37f01327e" />
ALTER TABLE [dbo].[Customer] ADD [Email] NVARCHAR(200) NULL;
GO
