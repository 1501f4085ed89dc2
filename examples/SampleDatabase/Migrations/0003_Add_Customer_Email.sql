-- <Migration ID="c5e9f0a3-7b2d-4e18-8c6f-1d0a4b3e9f03" />
GO

ALTER TABLE [dbo].[Customer] ADD [Email] NVARCHAR(256) NULL;
GO
