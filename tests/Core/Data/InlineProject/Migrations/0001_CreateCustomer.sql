-- <Migration ID="1c92f725-299e-4f6f-96ca-e2ffb0688cff" InlineDependencies="True" />
CREATE TABLE [dbo].[Customer] ([Id] INT NOT NULL PRIMARY KEY);
GO
