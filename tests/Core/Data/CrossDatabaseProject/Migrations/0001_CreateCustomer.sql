-- <Migration ID="133e1029-e9f6-47af-bf44-b90fa30b2c53" />
CREATE TABLE [dbo].[Customer]
(
    [Id] INT NOT NULL CONSTRAINT [PK_Customer] PRIMARY KEY,
    [Name] NVARCHAR(50) NOT NULL
);
GO
