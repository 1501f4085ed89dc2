-- <Migration ID="e0b7f2a4-6a8e-4c71-9d0b-5f1e2c3d4a5b" />
CREATE NONCLUSTERED INDEX [IX_Customer_Name] ON [dbo].[Customer] ([Name]);
GO
