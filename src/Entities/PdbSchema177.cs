/*
 * Describes database schema 177 for the shared schema base class. The static table list fixes
 * which tables sync and in what order, the entity list supplies the mapped types, and the
 * remaining overrides hand out embedded SQL scripts and a database creator loaded from a separate
 * assembly. On construction the base reads TableSyncOrder and EntityList and pairs each listed
 * table ID with the entity type whose SyncTableAttribute carries that ID. It builds its ID, name
 * and type lookups from those pairs, and table IDs absent from the list get sync order -1 and fail
 * IsValidSyncTable.
 */
using System;
using System.IO;
using CmnDatabaseExt;
using CmnGeneral;
using PdbDataModel.Entities.Schema177;

namespace PdbDataModel.Entities
{
    public class PdbSchema177 : PdbSchema
    {
        /// <summary>
        /// Position in this array becomes the value GetSyncOrder returns, so Relay is 0,
        /// Relay_Settings is 1 and PdbTrendInfo is the last index. Moving an entry renumbers every
        /// entry after it. Each ID may appear only once, because a repeat makes the base
        /// constructor's Dictionary.Add throw an ArgumentException. Being static, this one array
        /// serves every instance.
        /// </summary>
        private static readonly PdbDataContext.TABLE_ID[] m_TableSyncOrder = new PdbDataContext.TABLE_ID[]
        {
            PdbDataContext.TABLE_ID.Relay,
            PdbDataContext.TABLE_ID.Relay_Settings,
            PdbDataContext.TABLE_ID.RelayManufModel,
            PdbDataContext.TABLE_ID.Relay_Org,
            PdbDataContext.TABLE_ID.PdbRegions,
            PdbDataContext.TABLE_ID.Results_Header,

            //Since there is an FK from AssetAttribute->DeltaComment
            PdbDataContext.TABLE_ID.AssetAttribute,

            PdbDataContext.TABLE_ID.PdbCompliance,
            PdbDataContext.TABLE_ID.DeltaComment,
            PdbDataContext.TABLE_ID.DeltaCorrAct,
            PdbDataContext.TABLE_ID.DeltaDeficiency,
            PdbDataContext.TABLE_ID.DeltaRecommend,
            PdbDataContext.TABLE_ID.ResultsDelta,
            PdbDataContext.TABLE_ID.ResultsDeltaCompressed,
            PdbDataContext.TABLE_ID.ResultAttribute,

            //Storing compliance results with non-compliance info so that it isn't lost in case the others are overwritten.
            PdbDataContext.TABLE_ID.Results_Print_Order,
            PdbDataContext.TABLE_ID.Results_Settings,

            //Storing result header in binary format on server
            PdbDataContext.TABLE_ID.ResultsHdrBinary_HIST,
            PdbDataContext.TABLE_ID.PdbResultCompliance,

            PdbDataContext.TABLE_ID.PdbUserAccount,             //Top parent - referenced by PdbJobs below
            PdbDataContext.TABLE_ID.UserAccountContractor,
            PdbDataContext.TABLE_ID.PdbJob,
            PdbDataContext.TABLE_ID.JobAttribute,
            PdbDataContext.TABLE_ID.JobUserAccount,
            PdbDataContext.TABLE_ID.PdbJob_Print_Order,
            PdbDataContext.TABLE_ID.PdbJobEquipment,
            PdbDataContext.TABLE_ID.PdbJobInfo,

            PdbDataContext.TABLE_ID.PdbAddrHeader,              //Top parent - referenced by PdbAddrInfo below, 2nd ADDRESS format
            PdbDataContext.TABLE_ID.PdbAddrInfo,                //Top parent - just like the above, but for existing or deployed transformers

            //Folder/Customers & Devices
            PdbDataContext.TABLE_ID.PdbCategory,                  //Top parent, Customers
            PdbDataContext.TABLE_ID.PdbSubCategory,                  //Top parent.  Subs are referenced by Divisions.
            PdbDataContext.TABLE_ID.PdbConfig,
            PdbDataContext.TABLE_ID.Device_Type,
            PdbDataContext.TABLE_ID.Device_Type_Print_Order,
            PdbDataContext.TABLE_ID.DeviceHelp,                   //Goes with the Device_Type table
            PdbDataContext.TABLE_ID.Manufacturer,
            PdbDataContext.TABLE_ID.IconInfo,
            PdbDataContext.TABLE_ID.FormDataType,
            PdbDataContext.TABLE_ID.FormDataTypeTags,
            PdbDataContext.TABLE_ID.FormFamily,
            PdbDataContext.TABLE_ID.FormTemplet,
            PdbDataContext.TABLE_ID.FormUpdate,                    //Referenced by FormFamily via FK
            PdbDataContext.TABLE_ID.Model_Data,
            PdbDataContext.TABLE_ID.PdbTestStatus,

            PdbDataContext.TABLE_ID.Curves,

            //------------------------------------------------
            //THESE GET IN THE WAY BUT APP NEEDS TO READ / SYNC THEM
            PdbDataContext.TABLE_ID.FolderAudit,
            PdbDataContext.TABLE_ID.FolderHierarchy,        //Syncing this probably good for Power Log Plus
            PdbDataContext.TABLE_ID.FolderOrg,

            PdbDataContext.TABLE_ID.ModHistory,
            PdbDataContext.TABLE_ID.ModUser,

            //These are new tables that should allow us to go live in PowerDB v11.0
            PdbDataContext.TABLE_ID.PdbFormArchive,
            PdbDataContext.TABLE_ID.PdbExtDoc,
            PdbDataContext.TABLE_ID.PdbTemplate,
            PdbDataContext.TABLE_ID.PdbTrendInfo,
        };

        /// <summary>
        /// Instance field initializers run before the base constructor body, so this array is
        /// already filled when the base constructor reads EntityList. For each synced table ID,
        /// exactly one type here must carry a SyncTableAttribute with that ID: none makes
        /// _GetEntityType throw, and two make SingleOrDefault throw. Types without the attribute
        /// are skipped, and types whose ID is not in the sync order are scanned but never cached.
        /// Each cached type also needs a distinct table name, or the name cache Add throws.
        /// </summary>
        protected System.Type[] m_EntityList = new System.Type[]
        {
            typeof(AssetAttribute),
            typeof(PdbDataModel.Entities.Schema177.Curves),
            typeof(DeltaComment),
            typeof(DeltaCorrAct),
            typeof(DeltaDeficiency),
            typeof(DeltaRecommend),
            typeof(Device_Type),
            typeof(Device_Type_Print_Order),
            typeof(Device_Type_Settings),
            typeof(PdbDataModel.Entities.Schema177.DeviceHelp),
            typeof(PdbDataModel.Entities.Schema177.FolderAudit),
            typeof(FolderHierarchy),
            typeof(FolderOrg),
            typeof(FormDataType),
            typeof(FormDataTypeTags),
            typeof(FormFamily),
            typeof(FormTemplet),
            typeof(FormUpdate),
            typeof(IconInfo),
            typeof(JobAttribute),
            typeof(JobUserAccount),
            typeof(PdbDataModel.Entities.Schema177.Manufacturer),
            typeof(Model_Data),
            typeof(ModHistory),
            typeof(ModUser),
            typeof(PdbAddrHeader),
            typeof(PdbDataModel.Entities.Schema177.PdbAddrHeaderArchive),
            typeof(PdbAddrInfo),
            typeof(PdbDataModel.Entities.Schema177.PdbAddrInfoArchive),
            typeof(PdbCategory),
            typeof(PdbDataModel.Entities.Schema177.PdbCompliance),
            typeof(PdbConfig),
            typeof(PdbDataModel.Entities.Schema177.PdbConfig_Local),
            typeof(PdbExtDoc),
            typeof(PdbExtDocArchive),
            typeof(PdbFormArchive),
            typeof(PdbJob),
            typeof(PdbJob_Print_Order),
            typeof(PdbDataModel.Entities.Schema177.PdbJobArchive),
            typeof(PdbDataModel.Entities.Schema177.PdbJobEquipment),
            typeof(PdbJobInfo),
            typeof(PdbRegions),
            typeof(PdbDataModel.Entities.Schema177.PdbResultCompliance),
            typeof(PdbDataModel.Entities.Schema177.PdbSmartField),
            typeof(PdbSmartFieldDep),
            typeof(PdbSmartValuesDbl),
            typeof(PdbSmartValuesStr),
            typeof(PdbSubCategory),
            typeof(PdbSynchTrack),
            typeof(PdbTemplate),
            typeof(PdbTestStatus),
            typeof(PdbTrendInfo),
            typeof(PdbUserAccount_Sync),
            typeof(PdbDataModel.Entities.Schema177.Relay),
            typeof(Relay_Org),
            typeof(Relay_Settings),
            typeof(PdbDataModel.Entities.Schema177.RelayArchive),
            typeof(RelayManufModel),
            typeof(ResultAttribute),
            typeof(Results_FP),
            typeof(Results_Header),
            typeof(Results_Info),
            typeof(Results_Print_Order),
            typeof(Results_Sequence),
            typeof(Results_Settings),
            typeof(Results_String),
            typeof(ResultsDelta),
            typeof(ResultsDeltaCompressed),
            typeof(ResultsHdrBinary_HIST),
            typeof(Test_Report),
            typeof(Test_Report_Attrib),
            typeof(Test_Report_Control),
            typeof(Test_Report_Link),
            typeof(UserAccountContractor),
        };

        /// <summary>
        /// GetSchemaObject and GetDefaultSchema match the requested number against this value. As
        /// the first entry of the base schema list, 177 is also the floor below which
        /// GetSchemaObject reports an old, unsupported schema, for example for 170.
        /// </summary>
        public override int MainSchema { get { return 177; } }

        public override string AppVersionName { get { return "v11.1"; } }

        /// <summary>
        /// Returns the static array itself, so a caller that writes into it changes the order for
        /// every instance.
        /// </summary>
        public override PdbDataContext.TABLE_ID[] TableSyncOrder
        {
            get { return m_TableSyncOrder; }
        }

        /// <summary>
        /// The base constructor reads this once per synced table while resolving that table's
        /// entity type.
        /// </summary>
        protected override Type[] EntityList
        {
            get { return m_EntityList; }
        }

        /// <summary>
        /// Resource paths use backslashes and the Schema177 folder. Each of the three script
        /// getters reads a different file from that folder through
        /// EmbeddedResources.GetCompressedResource.
        /// </summary>
        public override Stream GetSchemaInitializationScript()
        {
            return EmbeddedResources.GetCompressedResource("ReleasedScripts\\Schema177\\InitializeSchema.sql");
        }

        public override Stream GetDatabaseOptionsScript()
        {
            return EmbeddedResources.GetCompressedResource("ReleasedScripts\\Schema177\\SetDatabaseOptions.sql");
        }

        public override Stream GetNonSyncDataScript()
        {
            return EmbeddedResources.GetCompressedResource("ReleasedScripts\\Schema177\\AddNonSyncData.sql");
        }

        /// <summary>
        /// LoadDbCreator loads this file from the install folder and creates its single
        /// IPdbDatabaseCreator implementation. Any failure, including a missing file or more than
        /// one implementation, is logged and yields null, so callers must allow a null creator.
        /// </summary>
        public override IPdbDatabaseCreator GetDatabaseCreator()
        {
            //CHANGE-SCHEMA
            return PdbSchema.LoadDbCreator("PdbDatabaseCreator.177.dll");
        }
    }
}
