-- <Migration ID="8a4d7e21-0b3c-4f56-a1d2-93e8b7c6d502" />
GO

CREATE TABLE [dbo].[CustomerOrder]
(
    [CustomerOrderId] INT IDENTITY(1,1) NOT NULL CONSTRAINT [PK_CustomerOrder] PRIMARY KEY,
    [CustomerId] INT NOT NULL CONSTRAINT [FK_CustomerOrder_Customer] REFERENCES [dbo].[Customer] ([CustomerId]),
    [OrderedOn] DATETIME2 NOT NULL CONSTRAINT [DF_CustomerOrder_OrderedOn] DEFAULT (SYSUTCDATETIME())
);
GO
