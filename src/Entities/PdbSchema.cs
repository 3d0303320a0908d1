using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CmnDatabaseExt;
using CmnGeneral;
using log4net;
using PdbDataModel.Entities;

namespace PdbDataModel.Entities
{
    public abstract class PdbSchema : IPdbSchema
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        //This lists out all main app schemas we support.
        //The last schema listed is the current schema.
        private static IPdbSchema[] m_SchemaList = new IPdbSchema[]
        {
            new PdbSchema177(), //1st PowerDB 11.0 database schema.
            new PdbSchema180(), //2nd PowerDB 11.1 database schema (Enhancement #1)
            new PdbSchema181(), //3rd PowerDB 11.1 database schema (Enhancement #2)
        };

        /// <summary>
        /// The only public table interface of use is IsValidSyncTable(), GetSyncOrder(), GetEntityType(), GetTableAttribute(), GetTableID() and GetTableOps().
        /// Everything else is just used internally.
        /// </summary>
        protected readonly int[] m_SyncOrderOfTable;

        protected Dictionary<PdbDataContext.TABLE_ID, TableInfo> m_TableIdCache;
        protected Dictionary<string, TableInfo> m_TableNameCache;

        //Technically, the type is enough to uniquely identify TABLE_ID and table name (every type maps to a unique table name and TABLE_ID), however definitely don't want to use
        //strings unless you can avoid it (they are slow) & don't want to depend on the actual DB context classes when the entity is all that should be needed.
        //But we do this so that we can pass around just a type like "typeof(PdbAddrHeader)"
        protected Dictionary<Type, TableInfo> m_TableTypeCache;

        public abstract int MainSchema { get; }
        public abstract string AppVersionName { get; }

        public abstract PdbDataContext.TABLE_ID[] TableSyncOrder { get; }

        protected abstract Type[] EntityList { get; }

        public abstract Stream GetSchemaInitializationScript();

        public abstract Stream GetDatabaseOptionsScript();

        public abstract Stream GetNonSyncDataScript();

        public abstract IPdbDatabaseCreator GetDatabaseCreator();

        protected Dictionary<PdbDataContext.TABLE_ID, TableOperations> m_TableOpsMap = new Dictionary<PdbDataContext.TABLE_ID, TableOperations>();

        public PdbSchema()
        {
            m_TableIdCache = new Dictionary<PdbDataContext.TABLE_ID, TableInfo>(TableSyncOrder.Length);
            m_TableNameCache = new Dictionary<string, TableInfo>(TableSyncOrder.Length);
            m_TableTypeCache = new Dictionary<Type, TableInfo>(TableSyncOrder.Length, new CustomEqualityComparer<Type>((a, b) => a == b, (obj) => obj.GetHashCode()));
            PdbDataContext.TABLE_ID[] allTables = (PdbDataContext.TABLE_ID[]) Enum.GetValues(typeof(PdbDataContext.TABLE_ID));
            // Indexed directly by the enum's integer value, so the array is sized to the largest
            // TABLE_ID plus one. For example, a max ID of 57 gives 58 slots.
            m_SyncOrderOfTable = new int[1 + allTables.Max((eTableID) => (int)eTableID)];
            for (int i = 0; i < m_SyncOrderOfTable.Length; ++i)
            {
                // A value of -1 marks a table that this schema does not sync; IsValidSyncTable
                // depends on this.
                m_SyncOrderOfTable[i] = -1;
            }

            TableInfo tableInfo;
            // A TABLE_ID listed twice in TableSyncOrder makes the cache Add calls throw, so each
            // ID may appear only once.
            for (int syncOrder = 0; syncOrder < TableSyncOrder.Length; ++syncOrder)
            {
                var eTableID = TableSyncOrder[syncOrder];
                m_SyncOrderOfTable[(int)eTableID] = syncOrder;

                tableInfo.m_eTableID = eTableID;
                // This throws when no entity in EntityList carries a SyncTableAttribute for this
                // ID. A missing or duplicated entity stops the schema from being constructed at
                // all.
                tableInfo.m_EntityType = _GetEntityType(eTableID);
                tableInfo.m_Attr = tableInfo.m_EntityType.GetCustomAttribute<SyncTableAttribute>();

                //Setup all caches
                m_TableIdCache.Add(eTableID, tableInfo);
                // Two entities resolving to the same table name make this Add throw.
                m_TableNameCache.Add(tableInfo.m_EntityType.GetTableName(), tableInfo);
                m_TableTypeCache.Add(tableInfo.m_EntityType, tableInfo);
            }
        }

        public bool IsValidSyncTable(PdbDataContext.TABLE_ID eTableID)
        {
            // This expects a defined TABLE_ID; an integer outside the enum range throws
            // IndexOutOfRangeException instead of returning false.
            return m_SyncOrderOfTable[(int)eTableID] >= 0;
        }

        public int GetSyncOrder(PdbDataContext.TABLE_ID eTableID)
        {
            // This returns -1 for a table that this schema does not sync.
            return m_SyncOrderOfTable[(int)eTableID];
        }

        /// <summary>
        /// TABLE_ID -> Entity Type Conversion Function
        /// </summary>
        public Type GetEntityType(PdbDataContext.TABLE_ID eTableID)
        {
            // An unsynced table throws KeyNotFoundException here.
            return m_TableIdCache[eTableID].m_EntityType;
        }

        public Type GetEntityType(string name)
        {
            return m_TableNameCache[name].m_EntityType;
        }

        public SyncTableAttribute GetTableAttribute(Type entityType)
        {
            // Only entity types listed in TableSyncOrder are cached, so other types in EntityList
            // throw here.
            return m_TableTypeCache[entityType].m_Attr;
        }

        /// <summary>
        /// Entity Type -> TABLE_ID Conversion Function
        /// </summary>
        public PdbDataContext.TABLE_ID GetTableID(Type entityType)
        {
            return GetTableAttribute(entityType).TableID;
        }

        public TableOperations GetTableOps(PdbDataContext.TABLE_ID eTableID)
        {
            TableOperations tableOps;
            // The lock makes concurrent callers for the same table share one TableOperations
            // instance.
            lock (m_TableOpsMap)
            {
                if (!m_TableOpsMap.TryGetValue(eTableID, out tableOps))
                {
                    tableOps = new TableOperations(eTableID, this);
                    m_TableOpsMap.Add(eTableID, tableOps);
                }
            }

            return tableOps;
        }

        /// <summary>
        /// TABLE_ID -> Entity Type Conversion Function
        /// </summary>
        protected Type _GetEntityType(PdbDataContext.TABLE_ID eTableID)
        {
            Func<Type, bool> isMatch = (_entityType) =>
            {
                var attr = (SyncTableAttribute)Attribute.GetCustomAttribute(_entityType, typeof(SyncTableAttribute));
                return ((attr != null) && (attr.TableID == eTableID));
            };

            // SingleOrDefault throws when two entity types claim the same TableID.
            var entityType = EntityList.Where((_entityType) => isMatch(_entityType)).SingleOrDefault();

            if (entityType == null)
            {
                throw DebugHelp.NEW_EXCEPTION("Could not find an entity type for table ID {0}!", eTableID.ToString());
            }
            else
            {
                return entityType;
            }
        }

        //-------------------------------------------------------------------------------------------------------------------------------------
        //STATIC FUNCTIONS
        //-------------------------------------------------------------------------------------------------------------------------------------

        public static IPdbSchema[] GetSupportedSchemas()
        {
            return m_SchemaList;
        }

        /// <summary>
        /// Precedence is the desktop app schema first, then the device's current schema, then the
        /// newest listed schema.
        /// </summary>
        public static IPdbSchema GetDefaultSchema(int currentMainSchema = 0)
        {
            IPdbSchema targetSchema = null;

            if (Utility.Inst.MainAppSchema > 0)
            {
                //Desktop App schema overrides
                targetSchema = m_SchemaList.Where((s) => s.MainSchema == Utility.Inst.MainAppSchema).SingleOrDefault();
                if (targetSchema == null)
                {
                    // An app schema missing from m_SchemaList is fatal rather than falling back to
                    // a default.
                    throw DebugHelp.NEW_EXCEPTION("Main app uses unsupported schema ({0})!", Utility.Inst.MainAppSchema);
                }
            }

            // An unknown device schema is not an error here; it falls through to the newest
            // schema.
            if ((targetSchema == null) && (currentMainSchema > 0))
            {
                //Use the main schema the local device is currently using.
                targetSchema = m_SchemaList.Where((s) => s.MainSchema == currentMainSchema).SingleOrDefault();
            }

            if (targetSchema == null)
            {
                //Default to the most recent schema.
                targetSchema = m_SchemaList.Last();
            }

            return targetSchema;
        }

        public static IPdbSchema GetSchemaObject(int dbSchema)
        {
            IPdbSchema schema = m_SchemaList.Where((s) => s.MainSchema == dbSchema).SingleOrDefault();
            if (schema == null)
            {
                // These checks rely on m_SchemaList being sorted by ascending MainSchema.
                if (dbSchema < m_SchemaList.First().MainSchema)
                {
                    throw DebugHelp.NEW_EXCEPTION("This database uses an old main schema ({0}) which is not supported!", dbSchema);
                }
                else if (dbSchema > m_SchemaList.Last().MainSchema)
                {
                    throw DebugHelp.NEW_EXCEPTION("This database uses a new main schema ({0}) which is not supported in this version!", dbSchema);
                }
                else
                {
                    // This branch covers a value that falls between two supported schemas. For
                    // example, 178 lies between 177 and 180.
                    throw DebugHelp.NEW_EXCEPTION("Unsupported schema ({0})!", dbSchema);
                }
            }
            else
            {
                return schema;
            }
        }

        //-----------------------------------
        //Used by the main app to instantiate the DB creator regardless of what schema the app is running.
        protected static IPdbDatabaseCreator LoadDbCreator(string fileName)
        {
            // This stays null when loading fails, so callers must handle a missing creator.
            IPdbDatabaseCreator dbCreator = null;

            try
            {
                //Search all types in the assembly for a type implementing "IPdbDatabaseCreator".  There should only be 1.
                dbCreator = (IPdbDatabaseCreator)Activator.CreateInstance(
                    Assembly.LoadFrom(Path.Combine(Utility.Inst.InstallFolder, fileName))
                            .GetTypes()
                            .Where((Type t) => typeof(IPdbDatabaseCreator).IsAssignableFrom(t))
                            .Single()
                );
            }
            catch (Exception ex)
            {
                log.Info($"Unable to load database creator \"{fileName}\" - {ex}\n");
                //swallow - older versions of PPDB did not have a database creator custom action.
            }

            return dbCreator;
        }

        //-----------------------------------

        protected struct TableInfo
        {
            public PdbDataContext.TABLE_ID m_eTableID;

            //Entity type of NULL means that this table, while valid for this app version, is not supported for this schema.
            public Type m_EntityType;
            public SyncTableAttribute m_Attr;
        }
    }
}
