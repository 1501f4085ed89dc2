-- <Migration ID="3f1c2b9a-5d4e-4c1a-9b0e-2a7d6c8e1f01" />
GO

CREATE TABLE [dbo].[Customer]
(
    [CustomerId] INT IDENTITY(1,1) NOT NULL CONSTRAINT [PK_Customer] PRIMARY KEY,
    [Name] NVARCHAR(100) NOT NULL
);
GO
