-- Upgrades main schema 177 to 180: Relay, RelayArchive and Results_Header gain the columns Org6 to
-- Org8. Rows are kept.

ALTER TABLE [dbo].[Relay] ADD [Org6] NVARCHAR(80) NULL, [Org7] NVARCHAR(80) NULL, [Org8] NVARCHAR(80) NULL;
GO

ALTER TABLE [dbo].[RelayArchive] ADD [Org6] NVARCHAR(80) NULL, [Org7] NVARCHAR(80) NULL, [Org8] NVARCHAR(80) NULL;
GO

ALTER TABLE [dbo].[Results_Header] ADD [Org6] NVARCHAR(80) NULL, [Org7] NVARCHAR(80) NULL, [Org8] NVARCHAR(80) NULL;
GO
