-- Adds the local settings that a new database needs and that no sync brings: the database type,
-- which every data context reads (0, a master database, unless already set), and the database's
-- own sync ID, which its packages carry as their source.

IF( NOT EXISTS (SELECT * FROM [dbo].[PdbConfig_Local] WHERE [Name] = N'This DB Is Type') )
  INSERT INTO [dbo].[PdbConfig_Local]([Name], [ConfigValue]) VALUES (N'This DB Is Type', N'0');

IF( NOT EXISTS (SELECT * FROM [dbo].[PdbConfig_Local] WHERE [Name] = N'Sync database ID') )
  INSERT INTO [dbo].[PdbConfig_Local]([Name], [ConfigValue]) VALUES (N'Sync database ID', CAST(NEWID() AS NVARCHAR(36)));
GO
