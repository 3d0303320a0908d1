-- Sets the database options that the generated procedures and triggers need: XML methods and
-- FOR XML require these SET options. {DatabaseName} is replaced before the script runs.

ALTER DATABASE [{DatabaseName}] SET ANSI_NULLS ON;
ALTER DATABASE [{DatabaseName}] SET ANSI_PADDING ON;
ALTER DATABASE [{DatabaseName}] SET ANSI_WARNINGS ON;
ALTER DATABASE [{DatabaseName}] SET ARITHABORT ON;
ALTER DATABASE [{DatabaseName}] SET CONCAT_NULL_YIELDS_NULL ON;
ALTER DATABASE [{DatabaseName}] SET QUOTED_IDENTIFIER ON;
ALTER DATABASE [{DatabaseName}] SET NUMERIC_ROUNDABORT OFF;
GO
