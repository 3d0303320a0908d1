-- Creates the tables of main schema 181: those of the schema's entities, then those of
-- the sync engine. There are no foreign keys: the sync engine checks references itself and
-- applies tables in sync order.

CREATE TABLE [dbo].[AssetAttribute] (
  [RelayGUID] NVARCHAR(20) NOT NULL,
  [Name] NVARCHAR(100) NOT NULL,
  [FpVal] FLOAT NULL,
  [DateModified] DATETIME NULL,
  [SynchWriteDate] DATETIME NULL,
  [Type] INT NULL,
  [LastModBy] NVARCHAR(20) NULL,
  [StrVal] NVARCHAR(MAX) NULL,
  CONSTRAINT [PK_AssetAttribute] PRIMARY KEY ([RelayGUID], [Name])
);
GO

CREATE TABLE [dbo].[Curves] (
  [CurveGuid] NVARCHAR(20) NOT NULL,
  [DateModified] DATETIME NULL,
  [DateSynch] DATETIME NULL,
  [CurveType] NVARCHAR(50) NULL,
  [Manufacturer] NVARCHAR(50) NULL,
  [Model] NVARCHAR(100) NULL,
  [CurveName] NVARCHAR(50) NULL,
  [ScaleType] INT NULL,
  [ResetEquation] NVARCHAR(80) NULL,
  [Notes] NVARCHAR(80) NULL,
  [bIsDel] INT NULL,
  [DeleteInfo] NVARCHAR(62) NULL,
  [Family] NVARCHAR(50) NULL,
  [TripUnit] NVARCHAR(50) NULL,
  [SynchWriteDate] DATETIME NULL,
  [StatFlg] INT NULL,
  [bLocked] TINYINT NULL,
  [CurveDataBin] VARBINARY(MAX) NULL,
  [LockInfo] NVARCHAR(MAX) NULL,
  [XmlData] NVARCHAR(MAX) NULL,
  CONSTRAINT [PK_Curves] PRIMARY KEY ([CurveGuid])
);
GO

CREATE TABLE [dbo].[DeltaComment] (
  [TxtGUID] NVARCHAR(20) NOT NULL,
  [ResultsGUID] NVARCHAR(20) NULL,
  [DeltaDate] DATETIME NULL,
  [SynchWriteDate] DATETIME NULL,
  [Txt] NVARCHAR(MAX) NULL,
  CONSTRAINT [PK_DeltaComment] PRIMARY KEY ([TxtGUID])
);
GO

CREATE TABLE [dbo].[DeltaCorrAct] (
  [TxtGUID] NVARCHAR(20) NOT NULL,
  [ResultsGUID] NVARCHAR(20) NULL,
  [DeltaDate] DATETIME NULL,
  [SynchWriteDate] DATETIME NULL,
  [Txt] NVARCHAR(MAX) NULL,
  CONSTRAINT [PK_DeltaCorrAct] PRIMARY KEY ([TxtGUID])
);
GO

CREATE TABLE [dbo].[DeltaDeficiency] (
  [TxtGUID] NVARCHAR(20) NOT NULL,
  [ResultsGUID] NVARCHAR(20) NULL,
  [DeltaDate] DATETIME NULL,
  [SynchWriteDate] DATETIME NULL,
  [Txt] NVARCHAR(MAX) NULL,
  CONSTRAINT [PK_DeltaDeficiency] PRIMARY KEY ([TxtGUID])
);
GO

CREATE TABLE [dbo].[DeltaRecommend] (
  [TxtGUID] NVARCHAR(20) NOT NULL,
  [ResultsGUID] NVARCHAR(20) NULL,
  [DeltaDate] DATETIME NULL,
  [SynchWriteDate] DATETIME NULL,
  [Txt] NVARCHAR(MAX) NULL,
  CONSTRAINT [PK_DeltaRecommend] PRIMARY KEY ([TxtGUID])
);
GO

CREATE TABLE [dbo].[Device_Type] (
  [DeviceGUID] NVARCHAR(20) NOT NULL,
  [DeviceName] NVARCHAR(75) NULL,
  [Manufacturer] NVARCHAR(40) NULL,
  [IEEEDevice] NVARCHAR(60) NULL,
  [RptFilename] NVARCHAR(50) NULL,
  [DeviceLink] NVARCHAR(50) NULL,
  [bUseCustomRpt] INT NULL,
  [Family] NVARCHAR(40) NULL,
  [DateModified] DATETIME NULL,
  [DateCreated] DATETIME NULL,
  [NameplateCrc] INT NULL,
  [DateSynch] DATETIME NULL,
  [bIsDel] INT NULL,
  [DeleteInfo] NVARCHAR(62) NULL,
  [bIsRetired] TINYINT NULL,
  [MaintPeriod] INT NULL,
  [bOptimaForm] TINYINT NULL,
  [bSuggestUpdate] TINYINT NULL,
  [FormNumber] INT NULL,
  [LastModBy] NVARCHAR(20) NULL,
  [CreatorGuid] NVARCHAR(20) NULL,
  [PreferenceLevel] INT NULL,
  [ReplaceWith] NVARCHAR(20) NULL,
  [SynchWriteDate] DATETIME NULL,
  [StatFlg] INT NULL,
  [bLocked] TINYINT NULL,
  [eFormType] INT NULL,
  [InstFamily] NVARCHAR(40) NULL,
  [eInstFormType] INT NULL,
  [Notes] NVARCHAR(MAX) NULL,
  [TemplateDefinition] VARBINARY(MAX) NULL,
  [TemplatesUsed] NVARCHAR(MAX) NULL,
  [RevisionHistory] NVARCHAR(MAX) NULL,
  [ScopeOfWork] VARBINARY(MAX) NULL,
  [ExternalTemplates] NVARCHAR(MAX) NULL,
  [LockInfo] NVARCHAR(MAX) NULL,
  CONSTRAINT [PK_Device_Type] PRIMARY KEY ([DeviceGUID])
);
GO

CREATE TABLE [dbo].[Device_Type_Print_Order] (
  [DeviceGUID] NVARCHAR(20) NOT NULL,
  [DevOrder] INT NULL,
  [eRptType] INT NULL,
  [DateModified] DATETIME NULL,
  [SynchWriteDate] DATETIME NULL,
  CONSTRAINT [PK_Device_Type_Print_Order] PRIMARY KEY ([DeviceGUID])
);
GO

CREATE TABLE [dbo].[Device_Type_Settings] (
  [IdentityId] INT NOT NULL,
  [DeviceGUID] NVARCHAR(20) NULL,
  [GroupName] NVARCHAR(40) NULL,
  [SettingName] NVARCHAR(40) NULL,
  [Comments] NVARCHAR(255) NULL,
  [EnumStrings] NVARCHAR(255) NULL,
  [TypeOfData] NVARCHAR(50) NULL,
  [GroupOrder] INT NULL,
  [SettingOrder] INT NULL,
  [MinValue] FLOAT NULL,
  [MaxValue] FLOAT NULL,
  CONSTRAINT [PK_Device_Type_Settings] PRIMARY KEY ([IdentityId])
);
GO

CREATE TABLE [dbo].[DeviceHelp] (
  [ItemId] NVARCHAR(75) NOT NULL,
  [HelpType] TINYINT NOT NULL,
  [HelpLanguage] NVARCHAR(30) NOT NULL,
  [DateModified] DATETIME NULL,
  [Width] INT NULL,
  [Height] INT NULL,
  [SynchWriteDate] DATETIME NULL,
  [StatFlg] INT NULL,
  [bLocked] TINYINT NULL,
  [DateSynch] DATETIME NULL,
  [HelpDesc] NVARCHAR(75) NULL,
  [HelpText] VARBINARY(MAX) NULL,
  [LockInfo] NVARCHAR(MAX) NULL,
  CONSTRAINT [PK_DeviceHelp] PRIMARY KEY ([ItemId], [HelpType], [HelpLanguage])
);
GO

CREATE TABLE [dbo].[FolderAudit] (
  [AuditGUID] NVARCHAR(20) NOT NULL,
  [Operation] INT NULL,
  [OpDate] DATETIME NULL,
  [Info] NVARCHAR(62) NULL,
  [bIsDel] INT NULL,
  [SynchWriteDate] DATETIME NULL,
  CONSTRAINT [PK_FolderAudit] PRIMARY KEY ([AuditGUID])
);
GO

CREATE TABLE [dbo].[FolderHierarchy] (
  [AncestorGUID] NVARCHAR(20) NOT NULL,
  [DescendantGUID] NVARCHAR(20) NOT NULL,
  [bIsDel] INT NULL,
  [Length] INT NULL,
  [CreateAuditGUID] NVARCHAR(20) NULL,
  [DeleteAuditGUID] NVARCHAR(20) NULL,
  CONSTRAINT [PK_FolderHierarchy] PRIMARY KEY ([AncestorGUID], [DescendantGUID])
);
GO

CREATE TABLE [dbo].[FolderOrg] (
  [FolderGUID] NVARCHAR(20) NOT NULL,
  [Name] NVARCHAR(80) NULL,
  [RegionGUID] NVARCHAR(20) NULL,
  [OrderWeight] INT NULL,
  [ModifyAuditGUID] NVARCHAR(20) NULL,
  CONSTRAINT [PK_FolderOrg] PRIMARY KEY ([FolderGUID])
);
GO

CREATE TABLE [dbo].[FormDataType] (
  [FormDataTypeGUID] NVARCHAR(20) NOT NULL,
  [Description] NVARCHAR(50) NULL,
  [DateModified] DATETIME NULL,
  [bIsDel] INT NULL,
  [DeleteInfo] NVARCHAR(62) NULL,
  [SynchWriteDate] DATETIME NULL,
  CONSTRAINT [PK_FormDataType] PRIMARY KEY ([FormDataTypeGUID])
);
GO

CREATE TABLE [dbo].[FormDataTypeTags] (
  [DeviceGUID] NVARCHAR(20) NOT NULL,
  [TagName] NVARCHAR(80) NOT NULL,
  [FormDataTypeGUID] NVARCHAR(20) NOT NULL,
  [DateModified] DATETIME NULL,
  [bIsDel] INT NULL,
  [DeleteInfo] NVARCHAR(62) NULL,
  [SynchWriteDate] DATETIME NULL,
  CONSTRAINT [PK_FormDataTypeTags] PRIMARY KEY ([DeviceGUID], [TagName], [FormDataTypeGUID])
);
GO

CREATE TABLE [dbo].[FormFamily] (
  [Name] NVARCHAR(80) NOT NULL,
  [IconGUID] NVARCHAR(20) NULL,
  [DateModified] DATETIME NULL,
  [SynchWriteDate] DATETIME NULL,
  CONSTRAINT [PK_FormFamily] PRIMARY KEY ([Name])
);
GO

CREATE TABLE [dbo].[FormTemplet] (
  [TempletGUID] NVARCHAR(20) NOT NULL,
  [FormGUID] NVARCHAR(20) NULL,
  [Name] NVARCHAR(80) NULL,
  [ModDate] DATETIME NULL,
  [LastModBy] NVARCHAR(20) NULL,
  [CreateDate] DATETIME NULL,
  [CreatorGUID] NVARCHAR(20) NULL,
  [bIsDel] INT NULL,
  [DeleteInfo] NVARCHAR(62) NULL,
  [SynchWriteDate] DATETIME NULL,
  [PdbXml] NVARCHAR(MAX) NULL,
  CONSTRAINT [PK_FormTemplet] PRIMARY KEY ([TempletGUID])
);
GO

CREATE TABLE [dbo].[FormUpdate] (
  [EntryGUID] NVARCHAR(20) NOT NULL,
  [FormGUID] NVARCHAR(20) NULL,
  [bIsSubform] TINYINT NULL,
  [DateModified] DATETIME NULL,
  [UserGUID] NVARCHAR(20) NULL,
  [UserRevision] INT NULL,
  [PDBRevision] INT NULL,
  [Description] NVARCHAR(200) NULL,
  [bPostToWeb] TINYINT NULL,
  [SynchWriteDate] DATETIME NULL,
  [StatFlg] INT NULL,
  [bLocked] TINYINT NULL,
  [LockInfo] NVARCHAR(MAX) NULL,
  CONSTRAINT [PK_FormUpdate] PRIMARY KEY ([EntryGUID])
);
GO

CREATE TABLE [dbo].[IconInfo] (
  [IconGUID] NVARCHAR(20) NOT NULL,
  [Name] NVARCHAR(80) NULL,
  [Icon] VARBINARY(MAX) NULL,
  [DateModified] DATETIME NULL,
  [SynchWriteDate] DATETIME NULL,
  CONSTRAINT [PK_IconInfo] PRIMARY KEY ([IconGUID])
);
GO

CREATE TABLE [dbo].[JobAttribute] (
  [JobGUID] NVARCHAR(20) NOT NULL,
  [Name] NVARCHAR(100) NOT NULL,
  [FpVal] FLOAT NULL,
  [DateModified] DATETIME NULL,
  [SynchWriteDate] DATETIME NULL,
  [Type] INT NULL,
  [LastModBy] NVARCHAR(20) NULL,
  [StrVal] NVARCHAR(MAX) NULL,
  CONSTRAINT [PK_JobAttribute] PRIMARY KEY ([JobGUID], [Name])
);
GO

CREATE TABLE [dbo].[JobUserAccount] (
  [JobGUID] NVARCHAR(20) NOT NULL,
  [UserGUID] NVARCHAR(20) NOT NULL,
  [DateCreated] DATETIME NULL,
  [DateModified] DATETIME NULL,
  [bIsDel] INT NULL,
  [DeleteInfo] NVARCHAR(62) NULL,
  [AddingUserGUID] NVARCHAR(20) NULL,
  [LastModBy] NVARCHAR(20) NULL,
  [SynchWriteDate] DATETIME NULL,
  [StatFlg] INT NULL,
  [bLocked] TINYINT NULL,
  [LockInfo] NVARCHAR(MAX) NULL,
  CONSTRAINT [PK_JobUserAccount] PRIMARY KEY ([JobGUID], [UserGUID])
);
GO

CREATE TABLE [dbo].[Manufacturer] (
  [ManufGUID] NVARCHAR(20) NOT NULL,
  [ManufName] NVARCHAR(80) NULL,
  [DateModified] DATETIME NULL,
  [DateCreated] DATETIME NULL,
  [DateSynch] DATETIME NULL,
  [bIsDel] INT NULL,
  [DeleteInfo] NVARCHAR(62) NULL,
  [SynchWriteDate] DATETIME NULL,
  [StatFlg] INT NULL,
  [bLocked] TINYINT NULL,
  [LockInfo] NVARCHAR(MAX) NULL,
  CONSTRAINT [PK_Manufacturer] PRIMARY KEY ([ManufGUID])
);
GO

CREATE TABLE [dbo].[Model_Data] (
  [ModelGuid] NVARCHAR(20) NOT NULL,
  [ManufacturerGUID] NVARCHAR(20) NULL,
  [SerialNo] NVARCHAR(80) NULL,
  [Model] NVARCHAR(80) NULL,
  [CalibrationPeriod] INT NULL,
  [CalibrationDate] DATETIME NULL,
  [CalibrationDueDate] DATETIME NULL,
  [DateModified] DATETIME NULL,
  [DateCreated] DATETIME NULL,
  [DateSynch] DATETIME NULL,
  [bIsDel] INT NULL,
  [DeleteInfo] NVARCHAR(62) NULL,
  [Type] INT NULL,
  [Description] NVARCHAR(80) NULL,
  [RegionGuid] NVARCHAR(20) NULL,
  [RegionDate] DATETIME NULL,
  [EqType] NVARCHAR(50) NULL,
  [UsrInt1] INT NULL,
  [UsrInt2] INT NULL,
  [UsrInt3] INT NULL,
  [UsrInt4] INT NULL,
  [UsrInt5] INT NULL,
  [UsrInt6] INT NULL,
  [UsrInt7] INT NULL,
  [UsrInt8] INT NULL,
  [UsrInt9] INT NULL,
  [UsrInt10] INT NULL,
  [UsrInt11] INT NULL,
  [UsrInt12] INT NULL,
  [UsrInt13] INT NULL,
  [UsrInt14] INT NULL,
  [UsrInt15] INT NULL,
  [UsrInt16] INT NULL,
  [UsrInt17] INT NULL,
  [UsrInt18] INT NULL,
  [UsrInt19] INT NULL,
  [UsrInt20] INT NULL,
  [UsrInt21] INT NULL,
  [UsrInt22] INT NULL,
  [UsrInt23] INT NULL,
  [UsrInt24] INT NULL,
  [UsrInt25] INT NULL,
  [UsrFloat1] FLOAT NULL,
  [UsrFloat2] FLOAT NULL,
  [UsrFloat3] FLOAT NULL,
  [UsrFloat4] FLOAT NULL,
  [UsrFloat5] FLOAT NULL,
  [UsrFloat6] FLOAT NULL,
  [UsrFloat7] FLOAT NULL,
  [UsrFloat8] FLOAT NULL,
  [UsrFloat9] FLOAT NULL,
  [UsrFloat10] FLOAT NULL,
  [UsrFloat11] FLOAT NULL,
  [UsrFloat12] FLOAT NULL,
  [UsrFloat13] FLOAT NULL,
  [UsrFloat14] FLOAT NULL,
  [UsrFloat15] FLOAT NULL,
  [UsrFloat16] FLOAT NULL,
  [UsrFloat17] FLOAT NULL,
  [UsrFloat18] FLOAT NULL,
  [UsrFloat19] FLOAT NULL,
  [UsrFloat20] FLOAT NULL,
  [UsrFloat21] FLOAT NULL,
  [UsrFloat22] FLOAT NULL,
  [UsrFloat23] FLOAT NULL,
  [UsrFloat24] FLOAT NULL,
  [UsrFloat25] FLOAT NULL,
  [UsrString1] NVARCHAR(255) NULL,
  [UsrString2] NVARCHAR(255) NULL,
  [UsrString3] NVARCHAR(255) NULL,
  [UsrString4] NVARCHAR(255) NULL,
  [UsrString5] NVARCHAR(255) NULL,
  [UsrString6] NVARCHAR(255) NULL,
  [UsrString7] NVARCHAR(255) NULL,
  [UsrString8] NVARCHAR(255) NULL,
  [UsrString9] NVARCHAR(255) NULL,
  [UsrString10] NVARCHAR(255) NULL,
  [UsrString11] NVARCHAR(255) NULL,
  [UsrString12] NVARCHAR(255) NULL,
  [UsrString13] NVARCHAR(255) NULL,
  [UsrString14] NVARCHAR(255) NULL,
  [UsrString15] NVARCHAR(255) NULL,
  [UsrString16] NVARCHAR(255) NULL,
  [UsrString17] NVARCHAR(255) NULL,
  [UsrString18] NVARCHAR(255) NULL,
  [UsrString19] NVARCHAR(255) NULL,
  [UsrString20] NVARCHAR(255) NULL,
  [UsrString21] NVARCHAR(255) NULL,
  [UsrString22] NVARCHAR(255) NULL,
  [UsrString23] NVARCHAR(255) NULL,
  [UsrString24] NVARCHAR(255) NULL,
  [UsrString25] NVARCHAR(255) NULL,
  [UsrDate1] DATETIME NULL,
  [UsrDate2] DATETIME NULL,
  [UsrDate3] DATETIME NULL,
  [UsrDate4] DATETIME NULL,
  [UsrDate5] DATETIME NULL,
  [UsrDate6] DATETIME NULL,
  [UsrDate7] DATETIME NULL,
  [UsrDate8] DATETIME NULL,
  [UsrDate9] DATETIME NULL,
  [UsrDate10] DATETIME NULL,
  [SynchWriteDate] DATETIME NULL,
  [StatFlg] INT NULL,
  [bLocked] TINYINT NULL,
  [UsrXML] XML NULL,
  [LockInfo] NVARCHAR(MAX) NULL,
  CONSTRAINT [PK_Model_Data] PRIMARY KEY ([ModelGuid])
);
GO

CREATE TABLE [dbo].[ModHistory] (
  [UserGuid] NVARCHAR(20) NOT NULL,
  [ItemGuid] NVARCHAR(20) NOT NULL,
  [eItemType] INT NOT NULL,
  [eModType] INT NOT NULL,
  [ModTimestamp] DATETIME NULL,
  [FirstModified] DATETIME NULL,
  [ModCount] INT NULL,
  [Details] NVARCHAR(MAX) NULL,
  CONSTRAINT [PK_ModHistory] PRIMARY KEY ([UserGuid], [ItemGuid], [eItemType], [eModType])
);
GO

CREATE TABLE [dbo].[ModUser] (
  [UserGUID] NVARCHAR(20) NOT NULL,
  [UserName] NVARCHAR(80) NULL,
  [FullName] NVARCHAR(160) NULL,
  [Description] NVARCHAR(160) NULL,
  [Passwrd] NVARCHAR(120) NULL,
  [Privilege] INT NULL,
  [bUserMustChange] INT NULL,
  [bUserCannotChange] INT NULL,
  [bAccountDisabled] INT NULL,
  [DateModified] DATETIME NULL,
  [DateCreated] DATETIME NULL,
  [DateSynch] DATETIME NULL,
  [bIsDel] INT NULL,
  [DeleteInfo] NVARCHAR(62) NULL,
  [RegionGuid] NVARCHAR(20) NULL,
  [RegionDate] DATETIME NULL,
  [PhoneNo] NVARCHAR(MAX) NULL,
  [Email] NVARCHAR(MAX) NULL,
  [CustomInfo1] NVARCHAR(MAX) NULL,
  [CustomInfo2] NVARCHAR(MAX) NULL,
  [CustomInfo3] NVARCHAR(MAX) NULL,
  [LastModBy] NVARCHAR(20) NULL,
  [CreatorGuid] NVARCHAR(20) NULL,
  [PswdChngDate] DATETIME NULL,
  [PrevPasswrd1] NVARCHAR(120) NULL,
  [PrevPasswrd2] NVARCHAR(120) NULL,
  [PrevPasswrd3] NVARCHAR(120) NULL,
  [PrevPasswrd4] NVARCHAR(120) NULL,
  [FeatureMask] INT NULL,
  [SynchWriteDate] DATETIME NULL,
  [StatFlg] INT NULL,
  [bLocked] TINYINT NULL,
  [AdSid] NVARCHAR(200) NULL,
  [LockInfo] NVARCHAR(MAX) NULL,
  CONSTRAINT [PK_ModUser] PRIMARY KEY ([UserGUID])
);
GO

CREATE TABLE [dbo].[PdbAddrHeader] (
  [CompanyGUID] NVARCHAR(20) NOT NULL,
  [CType] INT NULL,
  [Name] NVARCHAR(255) NULL,
  [DateModified] DATETIME NULL,
  [DateCreated] DATETIME NULL,
  [DateSynch] DATETIME NULL,
  [bIsDel] INT NULL,
  [DeleteInfo] NVARCHAR(62) NULL,
  [bImported] TINYINT NULL,
  [DefaultOrderBy] NVARCHAR(MAX) NULL,
  [HdrNeutralId] NVARCHAR(50) NULL,
  [LastModBy] NVARCHAR(20) NULL,
  [CreatorGuid] NVARCHAR(20) NULL,
  [SynchWriteDate] DATETIME NULL,
  [StatFlg] INT NULL,
  [bLocked] TINYINT NULL,
  [LockInfo] NVARCHAR(MAX) NULL,
  CONSTRAINT [PK_PdbAddrHeader] PRIMARY KEY ([CompanyGUID])
);
GO

CREATE TABLE [dbo].[PdbAddrHeaderArchive] (
  [CompanyGUID] NVARCHAR(20) NOT NULL,
  [DateModified] DATETIME NOT NULL,
  [CType] INT NULL,
  [Name] NVARCHAR(255) NULL,
  [DateCreated] DATETIME NULL,
  [DateSynch] DATETIME NULL,
  [bIsDel] INT NULL,
  [DeleteInfo] NVARCHAR(62) NULL,
  [bImported] TINYINT NULL,
  [DefaultOrderBy] NVARCHAR(MAX) NULL,
  [HdrNeutralId] NVARCHAR(50) NULL,
  [LastModBy] NVARCHAR(20) NULL,
  [CreatorGuid] NVARCHAR(20) NULL,
  [SynchWriteDate] DATETIME NULL,
  [StatFlg] INT NULL,
  [bLocked] TINYINT NULL,
  [DateArchived] DATETIME NULL,
  [LockInfo] NVARCHAR(MAX) NULL,
  CONSTRAINT [PK_PdbAddrHeaderArchive] PRIMARY KEY ([CompanyGUID], [DateModified])
);
GO

CREATE TABLE [dbo].[PdbAddrInfo] (
  [AddrGUID] NVARCHAR(20) NOT NULL,
  [CompanyGUID] NVARCHAR(20) NULL,
  [Type] INT NULL,
  [AddrLn1] NVARCHAR(255) NULL,
  [AddrLn2] NVARCHAR(255) NULL,
  [City] NVARCHAR(255) NULL,
  [State] NVARCHAR(255) NULL,
  [Country] NVARCHAR(255) NULL,
  [Zip] NVARCHAR(255) NULL,
  [bIsMailingAddr] INT NULL,
  [FirstName] NVARCHAR(255) NULL,
  [LastName] NVARCHAR(255) NULL,
  [MailCode] NVARCHAR(255) NULL,
  [Phone] NVARCHAR(255) NULL,
  [PhoneExt] NVARCHAR(255) NULL,
  [Fax] NVARCHAR(255) NULL,
  [FaxExt] NVARCHAR(255) NULL,
  [Email] NVARCHAR(255) NULL,
  [DateModified] DATETIME NULL,
  [DateCreated] DATETIME NULL,
  [DateSynch] DATETIME NULL,
  [bIsDel] INT NULL,
  [DeleteInfo] NVARCHAR(62) NULL,
  [bImported] TINYINT NULL,
  [WebUser] NVARCHAR(255) NULL,
  [WebPass] NVARCHAR(255) NULL,
  [WebPriv] INT NULL,
  [Mobile] NVARCHAR(255) NULL,
  [RegionGuid] NVARCHAR(20) NULL,
  [RegionDate] DATETIME NULL,
  [AddrNeutralId] NVARCHAR(255) NULL,
  [LastModBy] NVARCHAR(20) NULL,
  [CreatorGuid] NVARCHAR(20) NULL,
  [SynchWriteDate] DATETIME NULL,
  [StatFlg] INT NULL,
  [bLocked] TINYINT NULL,
  [Notes] NVARCHAR(MAX) NULL,
  [LockInfo] NVARCHAR(MAX) NULL,
  CONSTRAINT [PK_PdbAddrInfo] PRIMARY KEY ([AddrGUID])
);
GO

CREATE TABLE [dbo].[PdbAddrInfoArchive] (
  [AddrGUID] NVARCHAR(20) NOT NULL,
  [DateModified] DATETIME NOT NULL,
  [CompanyGUID] NVARCHAR(20) NULL,
  [Type] INT NULL,
  [AddrLn1] NVARCHAR(255) NULL,
  [AddrLn2] NVARCHAR(255) NULL,
  [City] NVARCHAR(255) NULL,
  [State] NVARCHAR(255) NULL,
  [Country] NVARCHAR(255) NULL,
  [Zip] NVARCHAR(255) NULL,
  [bIsMailingAddr] INT NULL,
  [FirstName] NVARCHAR(255) NULL,
  [LastName] NVARCHAR(255) NULL,
  [MailCode] NVARCHAR(255) NULL,
  [Phone] NVARCHAR(255) NULL,
  [PhoneExt] NVARCHAR(255) NULL,
  [Fax] NVARCHAR(255) NULL,
  [FaxExt] NVARCHAR(255) NULL,
  [Email] NVARCHAR(255) NULL,
  [DateCreated] DATETIME NULL,
  [DateSynch] DATETIME NULL,
  [bIsDel] INT NULL,
  [DeleteInfo] NVARCHAR(62) NULL,
  [bImported] TINYINT NULL,
  [WebUser] NVARCHAR(255) NULL,
  [WebPass] NVARCHAR(255) NULL,
  [WebPriv] INT NULL,
  [Mobile] NVARCHAR(255) NULL,
  [RegionGuid] NVARCHAR(20) NULL,
  [RegionDate] DATETIME NULL,
  [AddrNeutralId] NVARCHAR(255) NULL,
  [LastModBy] NVARCHAR(20) NULL,
  [CreatorGuid] NVARCHAR(20) NULL,
  [SynchWriteDate] DATETIME NULL,
  [StatFlg] INT NULL,
  [bLocked] TINYINT NULL,
  [DateArchived] DATETIME NULL,
  [Notes] NVARCHAR(MAX) NULL,
  [LockInfo] NVARCHAR(MAX) NULL,
  CONSTRAINT [PK_PdbAddrInfoArchive] PRIMARY KEY ([AddrGUID], [DateModified])
);
GO

CREATE TABLE [dbo].[PdbCategory] (
  [CategoryGUID] NVARCHAR(20) NOT NULL,
  [Name] NVARCHAR(80) NULL,
  [UserNum0] INT NULL,
  [UserNum1] INT NULL,
  [UserNum2] INT NULL,
  [UserStr0] NVARCHAR(80) NULL,
  [UserStr1] NVARCHAR(80) NULL,
  [UserStr2] NVARCHAR(80) NULL,
  [bIsDel] INT NULL,
  [DeleteInfo] NVARCHAR(62) NULL,
  [DateModified] DATETIME NULL,
  [DateCreated] DATETIME NULL,
  [SynchWriteDate] DATETIME NULL,
  [StatFlg] INT NULL,
  [bLocked] TINYINT NULL,
  [LockInfo] NVARCHAR(MAX) NULL,
  CONSTRAINT [PK_PdbCategory] PRIMARY KEY ([CategoryGUID])
);
GO

CREATE TABLE [dbo].[PdbCompliance] (
  [ComplianceGUID] NVARCHAR(20) NOT NULL,
  [RelayGUID] NVARCHAR(20) NULL,
  [CategoryGUID] NVARCHAR(20) NULL,
  [SubCategoryGUID] NVARCHAR(20) NULL,
  [eMaintenancePeriodType] INT NULL,
  [bMaintenanceAbs] TINYINT NULL,
  [MaintenanceInterval] INT NULL,
  [eComplianceType] INT NULL,
  [Risk] INT NULL,
  [UserNum0] INT NULL,
  [UserNum1] INT NULL,
  [UserNum2] INT NULL,
  [UserNum3] INT NULL,
  [UserNum4] INT NULL,
  [UserStr0] NVARCHAR(80) NULL,
  [UserStr1] NVARCHAR(80) NULL,
  [UserStr2] NVARCHAR(80) NULL,
  [UserStr3] NVARCHAR(80) NULL,
  [UserStr4] NVARCHAR(80) NULL,
  [UserStr5] NVARCHAR(80) NULL,
  [bIsDel] INT NULL,
  [DeleteInfo] NVARCHAR(62) NULL,
  [DateModified] DATETIME NULL,
  [DateCreated] DATETIME NULL,
  [SynchWriteDate] DATETIME NULL,
  [StatFlg] INT NULL,
  [bLocked] TINYINT NULL,
  [LockInfo] NVARCHAR(MAX) NULL,
  CONSTRAINT [PK_PdbCompliance] PRIMARY KEY ([ComplianceGUID])
);
GO

CREATE TABLE [dbo].[PdbConfig] (
  [Name] NVARCHAR(255) NOT NULL,
  [ConfigValue] NVARCHAR(MAX) NULL,
  [DateModified] DATETIME NULL,
  [SynchWriteDate] DATETIME NULL,
  CONSTRAINT [PK_PdbConfig] PRIMARY KEY ([Name])
);
GO

CREATE TABLE [dbo].[PdbConfig_Local] (
  [Name] NVARCHAR(255) NOT NULL,
  [ConfigValue] NVARCHAR(MAX) NULL,
  CONSTRAINT [PK_PdbConfig_Local] PRIMARY KEY ([Name])
);
GO

CREATE TABLE [dbo].[PdbExtDoc] (
  [ExtDocGUID] NVARCHAR(20) NOT NULL,
  [FileName] NVARCHAR(100) NULL,
  [Misc0] NVARCHAR(100) NULL,
  [Misc1] NVARCHAR(100) NULL,
  [Misc2] NVARCHAR(100) NULL,
  [Misc3] NVARCHAR(100) NULL,
  [DateModified] DATETIME NULL,
  [DateCreated] DATETIME NULL,
  [DateSynch] DATETIME NULL,
  [bIsDel] INT NULL,
  [DeleteInfo] NVARCHAR(62) NULL,
  [LastModBy] NVARCHAR(20) NULL,
  [CreatorGuid] NVARCHAR(20) NULL,
  [ItemGUID] NVARCHAR(20) NULL,
  [DocType] INT NULL,
  [SynchWriteDate] DATETIME NULL,
  [StatFlg] INT NULL,
  [bLocked] TINYINT NULL,
  [eStorageBehavior] INT NULL,
  [StoragePath] NVARCHAR(100) NULL,
  [ExtDoc] VARBINARY(MAX) NULL,
  [LockInfo] NVARCHAR(MAX) NULL,
  CONSTRAINT [PK_PdbExtDoc] PRIMARY KEY ([ExtDocGUID])
);
GO

CREATE TABLE [dbo].[PdbExtDocArchive] (
  [ExtDocGUID] NVARCHAR(20) NOT NULL,
  [DateModified] DATETIME NOT NULL,
  [FileName] NVARCHAR(100) NULL,
  [Misc0] NVARCHAR(100) NULL,
  [Misc1] NVARCHAR(100) NULL,
  [Misc2] NVARCHAR(100) NULL,
  [Misc3] NVARCHAR(100) NULL,
  [DateCreated] DATETIME NULL,
  [DateSynch] DATETIME NULL,
  [bIsDel] INT NULL,
  [DeleteInfo] NVARCHAR(62) NULL,
  [LastModBy] NVARCHAR(20) NULL,
  [CreatorGuid] NVARCHAR(20) NULL,
  [ItemGUID] NVARCHAR(20) NULL,
  [DocType] INT NULL,
  [DateArchived] DATETIME NULL,
  [SynchWriteDate] DATETIME NULL,
  [StatFlg] INT NULL,
  [bLocked] TINYINT NULL,
  [ExtDoc] VARBINARY(MAX) NULL,
  [LockInfo] NVARCHAR(MAX) NULL,
  CONSTRAINT [PK_PdbExtDocArchive] PRIMARY KEY ([ExtDocGUID], [DateModified])
);
GO

CREATE TABLE [dbo].[PdbFormArchive] (
  [ArchivedDeviceGuid] NVARCHAR(20) NOT NULL,
  [OrigDeviceGuid] NVARCHAR(20) NULL,
  [TemplateCrc] INT NULL,
  [DateCreated] DATETIME NULL,
  [DateSynch] DATETIME NULL,
  [SynchWriteDate] DATETIME NULL,
  [StatFlg] INT NULL,
  [bLocked] TINYINT NULL,
  [TemplateDefinition] VARBINARY(MAX) NULL,
  [LockInfo] NVARCHAR(MAX) NULL,
  CONSTRAINT [PK_PdbFormArchive] PRIMARY KEY ([ArchivedDeviceGuid])
);
GO

CREATE TABLE [dbo].[PdbJob] (
  [JobGUID] NVARCHAR(20) NOT NULL,
  [JobNumber] NVARCHAR(80) NULL,
  [MgrUserGUID] NVARCHAR(20) NULL,
  [CreatorUserGUID] NVARCHAR(20) NULL,
  [DateCreated] DATETIME NULL,
  [DateModified] DATETIME NULL,
  [DateRetrieved] DATETIME NULL,
  [TempCorrection] INT NULL,
  [CustCompanyGUID] NVARCHAR(20) NULL,
  [CustAddrGUID] NVARCHAR(20) NULL,
  [UserCompanyGUID] NVARCHAR(20) NULL,
  [UserAddrGUID] NVARCHAR(20) NULL,
  [EqmtAddrGUID] NVARCHAR(20) NULL,
  [Info1] NVARCHAR(255) NULL,
  [Info2] NVARCHAR(255) NULL,
  [Info3] NVARCHAR(255) NULL,
  [Info4] NVARCHAR(255) NULL,
  [Info5] NVARCHAR(255) NULL,
  [Info6] NVARCHAR(255) NULL,
  [Info7] NVARCHAR(255) NULL,
  [Info8] NVARCHAR(255) NULL,
  [bInvoiceComplete] INT NULL,
  [bReportsSent] INT NULL,
  [DateSynch] DATETIME NULL,
  [bIsDel] INT NULL,
  [DeleteInfo] NVARCHAR(62) NULL,
  [bComplete] TINYINT NULL,
  [bAllowWeb] TINYINT NULL,
  [RegionGuid] NVARCHAR(20) NULL,
  [RegionDate] DATETIME NULL,
  [TargetStartDate] DATETIME NULL,
  [DueDate] DATETIME NULL,
  [LastTouched] DATETIME NULL,
  [bInterExtDoc] TINYINT NULL,
  [LastModBy] NVARCHAR(20) NULL,
  [CreatorGuid] NVARCHAR(20) NULL,
  [WhoCompGuid] NVARCHAR(20) NULL,
  [CompletedDate] DATETIME NULL,
  [SynchWriteDate] DATETIME NULL,
  [StatFlg] INT NULL,
  [bLocked] TINYINT NULL,
  [Description] NVARCHAR(MAX) NULL,
  [Info9] NVARCHAR(MAX) NULL,
  [Info10] NVARCHAR(MAX) NULL,
  [ArchiveLocation] NVARCHAR(MAX) NULL,
  [LockInfo] NVARCHAR(MAX) NULL,
  CONSTRAINT [PK_PdbJob] PRIMARY KEY ([JobGUID])
);
GO

CREATE TABLE [dbo].[PdbJob_Print_Order] (
  [JobGUID] NVARCHAR(20) NOT NULL,
  [DateModified] DATETIME NULL,
  [bNumberPages] TINYINT NULL,
  [bIncludePageCount] TINYINT NULL,
  [SqlSortStr] NVARCHAR(MAX) NULL,
  [bHoldNumPgs] TINYINT NULL,
  [SynchWriteDate] DATETIME NULL,
  CONSTRAINT [PK_PdbJob_Print_Order] PRIMARY KEY ([JobGUID])
);
GO

CREATE TABLE [dbo].[PdbJobArchive] (
  [JobGUID] NVARCHAR(20) NOT NULL,
  [DateModified] DATETIME NOT NULL,
  [JobNumber] NVARCHAR(80) NULL,
  [MgrUserGUID] NVARCHAR(20) NULL,
  [CreatorUserGUID] NVARCHAR(20) NULL,
  [DateCreated] DATETIME NULL,
  [DateRetrieved] DATETIME NULL,
  [TempCorrection] INT NULL,
  [CustCompanyGUID] NVARCHAR(20) NULL,
  [CustAddrGUID] NVARCHAR(20) NULL,
  [UserCompanyGUID] NVARCHAR(20) NULL,
  [UserAddrGUID] NVARCHAR(20) NULL,
  [EqmtAddrGUID] NVARCHAR(20) NULL,
  [Info1] NVARCHAR(255) NULL,
  [Info2] NVARCHAR(255) NULL,
  [Info3] NVARCHAR(255) NULL,
  [Info4] NVARCHAR(255) NULL,
  [Info5] NVARCHAR(255) NULL,
  [Info6] NVARCHAR(255) NULL,
  [Info7] NVARCHAR(255) NULL,
  [Info8] NVARCHAR(255) NULL,
  [bInvoiceComplete] INT NULL,
  [bReportsSent] INT NULL,
  [DateSynch] DATETIME NULL,
  [bIsDel] INT NULL,
  [DeleteInfo] NVARCHAR(62) NULL,
  [bComplete] TINYINT NULL,
  [bAllowWeb] TINYINT NULL,
  [RegionGuid] NVARCHAR(20) NULL,
  [RegionDate] DATETIME NULL,
  [TargetStartDate] DATETIME NULL,
  [DueDate] DATETIME NULL,
  [LastTouched] DATETIME NULL,
  [bInterExtDoc] TINYINT NULL,
  [LastModBy] NVARCHAR(20) NULL,
  [CreatorGuid] NVARCHAR(20) NULL,
  [WhoCompGuid] NVARCHAR(20) NULL,
  [DateArchived] DATETIME NULL,
  [CompletedDate] DATETIME NULL,
  [SynchWriteDate] DATETIME NULL,
  [StatFlg] INT NULL,
  [bLocked] TINYINT NULL,
  [Description] NVARCHAR(MAX) NULL,
  [Info9] NVARCHAR(MAX) NULL,
  [Info10] NVARCHAR(MAX) NULL,
  [ArchiveLocation] NVARCHAR(MAX) NULL,
  [LockInfo] NVARCHAR(MAX) NULL,
  CONSTRAINT [PK_PdbJobArchive] PRIMARY KEY ([JobGUID], [DateModified])
);
GO

CREATE TABLE [dbo].[PdbJobEquipment] (
  [JobGUID] NVARCHAR(20) NOT NULL,
  [RelayGUID] NVARCHAR(20) NOT NULL,
  [DateCreated] DATETIME NULL,
  [DateModified] DATETIME NULL,
  [DateSynch] DATETIME NULL,
  [bIsDel] INT NULL,
  [DeleteInfo] NVARCHAR(62) NULL,
  [AddingUserGUID] NVARCHAR(20) NULL,
  [LastModBy] NVARCHAR(20) NULL,
  [SynchWriteDate] DATETIME NULL,
  [StatFlg] INT NULL,
  [bLocked] TINYINT NULL,
  [TreeOrder] INT NULL,
  [LockInfo] NVARCHAR(MAX) NULL,
  CONSTRAINT [PK_PdbJobEquipment] PRIMARY KEY ([JobGUID], [RelayGUID])
);
GO

CREATE TABLE [dbo].[PdbJobInfo] (
  [JobGUID] NVARCHAR(20) NOT NULL,
  [Variable] NVARCHAR(50) NOT NULL,
  [StrVal] NVARCHAR(255) NULL,
  [bCleared] INT NULL,
  [DateModified] DATETIME NULL,
  [SynchWriteDate] DATETIME NULL,
  CONSTRAINT [PK_PdbJobInfo] PRIMARY KEY ([JobGUID], [Variable])
);
GO

CREATE TABLE [dbo].[PdbRegions] (
  [RegionGUID] NVARCHAR(20) NOT NULL,
  [RegionDescrip] NVARCHAR(100) NULL,
  [DateModified] DATETIME NULL,
  [DateCreated] DATETIME NULL,
  [DateSynch] DATETIME NULL,
  [bIsActive] INT NULL,
  [bIsDel] INT NULL,
  [DeleteInfo] NVARCHAR(62) NULL,
  [SynchWriteDate] DATETIME NULL,
  CONSTRAINT [PK_PdbRegions] PRIMARY KEY ([RegionGUID])
);
GO

CREATE TABLE [dbo].[PdbResultCompliance] (
  [ResultComplianceGUID] NVARCHAR(20) NOT NULL,
  [ResultsGUID] NVARCHAR(20) NULL,
  [CategoryGUID] NVARCHAR(20) NULL,
  [SubCategoryGUID] NVARCHAR(20) NULL,
  [UserNum0] INT NULL,
  [UserNum1] INT NULL,
  [UserNum2] INT NULL,
  [UserStr0] NVARCHAR(80) NULL,
  [UserStr1] NVARCHAR(80) NULL,
  [UserStr2] NVARCHAR(80) NULL,
  [bIsDel] INT NULL,
  [DeleteInfo] NVARCHAR(62) NULL,
  [DateModified] DATETIME NULL,
  [DateCreated] DATETIME NULL,
  [SynchWriteDate] DATETIME NULL,
  [StatFlg] INT NULL,
  [bLocked] TINYINT NULL,
  [LockInfo] NVARCHAR(MAX) NULL,
  CONSTRAINT [PK_PdbResultCompliance] PRIMARY KEY ([ResultComplianceGUID])
);
GO

CREATE TABLE [dbo].[PdbSmartField] (
  [SfTag] NVARCHAR(20) NOT NULL,
  [SfDescr] NVARCHAR(40) NULL,
  [DateModified] DATETIME NULL,
  [DepDescr] NVARCHAR(255) NULL,
  [bIsDel] TINYINT NULL,
  [DeleteInfo] NVARCHAR(62) NULL,
  [bList] TINYINT NULL,
  CONSTRAINT [PK_PdbSmartField] PRIMARY KEY ([SfTag])
);
GO

CREATE TABLE [dbo].[PdbSmartFieldDep] (
  [DepId] INT NOT NULL,
  [SfTag] NVARCHAR(20) NOT NULL,
  [DepValues] NVARCHAR(MAX) NOT NULL,
  CONSTRAINT [PK_PdbSmartFieldDep] PRIMARY KEY ([DepId], [SfTag], [DepValues])
);
GO

CREATE TABLE [dbo].[PdbSmartValuesDbl] (
  [DepId] INT NOT NULL,
  [dValue] FLOAT NOT NULL,
  [RepCount] INT NULL,
  [RepCountLastSync] INT NULL,
  [bIsDel] TINYINT NULL,
  CONSTRAINT [PK_PdbSmartValuesDbl] PRIMARY KEY ([DepId], [dValue])
);
GO

CREATE TABLE [dbo].[PdbSmartValuesStr] (
  [DepId] INT NOT NULL,
  [StrValue] NVARCHAR(80) NOT NULL,
  [DateModified] DATETIME NULL,
  [bIsDel] TINYINT NULL,
  CONSTRAINT [PK_PdbSmartValuesStr] PRIMARY KEY ([DepId], [StrValue])
);
GO

CREATE TABLE [dbo].[PdbSubCategory] (
  [SubCategoryGUID] NVARCHAR(20) NOT NULL,
  [CategoryGUID] NVARCHAR(20) NULL,
  [Name] NVARCHAR(80) NULL,
  [UserNum0] INT NULL,
  [UserNum1] INT NULL,
  [UserNum2] INT NULL,
  [UserStr0] NVARCHAR(80) NULL,
  [UserStr1] NVARCHAR(80) NULL,
  [UserStr2] NVARCHAR(80) NULL,
  [bIsDel] INT NULL,
  [DeleteInfo] NVARCHAR(62) NULL,
  [MaintenanceInterval] INT NULL,
  [Risk] INT NULL,
  [eMaintenancePeriodType] INT NULL,
  [bMaintenanceAbs] TINYINT NULL,
  [DateModified] DATETIME NULL,
  [DateCreated] DATETIME NULL,
  [SynchWriteDate] DATETIME NULL,
  [StatFlg] INT NULL,
  [bLocked] TINYINT NULL,
  [LockInfo] NVARCHAR(MAX) NULL,
  CONSTRAINT [PK_PdbSubCategory] PRIMARY KEY ([SubCategoryGUID])
);
GO

CREATE TABLE [dbo].[PdbSynchTrack] (
  [SynchGUID] NVARCHAR(20) NOT NULL,
  [RegionGUID] NVARCHAR(20) NOT NULL,
  [Date] DATETIME NULL,
  [EndDate] DATETIME NULL,
  [UserGUID] NVARCHAR(20) NULL,
  CONSTRAINT [PK_PdbSynchTrack] PRIMARY KEY ([SynchGUID], [RegionGUID])
);
GO

CREATE TABLE [dbo].[PdbTemplate] (
  [TemplateGUID] NVARCHAR(20) NOT NULL,
  [Name] NVARCHAR(75) NULL,
  [DateModified] DATETIME NULL,
  [DateCreated] DATETIME NULL,
  [DateSynch] DATETIME NULL,
  [bIsDel] INT NULL,
  [DeleteInfo] NVARCHAR(62) NULL,
  [bIsRetired] TINYINT NULL,
  [bOptimaForm] TINYINT NULL,
  [bSuggestUpdate] TINYINT NULL,
  [LastModBy] NVARCHAR(20) NULL,
  [CreatorGuid] NVARCHAR(20) NULL,
  [SynchWriteDate] DATETIME NULL,
  [StatFlg] INT NULL,
  [bLocked] TINYINT NULL,
  [TemplateFamily] NVARCHAR(75) NULL,
  [TemplateManu] NVARCHAR(75) NULL,
  [bIsLocalForm] INT NULL,
  [Definition] VARBINARY(MAX) NULL,
  [TemplatesUsed] NVARCHAR(MAX) NULL,
  [ExternalTemplates] NVARCHAR(MAX) NULL,
  [LockInfo] NVARCHAR(MAX) NULL,
  CONSTRAINT [PK_PdbTemplate] PRIMARY KEY ([TemplateGUID])
);
GO

CREATE TABLE [dbo].[PdbTestStatus] (
  [TestStatusGUID] NVARCHAR(20) NOT NULL,
  [Name] NVARCHAR(35) NULL,
  [ePassFail] INT NULL,
  [UserNum0] INT NULL,
  [UserNum1] INT NULL,
  [UserNum2] INT NULL,
  [UserStr0] NVARCHAR(80) NULL,
  [UserStr1] NVARCHAR(80) NULL,
  [UserStr2] NVARCHAR(80) NULL,
  [bIsDel] INT NULL,
  [DeleteInfo] NVARCHAR(62) NULL,
  [DateModified] DATETIME NULL,
  [DateCreated] DATETIME NULL,
  [SynchWriteDate] DATETIME NULL,
  [StatFlg] INT NULL,
  [bLocked] TINYINT NULL,
  [LockInfo] NVARCHAR(MAX) NULL,
  CONSTRAINT [PK_PdbTestStatus] PRIMARY KEY ([TestStatusGUID])
);
GO

CREATE TABLE [dbo].[PdbTrendInfo] (
  [eItemType] INT NOT NULL,
  [ItemGUID] NVARCHAR(20) NOT NULL,
  [DateModified] DATETIME NULL,
  [DateCreated] DATETIME NULL,
  [DateSynch] DATETIME NULL,
  [bIsDel] INT NULL,
  [DeleteInfo] NVARCHAR(62) NULL,
  [LastModBy] NVARCHAR(20) NULL,
  [CreatorGuid] NVARCHAR(20) NULL,
  [SynchWriteDate] DATETIME NULL,
  [StatFlg] INT NULL,
  [bLocked] TINYINT NULL,
  [TrendCriteria] NVARCHAR(MAX) NULL,
  [LockInfo] NVARCHAR(MAX) NULL,
  CONSTRAINT [PK_PdbTrendInfo] PRIMARY KEY ([eItemType], [ItemGUID])
);
GO

CREATE TABLE [dbo].[PdbUserAccount] (
  [UserGUID] NVARCHAR(20) NOT NULL,
  [UserName] NVARCHAR(80) NULL,
  [FullName] NVARCHAR(160) NULL,
  [Description] NVARCHAR(160) NULL,
  [Passwrd] NVARCHAR(120) NULL,
  [Privilege] INT NULL,
  [bUserMustChange] INT NULL,
  [bUserCannotChange] INT NULL,
  [bAccountDisabled] INT NULL,
  [DateModified] DATETIME NULL,
  [DateCreated] DATETIME NULL,
  [DateSynch] DATETIME NULL,
  [bIsDel] INT NULL,
  [DeleteInfo] NVARCHAR(62) NULL,
  [RegionGuid] NVARCHAR(20) NULL,
  [RegionDate] DATETIME NULL,
  [PhoneNo] NVARCHAR(MAX) NULL,
  [Email] NVARCHAR(MAX) NULL,
  [CustomInfo1] NVARCHAR(MAX) NULL,
  [CustomInfo2] NVARCHAR(MAX) NULL,
  [CustomInfo3] NVARCHAR(MAX) NULL,
  [LastModBy] NVARCHAR(20) NULL,
  [CreatorGuid] NVARCHAR(20) NULL,
  [PswdChngDate] DATETIME NULL,
  [PrevPasswrd1] NVARCHAR(120) NULL,
  [PrevPasswrd2] NVARCHAR(120) NULL,
  [PrevPasswrd3] NVARCHAR(120) NULL,
  [PrevPasswrd4] NVARCHAR(120) NULL,
  [FeatureMask] INT NULL,
  [SynchWriteDate] DATETIME NULL,
  [StatFlg] INT NULL,
  [bLocked] TINYINT NULL,
  [AdSid] NVARCHAR(200) NULL,
  [SecurityInfoStr] NVARCHAR(MAX) NULL,
  [LockInfo] NVARCHAR(MAX) NULL,
  CONSTRAINT [PK_PdbUserAccount] PRIMARY KEY ([UserGUID])
);
GO

CREATE TABLE [dbo].[Relay] (
  [RelayGUID] NVARCHAR(20) NOT NULL,
  [RelayName] NVARCHAR(80) NULL,
  [AssetID] NVARCHAR(80) NULL,
  [BarcodeId] NVARCHAR(80) NULL,
  [DeviceGUID] NVARCHAR(20) NULL,
  [Org1] NVARCHAR(255) NULL,
  [Org2] NVARCHAR(255) NULL,
  [Org3] NVARCHAR(255) NULL,
  [Org4] NVARCHAR(255) NULL,
  [Org5] NVARCHAR(255) NULL,
  [Org6] NVARCHAR(255) NULL,
  [Org7] NVARCHAR(255) NULL,
  [Org8] NVARCHAR(255) NULL,
  [ModDate] DATETIME NULL,
  [CreateDate] DATETIME NULL,
  [LastTestDate] DATETIME NULL,
  [MaintPeriod] INT NULL,
  [Notes] NVARCHAR(80) NULL,
  [LastResultsGUID] NVARCHAR(20) NULL,
  [PrimaryGroup] NVARCHAR(16) NULL,
  [CustCompanyGUID] NVARCHAR(20) NULL,
  [CustAddrGUID] NVARCHAR(20) NULL,
  [UserCompanyGUID] NVARCHAR(20) NULL,
  [UserAddrGUID] NVARCHAR(20) NULL,
  [EqmtAddrGUID] NVARCHAR(20) NULL,
  [DateSynch] DATETIME NULL,
  [bIsDel] INT NULL,
  [DeleteInfo] NVARCHAR(62) NULL,
  [RegionGuid] NVARCHAR(20) NULL,
  [RegionDate] DATETIME NULL,
  [EqType] NVARCHAR(50) NULL,
  [LastModBy] NVARCHAR(20) NULL,
  [CreatorGuid] NVARCHAR(20) NULL,
  [ParentID] NVARCHAR(20) NULL,
  [OrderKey] INT NULL,
  [InstallDate] DATETIME NULL,
  [EqCatNERC] INT NULL,
  [EqCatFERC] INT NULL,
  [EqCat1] INT NULL,
  [EqCat2] INT NULL,
  [EqCat3] INT NULL,
  [EqCat4] INT NULL,
  [SynchWriteDate] DATETIME NULL,
  [StatFlg] INT NULL,
  [bLocked] TINYINT NULL,
  [BarcodeEx] NVARCHAR(MAX) NULL,
  [DrawingNumber] NVARCHAR(50) NULL,
  [GpsLat] FLOAT NULL,
  [GpsLong] FLOAT NULL,
  [FolderGUID] NVARCHAR(20) NULL,
  [OrderWeight] INT NULL,
  [RetiredDate] DATETIME NULL,
  [eServiceStatus] INT NULL,
  [LockInfo] NVARCHAR(MAX) NULL,
  CONSTRAINT [PK_Relay] PRIMARY KEY ([RelayGUID])
);
GO

CREATE TABLE [dbo].[Relay_Org] (
  [OrgLevel] INT NOT NULL,
  [Label] NVARCHAR(40) NULL,
  CONSTRAINT [PK_Relay_Org] PRIMARY KEY ([OrgLevel])
);
GO

CREATE TABLE [dbo].[Relay_Settings] (
  [RelayGUID] NVARCHAR(20) NOT NULL,
  [GroupName] NVARCHAR(40) NOT NULL,
  [SettingName] NVARCHAR(40) NOT NULL,
  [Comments] NVARCHAR(255) NULL,
  [GroupOrder] INT NULL,
  [SettingOrder] INT NULL,
  [EnumStrings] NVARCHAR(255) NULL,
  [TypeOfData] NVARCHAR(50) NULL,
  [MinValue] FLOAT NULL,
  [MaxValue] FLOAT NULL,
  [DoubleValue] FLOAT NULL,
  [StringValue] NVARCHAR(80) NULL,
  [bInitialized] INT NULL,
  CONSTRAINT [PK_Relay_Settings] PRIMARY KEY ([RelayGUID], [GroupName], [SettingName])
);
GO

CREATE TABLE [dbo].[RelayArchive] (
  [RelayGUID] NVARCHAR(20) NOT NULL,
  [ModDate] DATETIME NOT NULL,
  [RelayName] NVARCHAR(80) NULL,
  [AssetID] NVARCHAR(80) NULL,
  [BarcodeId] NVARCHAR(80) NULL,
  [DeviceGUID] NVARCHAR(20) NULL,
  [Org1] NVARCHAR(255) NULL,
  [Org2] NVARCHAR(255) NULL,
  [Org3] NVARCHAR(255) NULL,
  [Org4] NVARCHAR(255) NULL,
  [Org5] NVARCHAR(255) NULL,
  [Org6] NVARCHAR(255) NULL,
  [Org7] NVARCHAR(255) NULL,
  [Org8] NVARCHAR(255) NULL,
  [CreateDate] DATETIME NULL,
  [LastTestDate] DATETIME NULL,
  [MaintPeriod] INT NULL,
  [Notes] NVARCHAR(80) NULL,
  [LastResultsGUID] NVARCHAR(20) NULL,
  [PrimaryGroup] NVARCHAR(16) NULL,
  [CustCompanyGUID] NVARCHAR(20) NULL,
  [CustAddrGUID] NVARCHAR(20) NULL,
  [UserCompanyGUID] NVARCHAR(20) NULL,
  [UserAddrGUID] NVARCHAR(20) NULL,
  [EqmtAddrGUID] NVARCHAR(20) NULL,
  [DateSynch] DATETIME NULL,
  [bIsDel] INT NULL,
  [DeleteInfo] NVARCHAR(62) NULL,
  [RegionGuid] NVARCHAR(20) NULL,
  [RegionDate] DATETIME NULL,
  [EqType] NVARCHAR(50) NULL,
  [LastModBy] NVARCHAR(20) NULL,
  [CreatorGuid] NVARCHAR(20) NULL,
  [ParentID] NVARCHAR(20) NULL,
  [OrderKey] INT NULL,
  [InstallDate] DATETIME NULL,
  [EqCatNERC] INT NULL,
  [EqCatFERC] INT NULL,
  [EqCat1] INT NULL,
  [EqCat2] INT NULL,
  [EqCat3] INT NULL,
  [EqCat4] INT NULL,
  [SynchWriteDate] DATETIME NULL,
  [StatFlg] INT NULL,
  [bLocked] TINYINT NULL,
  [DateArchived] DATETIME NULL,
  [BarcodeEx] NVARCHAR(MAX) NULL,
  [DrawingNumber] NVARCHAR(50) NULL,
  [GpsLat] FLOAT NULL,
  [GpsLong] FLOAT NULL,
  [FolderGUID] NVARCHAR(20) NULL,
  [OrderWeight] INT NULL,
  [RetiredDate] DATETIME NULL,
  [eServiceStatus] INT NULL,
  [LockInfo] NVARCHAR(MAX) NULL,
  CONSTRAINT [PK_RelayArchive] PRIMARY KEY ([RelayGUID], [ModDate])
);
GO

CREATE TABLE [dbo].[RelayManufModel] (
  [RelayGUID] NVARCHAR(20) NOT NULL,
  [ManufData] NVARCHAR(80) NULL,
  [ModelData] NVARCHAR(80) NULL,
  [DateModified] DATETIME NULL,
  [UserGUID] NVARCHAR(80) NULL,
  [SynchWriteDate] DATETIME NULL,
  CONSTRAINT [PK_RelayManufModel] PRIMARY KEY ([RelayGUID])
);
GO

CREATE TABLE [dbo].[ResultAttribute] (
  [ResultsGUID] NVARCHAR(20) NOT NULL,
  [Name] NVARCHAR(100) NOT NULL,
  [FpVal] FLOAT NULL,
  [DateModified] DATETIME NULL,
  [SynchWriteDate] DATETIME NULL,
  [Type] INT NULL,
  [LastModBy] NVARCHAR(20) NULL,
  [StrVal] NVARCHAR(MAX) NULL,
  CONSTRAINT [PK_ResultAttribute] PRIMARY KEY ([ResultsGUID], [Name])
);
GO

CREATE TABLE [dbo].[Results_FP] (
  [ColumnId] INT NOT NULL,
  [RecordNdx] INT NOT NULL,
  [FpValue] FLOAT NULL,
  CONSTRAINT [PK_Results_FP] PRIMARY KEY ([ColumnId], [RecordNdx])
);
GO

CREATE TABLE [dbo].[Results_Header] (
  [ResultsGUID] NVARCHAR(20) NOT NULL,
  [RelayGUID] NVARCHAR(20) NULL,
  [TestDate] DATETIME NULL,
  [FormTestDate] DATETIME NULL,
  [FormTestTime] DATETIME NULL,
  [Tester] NVARCHAR(80) NULL,
  [JobGUID] NVARCHAR(20) NULL,
  [ValueCrc] INT NULL,
  [EquipmentLocation] NVARCHAR(80) NULL,
  [NumOfPages] INT NULL,
  [DataEntrySeconds] INT NULL,
  [DateCreated] DATETIME NULL,
  [Org1] NVARCHAR(255) NULL,
  [Org2] NVARCHAR(255) NULL,
  [Org3] NVARCHAR(255) NULL,
  [Org4] NVARCHAR(255) NULL,
  [Org5] NVARCHAR(255) NULL,
  [Org6] NVARCHAR(255) NULL,
  [Org7] NVARCHAR(255) NULL,
  [Org8] NVARCHAR(255) NULL,
  [SerialNum] NVARCHAR(MAX) NULL,
  [DateSynch] DATETIME NULL,
  [bIsDel] INT NULL,
  [DeleteInfo] NVARCHAR(62) NULL,
  [bComplete] TINYINT NULL,
  [UserDate0] DATETIME NULL,
  [UserDate1] DATETIME NULL,
  [UserDate2] DATETIME NULL,
  [UserNum0] INT NULL,
  [UserNum1] INT NULL,
  [UserNum2] INT NULL,
  [UserNum3] INT NULL,
  [UserNum4] INT NULL,
  [UserStr0] NVARCHAR(255) NULL,
  [UserStr1] NVARCHAR(255) NULL,
  [UserStr2] NVARCHAR(255) NULL,
  [UserStr3] NVARCHAR(255) NULL,
  [UserStr4] NVARCHAR(255) NULL,
  [UserStr5] NVARCHAR(255) NULL,
  [UserStr6] NVARCHAR(255) NULL,
  [UserStr7] NVARCHAR(255) NULL,
  [UserStr8] NVARCHAR(255) NULL,
  [UserStr9] NVARCHAR(255) NULL,
  [RegionGuid] NVARCHAR(20) NULL,
  [RegionDate] DATETIME NULL,
  [DeviceGuid] NVARCHAR(20) NULL,
  [ArchivedDeviceGuid] NVARCHAR(20) NULL,
  [LastModBy] NVARCHAR(20) NULL,
  [CreatorGuid] NVARCHAR(20) NULL,
  [WhoCompGuid] NVARCHAR(20) NULL,
  [LastRptDate] DATETIME NULL,
  [AsFoundAsLeft] NVARCHAR(6) NULL,
  [SynchWriteDate] DATETIME NULL,
  [StatFlg] INT NULL,
  [bLocked] TINYINT NULL,
  [eReviewStatus] INT NULL,
  [TestStatusGUID] NVARCHAR(20) NULL,
  [Comments] NVARCHAR(MAX) NULL,
  [Deficiencies] NVARCHAR(MAX) NULL,
  [Recommendations] NVARCHAR(MAX) NULL,
  [CorrectiveActions] NVARCHAR(MAX) NULL,
  [ResultDataObj] VARBINARY(MAX) NULL,
  [SettingsDataObj] VARBINARY(MAX) NULL,
  [GenDataObj] VARBINARY(MAX) NULL,
  [NpDataObj] VARBINARY(MAX) NULL,
  [NpManDataObj] VARBINARY(MAX) NULL,
  [NpMdlDataObj] VARBINARY(MAX) NULL,
  [TrendDataObj] VARBINARY(MAX) NULL,
  [TrendTags] NVARCHAR(MAX) NULL,
  [EqUsed] NVARCHAR(MAX) NULL,
  [XmlData] NVARCHAR(MAX) NULL,
  [LockInfo] NVARCHAR(MAX) NULL,
  CONSTRAINT [PK_Results_Header] PRIMARY KEY ([ResultsGUID])
);
GO

CREATE TABLE [dbo].[Results_Info] (
  [ColumnId] INT NOT NULL,
  [TestId] INT NULL,
  [Variable] NVARCHAR(50) NULL,
  [DisplayOrder] INT NULL,
  [Units] NVARCHAR(50) NULL,
  [DecimalPlaces] INT NULL,
  [IncludeInReport] INT NULL,
  [ValAlignment] INT NULL,
  [Width] INT NULL,
  [Spaces] INT NULL,
  CONSTRAINT [PK_Results_Info] PRIMARY KEY ([ColumnId])
);
GO

CREATE TABLE [dbo].[Results_Print_Order] (
  [ResultsGUID] NVARCHAR(20) NOT NULL,
  [OrderNum] INT NULL,
  [Weight] INT NULL,
  [bSupress] TINYINT NULL,
  [Prefix] NVARCHAR(10) NULL,
  [SkipAfter] INT NULL,
  [PageNum] INT NULL,
  [PrefixPageCount] INT NULL,
  CONSTRAINT [PK_Results_Print_Order] PRIMARY KEY ([ResultsGUID])
);
GO

CREATE TABLE [dbo].[Results_Sequence] (
  [TestId] INT NOT NULL,
  [ResultsGUID] NVARCHAR(20) NULL,
  [TestSeqNum] INT NULL,
  [TestNumberId] INT NULL,
  [GroupName] NVARCHAR(30) NULL,
  [TestName] NVARCHAR(100) NULL,
  [DisplayOrder] INT NULL,
  [UnitsOnTop] INT NULL,
  [Notes] NVARCHAR(80) NULL,
  [DisplayLabels] INT NULL,
  CONSTRAINT [PK_Results_Sequence] PRIMARY KEY ([TestId])
);
GO

CREATE TABLE [dbo].[Results_Settings] (
  [ResultsGUID] NVARCHAR(20) NOT NULL,
  [GroupName] NVARCHAR(50) NOT NULL,
  [SettingName] NVARCHAR(50) NOT NULL,
  [GroupDisplayOrder] INT NULL,
  [SettingDisplayOrder] INT NULL,
  [StringValue] NVARCHAR(80) NULL,
  [Comments] NVARCHAR(255) NULL,
  [bInitialized] INT NULL,
  CONSTRAINT [PK_Results_Settings] PRIMARY KEY ([ResultsGUID], [GroupName], [SettingName])
);
GO

CREATE TABLE [dbo].[Results_String] (
  [ColumnId] INT NOT NULL,
  [RecordNdx] INT NOT NULL,
  [StringValue] NVARCHAR(255) NULL,
  CONSTRAINT [PK_Results_String] PRIMARY KEY ([ColumnId], [RecordNdx])
);
GO

CREATE TABLE [dbo].[ResultsDelta] (
  [DeltaGUID] NVARCHAR(20) NOT NULL,
  [ResultsGUID] NVARCHAR(20) NULL,
  [DeltaDate] DATETIME NULL,
  [UserGUID] NVARCHAR(80) NULL,
  [DataEntrySeconds] INT NULL,
  [SynchWriteDate] DATETIME NULL,
  [DeltaData] NVARCHAR(MAX) NULL,
  CONSTRAINT [PK_ResultsDelta] PRIMARY KEY ([DeltaGUID])
);
GO

CREATE TABLE [dbo].[ResultsDeltaCompressed] (
  [DeltaGUID] NVARCHAR(20) NOT NULL,
  [TagName] NVARCHAR(80) NOT NULL,
  [ObjType] INT NULL,
  [ObjCrc] INT NULL,
  [SynchWriteDate] DATETIME NULL,
  [CompressedObj] VARBINARY(MAX) NULL,
  CONSTRAINT [PK_ResultsDeltaCompressed] PRIMARY KEY ([DeltaGUID], [TagName])
);
GO

CREATE TABLE [dbo].[ResultsHdrBinary_HIST] (
  [ResultsGUID] NVARCHAR(20) NOT NULL,
  [ResultDataObj] VARBINARY(MAX) NULL,
  [SettingsDataObj] VARBINARY(MAX) NULL,
  [GenDataObj] VARBINARY(MAX) NULL,
  [NpDataObj] VARBINARY(MAX) NULL,
  [NpManDataObj] VARBINARY(MAX) NULL,
  [NpMdlDataObj] VARBINARY(MAX) NULL,
  [TrendDataObj] VARBINARY(MAX) NULL,
  CONSTRAINT [PK_ResultsHdrBinary_HIST] PRIMARY KEY ([ResultsGUID])
);
GO

CREATE TABLE [dbo].[Test_Report] (
  [TestProcId] INT NOT NULL,
  [DeviceGUID] NVARCHAR(20) NULL,
  [DisplayOrder] NVARCHAR(80) NULL,
  [TestName] NVARCHAR(80) NULL,
  [TestComments] NVARCHAR(80) NULL,
  CONSTRAINT [PK_Test_Report] PRIMARY KEY ([TestProcId])
);
GO

CREATE TABLE [dbo].[Test_Report_Attrib] (
  [ID] INT NOT NULL,
  [ControlId] INT NULL,
  [Name] NVARCHAR(80) NULL,
  [AttribValue] NVARCHAR(80) NULL,
  CONSTRAINT [PK_Test_Report_Attrib] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[Test_Report_Control] (
  [ControlId] INT NOT NULL,
  [TestProcId] INT NULL,
  [Name] NVARCHAR(80) NULL,
  [Comment] NVARCHAR(80) NULL,
  [HasLinks] INT NULL,
  CONSTRAINT [PK_Test_Report_Control] PRIMARY KEY ([ControlId])
);
GO

CREATE TABLE [dbo].[Test_Report_Link] (
  [ID] INT NOT NULL,
  [ControlId] INT NULL,
  [Direction] NVARCHAR(80) NULL,
  [ControlName] NVARCHAR(80) NULL,
  [SourceBar] NVARCHAR(80) NULL,
  [TargetBar] NVARCHAR(80) NULL,
  CONSTRAINT [PK_Test_Report_Link] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[UserAccountContractor] (
  [UserGUID] NVARCHAR(20) NOT NULL,
  [UserName] NVARCHAR(80) NULL,
  [FullName] NVARCHAR(160) NULL,
  [Description] NVARCHAR(160) NULL,
  [Passwrd] NVARCHAR(120) NULL,
  [Privilege] INT NULL,
  [bUserMustChange] INT NULL,
  [bUserCannotChange] INT NULL,
  [bAccountDisabled] INT NULL,
  [DateModified] DATETIME NULL,
  [DateCreated] DATETIME NULL,
  [bIsDel] INT NULL,
  [DeleteInfo] NVARCHAR(62) NULL,
  [RegionGuid] NVARCHAR(20) NULL,
  [RegionDate] DATETIME NULL,
  [PhoneNo] NVARCHAR(MAX) NULL,
  [Email] NVARCHAR(MAX) NULL,
  [CustomInfo1] NVARCHAR(MAX) NULL,
  [CustomInfo2] NVARCHAR(MAX) NULL,
  [CustomInfo3] NVARCHAR(MAX) NULL,
  [LastModBy] NVARCHAR(20) NULL,
  [CreatorGuid] NVARCHAR(20) NULL,
  [PswdChngDate] DATETIME NULL,
  [PrevPasswrd1] NVARCHAR(120) NULL,
  [PrevPasswrd2] NVARCHAR(120) NULL,
  [PrevPasswrd3] NVARCHAR(120) NULL,
  [PrevPasswrd4] NVARCHAR(120) NULL,
  [FeatureMask] INT NULL,
  [AdSid] NVARCHAR(200) NULL,
  [SynchWriteDate] DATETIME NULL,
  [StatFlg] INT NULL,
  [bLocked] TINYINT NULL,
  [LockInfo] NVARCHAR(MAX) NULL,
  CONSTRAINT [PK_UserAccountContractor] PRIMARY KEY ([UserGUID])
);
GO

-- Sync engine tables

CREATE TABLE [dbo].[_ActivePackages] (
  [PackageData] VARBINARY(MAX) NOT NULL,
  [Signature] NVARCHAR(MAX) NOT NULL,
  [ApplyOrder] INT NOT NULL,
  [PackageID] UNIQUEIDENTIFIER NOT NULL,
  CONSTRAINT [PK__ActivePackages] PRIMARY KEY ([ApplyOrder])
);
GO

CREATE TABLE [dbo].[_ActiveSessionData] (
  [SessionID] BIGINT NOT NULL,
  [ApplyOrder] INT NOT NULL,
  [PackageData] VARBINARY(MAX) NULL,
  [Signature] NVARCHAR(MAX) NOT NULL,
  CONSTRAINT [PK__ActiveSessionData] PRIMARY KEY ([SessionID], [ApplyOrder])
);
GO

CREATE TABLE [dbo].[_ActiveSessions] (
  [SessionID] BIGINT IDENTITY(1,1) NOT NULL,
  [SyncStatus] NVARCHAR(MAX) NULL,
  [LastActiveTime] DATETIME NOT NULL,
  [CompletedTime] DATETIME NULL,
  [UserGUID] NVARCHAR(20) NOT NULL,
  [Comments] NVARCHAR(MAX) NULL,
  CONSTRAINT [PK__ActiveSessions] PRIMARY KEY ([SessionID])
);
GO

CREATE TABLE [dbo].[_WebApp_BackgroundTasks] (
  [TaskID] BIGINT IDENTITY(1,1) NOT NULL,
  [UserGUID] NVARCHAR(20) NULL,
  [Description] NVARCHAR(MAX) NULL,
  [Spid] INT NULL,
  [Status] XML NULL,
  [StartTime] DATETIME NOT NULL,
  [CompletedTime] DATETIME NULL,
  CONSTRAINT [PK__WebApp_BackgroundTasks] PRIMARY KEY ([TaskID])
);
GO

CREATE TABLE [dbo].[_ChangeLog] (
  [ChangeID] INT IDENTITY(1,1) NOT NULL,
  [TableID] INT NOT NULL,
  [ChangeType] INT NOT NULL,
  [ModTime] DATETIME NOT NULL,
  [FieldValues] NVARCHAR(MAX) NOT NULL,
  [PackageState] NVARCHAR(MAX) NULL,
  [PackageData] VARBINARY(MAX) NULL,
  CONSTRAINT [PK__ChangeLog] PRIMARY KEY ([ChangeID])
);
GO

CREATE TABLE [dbo].[_EventLog] (
  [EventID] BIGINT IDENTITY(1,1) NOT NULL,
  [EventTime] DATETIME NOT NULL,
  [Thread] NVARCHAR(255) NULL,
  [Level] NVARCHAR(50) NULL,
  [Logger] NVARCHAR(255) NULL,
  [Message] NVARCHAR(MAX) NULL,
  [Exception] NVARCHAR(MAX) NULL,
  [UserGUID] NVARCHAR(20) NULL,
  CONSTRAINT [PK__EventLog] PRIMARY KEY ([EventID])
);
GO

CREATE TABLE [dbo].[_PackageHistory] (
  [PackageData] VARBINARY(MAX) NOT NULL,
  [Signature] NVARCHAR(MAX) NOT NULL,
  [ApplyOrder] BIGINT NOT NULL,
  [PackageID] UNIQUEIDENTIFIER NOT NULL,
  [Description] NVARCHAR(MAX) NOT NULL,
  [SourceDatabaseID] UNIQUEIDENTIFIER NOT NULL,
  [UserGUID] NVARCHAR(20) NOT NULL,
  [SignatureTime] DATETIME NOT NULL,
  [_HashValue] VARBINARY(32) NOT NULL,
  [AffectedRegion] NVARCHAR(20) NULL,
  CONSTRAINT [PK__PackageHistory] PRIMARY KEY ([ApplyOrder])
);

CREATE UNIQUE INDEX [IX_PackageID] ON [dbo].[_PackageHistory]([PackageID]);
GO

CREATE TABLE [dbo].[_PublishedPackageData] (
  [PackageID] UNIQUEIDENTIFIER NOT NULL,
  [TableID] INT NOT NULL,
  [TableData] VARBINARY(MAX) NOT NULL,
  CONSTRAINT [PK__PublishedPackageData] PRIMARY KEY ([PackageID], [TableID])
);
GO

CREATE TABLE [dbo].[_SyncStatistics] (
  [SyncID] BIGINT IDENTITY(1,1) NOT NULL,
  [VersionInfoStr] XML NOT NULL,
  [UserGUID] NVARCHAR(20) NOT NULL,
  [SelectedRegions] NVARCHAR(MAX) NOT NULL,
  [StartTime] DATETIME NOT NULL,
  [EndTime] DATETIME NULL,
  [ErrorMessage] NVARCHAR(MAX) NULL,
  [BytesPushed] BIGINT NULL,
  [BytesPulled] BIGINT NULL,
  CONSTRAINT [PK__SyncStatistics] PRIMARY KEY ([SyncID])
);
GO

CREATE TABLE [dbo].[_UnresolvedConflicts] (
  [PackageID] UNIQUEIDENTIFIER NOT NULL,
  [IsMasterConflict] BIT NOT NULL,
  [UserGUID] NVARCHAR(20) NOT NULL,
  [UnappliedData] VARBINARY(MAX) NOT NULL,
  CONSTRAINT [PK__UnresolvedConflicts] PRIMARY KEY ([PackageID])
);
GO
