-- <Migration ID="0f6d3c51-2b7e-4d0a-9c61-8e5f4a3b2c10" />
CREATE TABLE [dbo].[Customer] ([Id] INT NOT NULL CONSTRAINT [PK_Customer] PRIMARY KEY);
GO
