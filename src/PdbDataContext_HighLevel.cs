/*
 * Moves data changes between databases as signed, gzip-compressed JSON packages and keeps the
 * bookkeeping tables behind them. Packaging reserves rows of _ChangeLog through a JSON claim in
 * the first row, ProcessChangeLogEntry turns them into per-region packages, and
 * WritePackagesToDatabase signs and stores those packages. ApplyPackage and RollbackPackage check
 * the package hash and signature and then replay or undo the changes row by row. Field databases
 * save the parts that conflicts kept out in _UnresolvedConflicts, while the master regroups
 * applied changes by region and re-signs them into _PackageHistory. Active packages are parked at
 * and above APPLY_IDLE_OFFSET while unapplied, and are applied again later. The remaining members
 * handle regions, sessions, imports, schema setup and upgrade, signing keys, and the sizes of
 * pending work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Globalization;
using CmnDatabaseExt;
using CmnGeneral;
using Newtonsoft.Json;
using PdbDataModel.Entities;
using PdbDataModel.StoredProcedures;
using System.Diagnostics;
using System.Data.Entity;
using System.Linq.Expressions;
using System.IO;
using System.Xml.Linq;
using System.Xml;
using System.IO.Compression;
using PdbLoginCommon;
using System.Data;
using System.Security.Cryptography;
using System.Runtime.Serialization.Json;
using System.Runtime.InteropServices;
using System.Security;
using System.Runtime.Serialization;
using Newtonsoft.Json.Linq;

namespace PdbDataModel
{
  public partial class PdbDataContext
  {
    /// <summary>
    /// Column that conflict checks never compare against current values. ProcessChangeLogEntry also
    /// strips it from every update.
    /// </summary>
    public const string PDB_SYNCH_WRITE_DATE = "SynchWriteDate";
    public const string PDBS_PUBLISH_CFG = "PUBLISH_CFG";
    public const string PDBS_PUBLISH_FULLADDR = "PUBLISH_FULLADDR";
    public const string PDBS_TRACK_CONFIG_GUID = "Config";
    public const string PDBS_TRACK_ADDRESS_GUID = "FullAddress";

    /// <summary>
    /// Empties every sync bookkeeping table; the event log and background-task truncations are
    /// commented out, so those tables keep their rows. TRUNCATE also resets the identity seeds of
    /// the tables that have one. PerformDatabaseUpgrade calls this on the master just before
    /// AddBasePackage writes a fresh base package.
    /// </summary>
    public static void ClearChangeHistory(SqlProcessor proc)
    {
      string sql = @"
TRUNCATE TABLE _ActivePackages;
TRUNCATE TABLE _ActiveSessionData;
TRUNCATE TABLE _ActiveSessions;
TRUNCATE TABLE _ChangeLog;
--TRUNCATE TABLE _EventLog;
TRUNCATE TABLE _PackageHistory;
TRUNCATE TABLE _PublishedPackageData;
TRUNCATE TABLE _UnresolvedConflicts;
--TRUNCATE TABLE _WebApp_BackgroundTasks;
";
      proc.ExecuteSqlWithAbort(sql);
    }

    /// <summary>
    /// Reads one package from rawStream, checks its hash and signature, applies each change through
    /// _ApplyInsert, _ApplyDelete or _ApplyUpdate, and optionally stores the result. On a field
    /// database, active packages run with a ConflictTracker, and conflicting parts are saved as
    /// unapplied data. The master accepts only active packages: it gives each change a region and
    /// regroups the changes into one package per run of same-region rows, then re-signs them.
    /// bStorePackage requires rawStream to be a DbBinaryReader, because the store steps copy bytes
    /// on the server from the reader's table.
    /// </summary>
    public void ApplyPackage(Stream rawStream, string signature, ref OperationProgress progress,
      bool bStorePackage = false, bool bDirectToMaster = false, bool bValidateSignature = true)
    {
      using( LogProfiler.Format("Applying a package") )
      {
        // Becomes true whenever what gets applied differs from what was signed: a conflict, a
        // region split, a region move, or skipped validation. On the master this flag decides
        // whether the package is stored as received or rebuilt and re-signed.
        bool bPackageModified = false;
        ChangePackager.Package package;
        PdbHashValue dataHash;
        long packageSize;
        // The CryptoStream sits below the GZipStream, so the SHA-256 covers the compressed bytes.
        // Those are the same bytes PackageFromJson hashes when a package is written. The position
        // tracker counts compressed bytes consumed, and that count is used as the package's weight
        // in the progress total.
        using( SHA256 hasher = SHA256.Create() )
        using( StreamPositionTracker tracker = new StreamPositionTracker(rawStream) )
        using( BufferedStream bs = new BufferedStream(tracker, 1024 * 1024) )
        using( CryptoStream cs = new CryptoStream(bs, hasher, CryptoStreamMode.Read) )
        using( GZipStream gz = new GZipStream(cs, CompressionMode.Decompress) )
        using( StreamReader sr = new StreamReader(gz, Encoding.UTF8) )
        using( JsonTextReader jtr = new JsonTextReader(sr) )
        {
          package = new ChangePackager.Package((JObject)JToken.ReadFrom(jtr));
          // Drains the input past the single JSON object, logging any leftover tokens, so every
          // compressed byte goes through the hasher before the hash is taken.
          while( jtr.Read() )
          {
            log.InfoFormat("ApplyPackage discarding extra token: \"{0}\"", jtr.TokenType);
          }
          // Closing the reader chain here, inside the using blocks, completes the CryptoStream so
          // that hasher.Hash holds the final digest.
          jtr.Close();
          dataHash = (PdbHashValue)hasher.Hash;
          packageSize = tracker.Position;
        }

        // With validation off, the signature is only a carrier. Its ApplyOrder is cleared, its
        // hash is replaced by the computed one, and the package gets a new ID. On the master this
        // means the package is always rebuilt and signed again.
        PackageSignature signer = new PackageSignature(signature);
        if( !bValidateSignature )
        {
          signer.Data.ApplyOrder = null;
          signer.Data.HashValue = dataHash;
          package.PackageID = Guid.NewGuid();
          bPackageModified = true;
        }
        // A package already signed by the master may not be sent back to the master.
        bool bIsMaster = signer.Data.IsMaster;
        if( bIsMaster && DatabaseType == PdbSettings.PDB_DB_TYPE.eMaster_DB_Type )
        {
          throw CmnGeneral.DebugHelp.NEW_EXCEPTION("Master packages cannot be directly applied to the master!");
        }
        // A master package must verify against this database's stored master public key. An active
        // package is checked against its author's key only on the master. A field database accepts
        // an active package after the hash check alone.
        if( bValidateSignature )
        {
          if( !dataHash.Equals(signer.Data.HashValue) )
          {
            throw CmnGeneral.DebugHelp.NEW_EXCEPTION("The data does not match the signature!");
          }
          if( bIsMaster )
          {
            if( !signer.IsValid(GetLocalSetting("Public key")) )
            {
              throw CmnGeneral.DebugHelp.NEW_EXCEPTION("Invalid signature!");
            }
          }
          else if( DatabaseType == PdbSettings.PDB_DB_TYPE.eMaster_DB_Type &&
            !signer.IsValid(LookupUserSigningKey(signer.Data.UserGUID, true)) )
          {
            throw CmnGeneral.DebugHelp.NEW_EXCEPTION("Invalid signature!");
          }
        }

        Guid packageID = package.PackageID;
        string description = package.Description;
        Guid sourceDatabaseID = package.SourceDatabaseID;
        // The regions the package claims: REGION_CRS_____ always, plus every entry of the
        // comma-separated AffectedRegion in the signature. The end of the method compares this
        // list with the region the changes actually landed in.
        string[] packageRegions = new string[] { "REGION_CRS_____" };
        if( signer.Data.AffectedRegion != null )
        {
          packageRegions = packageRegions.Union(ParseSelectedRegionString(signer.Data.AffectedRegion)).ToArray();
        }

        log.DebugFormat("Applying {0} package {1} to {2} database", bIsMaster ? "master" : "active", packageID,
          DatabaseType == PdbSettings.PDB_DB_TYPE.eMaster_DB_Type ? "master" : "field");

        string existsSql = @"
SELECT CASE WHEN
(
  EXISTS (SELECT * FROM _PackageHistory WHERE PackageID = @packageID)
)
THEN CAST(1 AS BIT) ELSE CAST(0 AS BIT) END";
        // Only the master checks for duplicates. If a package ID is already in _PackageHistory, a
        // resent active package is skipped without error, while a repeated master package throws.
        if( DatabaseType == PdbSettings.PDB_DB_TYPE.eMaster_DB_Type &&
          Database.SqlQuery<bool>(existsSql, DbExtensions.MakeSqlParameter("@packageID", packageID, ParameterDirection.Input)).Single() )
        {
          if( bIsMaster )
          {
            throw CmnGeneral.DebugHelp.NEW_EXCEPTION("Package {0} has already been applied!", packageID);
          }
          log.InfoFormat("Skipping active package {0} (already applied)", packageID);
          return;
        }

        // Custom SQL runs before any row change, and only from master packages. Those packages
        // have been checked against the master public key whenever validation is on.
        if( package.CustomScript != null )
        {
          if( !bIsMaster )
          {
            throw CmnGeneral.DebugHelp.NEW_EXCEPTION("Only master packages can contain a custom script!");
          }
          log.InfoFormat("Applying custom script");
          log.Debug(package.CustomScript);
          Database.ExecuteSqlWithAbort(package.CustomScript);
        }

        // The author's claims are looked up once, on the first change that gets a conflict
        // tracker, and reused for the rest of the package.
        PdbUserManagement.PdbClaims claims = null;
        List<ActivePackage> packageList = new List<ActivePackage>();
        // Only the master rebuilds applied changes, so only the master has appliedPackager.
        // unappliedPackager collects the parts kept out by conflicts. It records change indexes
        // only on field databases, where RollbackPackage later matches conflict rows by
        // ChangeIndex.
        ChangePackager appliedPackager = DatabaseType == PdbSettings.PDB_DB_TYPE.eMaster_DB_Type ? new ChangePackager() : null;
        ChangePackager unappliedPackager = new ChangePackager();
        unappliedPackager.RecordChangeIndex = DatabaseType != PdbSettings.PDB_DB_TYPE.eMaster_DB_Type;
        string activeRegion = null;
        ChangePackager.ChangeSetArray changeSets = package.Changes;
        // Rows are counted up front so progress can be spread in proportion. With zero rows the
        // per-row loop never runs, so the division below never sees a zero divisor.
        long totalChanges = 0;
        long completedChanges = 0;
        foreach( ChangePackager.ChangeSet changeSet in changeSets )
        {
          totalChanges += changeSet.Changes.Count;
        }
        // Progress is measured from the caller's starting count, so several packages can share one
        // OperationProgress. CompletedOperations must already have a value.
        long startingOperations = progress.CompletedOperations.Value;

        for( int setIndex = 0; setIndex < changeSets.Count; setIndex++ )
        {
          TABLE_ID eTableID = changeSets[setIndex].TableID;
          CHANGE_TYPE eChangeType = changeSets[setIndex].ChangeType;
          DateTime modTime = changeSets[setIndex].ModTime;
          ChangePackager.ChangeArray changes = changeSets[setIndex].Changes;
          // A table the schema does not sync has no TableOperations. Its changes are disallowed
          // when a tracker is used, and on the master they are filed under REGION_NIS______.
          bool bIsSyncTable = Schema.IsValidSyncTable(eTableID);
          using( LogProfiler.Format("Applying change of type {0} to table {1}", eChangeType, eTableID) )
          {
            TableOperations tableOps = bIsSyncTable ? Schema.GetTableOps(eTableID) : null;
            int appliedSetIndex;
            // Without a rebuild, the set keeps its incoming index. On the master it takes the
            // index the rebuilt package assigns. The unapplied set is opened with that same index,
            // so conflict entries point at the right set of the stored package.
            if( appliedPackager == null )
            {
              appliedSetIndex = setIndex;
            }
            else
            {
              appliedSetIndex = appliedPackager.OpenChangeSet(eTableID, eChangeType, modTime, -1);
            }
            unappliedPackager.OpenChangeSet(eTableID, eChangeType, modTime, appliedSetIndex);

            for( int rowIndex = 0; rowIndex < changes.Count; rowIndex++ )
            {
              int effectiveRowIndex;
              JObject keyValues = changes[rowIndex].Key;
              JObject oldValues = eChangeType == CHANGE_TYPE.INSERT ? null : changes[rowIndex].Old;
              JObject newValues = eChangeType == CHANGE_TYPE.DELETE ? null : changes[rowIndex].New;
              bool bRegionMove = false;
              ConflictTracker conflictTracker;

              if( DatabaseType == PdbSettings.PDB_DB_TYPE.eMaster_DB_Type )
              {
                using( new CmnGeneral.Profiler("Determine region for a change", 250, m_ProfilerReport) )
                {
                  log.Debug("Determining affected region");
                  if( bIsMaster )
                  {
                    // Master packages were already refused on the master above, so this branch is
                    // not expected to run.
                    throw new NotSupportedException();
                  }
                  string changeRegion;
                  bool bRegionChanged;
                  // The region comes from the new values for inserts and from the old values for
                  // deletes and updates. For an update, the out flag marks a possible region move,
                  // which is checked again after the change is applied.
                  if( !bIsSyncTable )
                  {
                    changeRegion = "REGION_NIS______";
                    bRegionChanged = false;
                  }
                  else if( eChangeType == CHANGE_TYPE.INSERT )
                  {
                    changeRegion = tableOps.GetRegionForChange(Database, keyValues, newValues, out bRegionChanged);
                  }
                  else if( eChangeType == CHANGE_TYPE.DELETE )
                  {
                    changeRegion = tableOps.GetRegionForChange(Database, keyValues, oldValues, out bRegionChanged);
                  }
                  else
                  {
                    changeRegion = tableOps.GetRegionForChange(Database, keyValues, oldValues, out bRegionChanged);
                    if( bRegionChanged )
                    {
                      bRegionMove = true;
                    }
                  }

                  // When the region differs from the current run, the run so far is closed and
                  // packaged under the old region, and fresh sets are opened for the same table
                  // and change type. Example: rows in regions A, A, B give one package for A with
                  // two rows, and the B row starts a new run. If MakePackage returns null, nothing
                  // is added.
                  if( activeRegion != null && !PdbSettings.GuidsAreEqual(activeRegion, changeRegion) )
                  {
                    log.DebugFormat("Switching region from {0} to {1}", activeRegion ?? "<null>", changeRegion ?? "<null>");
                    appliedPackager.CloseChangeSet();
                    unappliedPackager.CloseChangeSet();
                    ChangePackager.Package regionPack = appliedPackager.MakePackage(Schema.MainSchema, CURRENT_SYNC_SCHEMA, CURRENT_SQLPROC_SCHEMA,
                      description, sourceDatabaseID, null, false);
                    if( regionPack != null )
                    {
                      ChangePackager.Package unappliedPack = unappliedPackager.MakePackage(package.DbSchema, package.SyncSchema, package.ProcSchema,
                        description, sourceDatabaseID, regionPack.PackageID, false);
                      packageList.Add(new ActivePackage(regionPack, unappliedPack, activeRegion));
                      bPackageModified = true;
                    }
                    appliedSetIndex = appliedPackager.OpenChangeSet(eTableID, eChangeType, modTime, -1);
                    unappliedPackager.OpenChangeSet(eTableID, eChangeType, modTime, appliedSetIndex);
                  }

                  if( activeRegion == null )
                  {
                    log.DebugFormat("Starting with region {0}", changeRegion);
                  }
                  activeRegion = changeRegion;
                }
              }

              // The row's position in the set that will be stored: its incoming index on a field
              // database, or the next index of the rebuilt set on the master. The conflict
              // callback captures this index so unapplied entries line up with the stored package.
              if( appliedPackager == null )
              {
                effectiveRowIndex = rowIndex;
              }
              else
              {
                effectiveRowIndex = appliedPackager.GetNextChangeIndex();
              }

              conflictTracker = null;
              ChangePackager.Change unappliedChange = null;
              // Conflict tracking applies only to active packages applied normally. Master
              // packages and direct-to-master reapplication run with no tracker, so their changes
              // are forced through.
              if( !bIsMaster && !bDirectToMaster )
              {
                // ReportConflicts calls this with the fields that did not match and the new values
                // that were not applied. It builds the unapplied change under effectiveRowIndex
                // and marks the package modified.
                conflictTracker = new ConflictTracker(oldValues, newValues,
                  (JObject mismatchedOldValues, JObject unappliedNewValues, bool bDisallowed) =>
                  {
                    unappliedChange = ChangePackager.CreateChangeObject(keyValues, mismatchedOldValues, unappliedNewValues,
                      effectiveRowIndex, bDisallowed);
                    bPackageModified = true;
                    log.InfoFormat("Conflict in table {0} record {1}", eTableID, keyValues);
                    if( mismatchedOldValues != null )
                    {
                      log.DebugFormat("Mismatched: {0}", string.Join(", ", mismatchedOldValues.Properties().Select(p => p.Name)));
                    }
                    if( unappliedNewValues != null )
                    {
                      log.DebugFormat("Unapplied: {0}", string.Join(", ", unappliedNewValues.Properties().Select(p => p.Name)));
                    }
                  });

                if( claims == null )
                {
                  using( SqlProcessor proc = Database.AsSqlProcessor() )
                  {
                    claims = PdbUserManagement.GetAccountClaims(PdbUserManagement.LookupAccountByGuid(proc, signer.Data.UserGUID, true));
                  }
                }
              }

              // A tracked change to a table that is not synced is rejected as a whole and reported
              // at once.
              if( conflictTracker != null && !bIsSyncTable )
              {
                conflictTracker.Disallow();
                log.InfoFormat("Disallowed change to non-synced table {0}", eTableID);
                conflictTracker.ReportConflicts();
              }
              else if( eChangeType == CHANGE_TYPE.INSERT )
              {
                _ApplyInsert(tableOps, keyValues, newValues, conflictTracker, claims);
              }
              else if( eChangeType == CHANGE_TYPE.DELETE )
              {
                _ApplyDelete(tableOps, keyValues, oldValues, conflictTracker, claims);
              }
              else
              {
                _ApplyUpdate(tableOps, keyValues, oldValues, newValues, conflictTracker, claims);
              }

              // On the master, a disallowed change forces the rebuilt package to be created so the
              // master keeps a record, and its unapplied part is saved.
              if( appliedPackager != null )
              {
                if( conflictTracker != null && conflictTracker.IsDisallowed )
                {
                  appliedPackager.ForcePackageCreation();
                  bPackageModified = true;
                  if( unappliedChange != null )
                  {
                    unappliedPackager.AddChange(unappliedChange);
                  }
                }
                else
                {
                  // After the update is applied, the region is computed again from the new values.
                  // If it is the same as the current run, nothing special happens. Otherwise the
                  // current run is packaged, PackageRegionMove builds separate packages for the
                  // old and new regions, and activeRegion is cleared so the next change starts a
                  // new run.
                  if( bRegionMove )
                  {
                    bool bNewRegionChanged;
                    string newRegion = tableOps.GetRegionForChange(Database, keyValues, newValues, out bNewRegionChanged);
                    if( PdbSettings.GuidsAreEqual(activeRegion, newRegion) )
                    {
                      bRegionMove = false;
                    }
                    else
                    {
                      log.DebugFormat("Performing a region move for {0} {1} from {2} to {3}",
                        tableOps.TableName, keyValues, activeRegion ?? "<null>", newRegion ?? "<null>");
                      appliedPackager.CloseChangeSet();
                      unappliedPackager.CloseChangeSet();
                      ChangePackager.Package regionPack = appliedPackager.MakePackage(Schema.MainSchema, CURRENT_SYNC_SCHEMA, CURRENT_SQLPROC_SCHEMA,
                        description, sourceDatabaseID, null, false);
                      ChangePackager.Package oldAppliedPack, oldUnappliedPack, newAppliedPack, newUnappliedPack;
                      if( regionPack != null )
                      {
                        ChangePackager.Package unappliedPack = unappliedPackager.MakePackage(package.DbSchema, package.SyncSchema, package.ProcSchema,
                          description, sourceDatabaseID, regionPack.PackageID, false);
                        packageList.Add(new ActivePackage(regionPack, unappliedPack, activeRegion));
                      }
                      tableOps.PackageRegionMove(keyValues, oldValues, newValues, unappliedChange, activeRegion, newRegion, modTime,
                        description, sourceDatabaseID, Database,
                        out oldAppliedPack, out oldUnappliedPack, out newAppliedPack, out newUnappliedPack);
                      packageList.Add(new ActivePackage(oldAppliedPack, oldUnappliedPack, activeRegion));
                      packageList.Add(new ActivePackage(newAppliedPack, newUnappliedPack, newRegion));
                      bPackageModified = true;
                      activeRegion = null;
                      appliedSetIndex = appliedPackager.OpenChangeSet(eTableID, eChangeType, modTime, -1);
                      unappliedPackager.OpenChangeSet(eTableID, eChangeType, modTime, appliedSetIndex);
                    }
                  }

                  // A row that became part of a region move is already in the move packages, so it
                  // is not added to the run again.
                  if( !bRegionMove )
                  {
                    appliedPackager.AddChange(keyValues, oldValues, newValues, effectiveRowIndex, null);
                    if( unappliedChange != null )
                    {
                      unappliedPackager.AddChange(unappliedChange);
                    }
                  }
                }
              }
              else if( unappliedChange != null )
              {
                // Field database: only the unapplied parts are collected, and applied changes stay
                // in the original package.
                unappliedPackager.AddChange(unappliedChange);
              }

              completedChanges++;
              // Example: a 9000-byte package with 3 rows, starting at 1000, reports 4000, 7000 and
              // then 10000.
              progress.CompletedOperations = startingOperations + packageSize * completedChanges / totalChanges;
              ReportTaskProgress(progress);
            }

            if( appliedPackager != null )
            {
              appliedPackager.CloseChangeSet();
            }
            unappliedPackager.CloseChangeSet();
          }
        }

        // On the master, an unmodified and validated package is still rebuilt if the region of its
        // last run is not one it claimed. The stored package then carries the region its changes
        // belong to.
        if( DatabaseType == PdbSettings.PDB_DB_TYPE.eMaster_DB_Type && bValidateSignature && !bPackageModified &&
          !packageRegions.Contains(activeRegion, StringComparer.OrdinalIgnoreCase) )
        {
          bPackageModified = true;
        }

        // Field databases never repackage. The master repackages whenever the content or the
        // region changed.
        bool bRepackaged = DatabaseType == PdbSettings.PDB_DB_TYPE.eMaster_DB_Type ? bPackageModified : false;
        if( bRepackaged )
        {
          // The last open run becomes the final rebuilt package, paired with the unapplied data
          // collected for it.
          ChangePackager.Package finalPack = appliedPackager.MakePackage(Schema.MainSchema, CURRENT_SYNC_SCHEMA, CURRENT_SQLPROC_SCHEMA,
            description, sourceDatabaseID, null, false);
          if( finalPack != null )
          {
            ChangePackager.Package finalUnappliedPack = unappliedPackager.MakePackage(package.DbSchema, package.SyncSchema, package.ProcSchema,
              description, sourceDatabaseID, finalPack.PackageID, false);
            packageList.Add(new ActivePackage(finalPack, finalUnappliedPack, activeRegion));
          }
          log.DebugFormat("Package was broken into {0} parts", packageList.Count);
          // When the original was validated, a copy of it with no changes is also stored under
          // REGION_CRS_____. That keeps its original PackageID in _PackageHistory, so a resent
          // copy is caught by the duplicate check above.
          if( bValidateSignature )
          {
            package.Changes = new ChangePackager.ChangeSetArray();
            packageList.Add(new ActivePackage(package, null, "REGION_CRS_____"));
          }
        }
        else
        {
          // When not repackaged, the original package is kept and paired with any unapplied data
          // (null when none) under the last run's region.
          ChangePackager.Package unappliedData = unappliedPackager.MakePackage(package.DbSchema, package.SyncSchema, package.ProcSchema,
            description, sourceDatabaseID, package.PackageID, false);
          if( unappliedData != null )
          {
            log.DebugFormat("Package {0} contains unapplied data", package.PackageID);
          }
          packageList.Add(new ActivePackage(package, unappliedData, activeRegion));
        }

        // Each resulting package first gets a conflict entry if it has unapplied data, and is then
        // stored if storing was requested.
        foreach( ActivePackage activePackage in packageList )
        {
          if( activePackage.m_UnappliedData != null )
          {
            _AddConflictEntry(activePackage.m_AppliedData.PackageID, signer.Data.UserGUID, activePackage.m_UnappliedData);
          }

          if( bStorePackage )
          {
            DbBinaryReader sourceReader = (DbBinaryReader)rawStream;
            // Active package on a field database: it is copied unchanged into _ActivePackages at
            // the next order below APPLY_IDLE_OFFSET. The data and signature are copied on the
            // server from the reader's source row.
            if( !bIsMaster && DatabaseType != PdbSettings.PDB_DB_TYPE.eMaster_DB_Type )
            {
              int nextApplyOrder = GetNextActivePackageApplyOrder();
              log.InfoFormat("Storing active package at {0}", nextApplyOrder);
              string storeSql = @"
INSERT INTO _ActivePackages(ApplyOrder, PackageID, PackageData, Signature)
SELECT @applyOrder, @packageID, PackageData, Signature
FROM {SourceTable}
WHERE {SourceCondition};
  ";
              Database.ExecuteSqlWithAbort(
                storeSql.Format(new { SourceTable = sourceReader.TableName, SourceCondition = sourceReader.Condition }),
                DbExtensions.MakeSqlParameter("@applyOrder", nextApplyOrder, ParameterDirection.Input),
                DbExtensions.MakeSqlParameter("@packageID", activePackage.m_AppliedData.PackageID, ParameterDirection.Input));
            }
            else
            {
              // On the master, each stored package is numbered after the current highest
              // ApplyOrder. A repackaged entry is inserted with an empty signature and completed
              // below. An unchanged one is signed as-is with the master private key and keeps its
              // source bytes.
              if( DatabaseType == PdbSettings.PDB_DB_TYPE.eMaster_DB_Type )
              {
                signer.Data.ApplyOrder = Database.SqlQuery<long>("SELECT MAX(ApplyOrder) FROM _PackageHistory").Single() + 1;
                signer.Data.AffectedRegion = activePackage.m_AffectedRegion;
                if( bRepackaged )
                {
                  signature = "";
                }
                else
                {
                  log.DebugFormat("Master signing package as-is");
                  signer.Sign(GetLocalSetting("Private key"));
                  signature = signer.ToString();
                }
              }

              // A master package applied on a field database keeps the master's ApplyOrder and
              // signature exactly as received.
              log.InfoFormat("Storing master package at {0}", signer.Data.ApplyOrder);
              string storeSql = @"
INSERT INTO _PackageHistory(ApplyOrder, PackageID, Description, SourceDatabaseID, UserGUID, SignatureTime, _HashValue, AffectedRegion,
                            PackageData, Signature)
SELECT @masterApplyOrder, @packageID, @description, @sourceDatabaseID, @userGUID, @signatureTime, @hashValue, @affectedRegion,
       {SourcePackageData}, @signature
FROM {SourceTable}
WHERE {SourceCondition};
";
              // A repackaged entry starts with empty data (0x). Otherwise the original compressed
              // bytes are copied from the reader's source field.
              Database.ExecuteSqlWithAbort(
                storeSql.Format(new
                {
                  SourcePackageData = bRepackaged ? "0x" : sourceReader.FieldName,
                  SourceTable = sourceReader.TableName,
                  SourceCondition = sourceReader.Condition
                }),
                DbExtensions.MakeSqlParameter("@masterApplyOrder", signer.Data.ApplyOrder.Value, ParameterDirection.Input),
                DbExtensions.MakeSqlParameter("@packageID", activePackage.m_AppliedData.PackageID, ParameterDirection.Input),
                DbExtensions.MakeSqlParameter("@description", description, ParameterDirection.Input),
                DbExtensions.MakeSqlParameter("@sourceDatabaseID", sourceDatabaseID, ParameterDirection.Input),
                DbExtensions.MakeSqlParameter("@userGUID", signer.Data.UserGUID, ParameterDirection.Input),
                DbExtensions.MakeSqlParameter("@signatureTime", signer.Data.SignatureTime, ParameterDirection.Input),
                DbExtensions.MakeSqlParameter("@hashValue", signer.Data.HashValue.Raw, ParameterDirection.Input),
                DbExtensions.MakeSqlParameter("@affectedRegion", signer.Data.AffectedRegion, ParameterDirection.Input),
                DbExtensions.MakeSqlParameter("@signature", signature, ParameterDirection.Input));

              // Streams the rebuilt package's compressed JSON into the new row, takes the hash of
              // what was written, and only then signs with the master private key and stores the
              // signature.
              if( DatabaseType == PdbSettings.PDB_DB_TYPE.eMaster_DB_Type && bRepackaged )
              {
                log.DebugFormat("Master signing modified package");
                using( DbBinaryWriter bw = new DbBinaryWriter(
                  Database, "_PackageHistory", "PackageData", string.Format("ApplyOrder = {0}", signer.Data.ApplyOrder.Value), null) )
                {
                  signer.Data.HashValue = PackageFromJson(activePackage.m_AppliedData, bw);
                }
                signer.Sign(GetLocalSetting("Private key"));
                Database.ExecuteSqlWithAbort(
                  "UPDATE _PackageHistory SET Signature = @signature, SignatureTime = @signatureTime WHERE ApplyOrder = @masterApplyOrder",
                  DbExtensions.MakeSqlParameter("@masterApplyOrder", signer.Data.ApplyOrder.Value, ParameterDirection.Input),
                  DbExtensions.MakeSqlParameter("@signature", signer.ToString(), ParameterDirection.Input),
                  DbExtensions.MakeSqlParameter("@signatureTime", signer.Data.SignatureTime, ParameterDirection.Input));
              }

              // Once the package is in history, any copy of it still waiting in _ActivePackages
              // under the same ID is removed.
              log.DebugFormat("Removing package {0} from active table (if present)", packageID);
              Database.ExecuteSqlWithAbort("DELETE FROM _ActivePackages WHERE PackageID = @packageID",
                DbExtensions.MakeSqlParameter("@packageID", activePackage.m_AppliedData.PackageID, ParameterDirection.Input));
            }
          }
        }
      }
    }

    /// <summary>
    /// Undoes a package by applying the inverse of each change, starting with the last set and last
    /// row. Inserts are deleted, deletes are reinserted, and updates are applied with old and new
    /// swapped. The hash and signature are checked as in ApplyPackage. For an active package, its
    /// _UnresolvedConflicts entry shows what was never applied; those parts are left alone, and the
    /// entry is deleted at the end. The inverse changes run without a conflict tracker.
    /// </summary>
    public void RollbackPackage(Stream rawStream, string signature, ref OperationProgress progress)
    {
      using( LogProfiler.Format("Rolling back a package") )
      {
        ChangePackager.Package package;
        PdbHashValue dataHash;
        long packageSize;
        // Same reading chain as ApplyPackage, so the hash covers the compressed bytes, and the
        // chain is closed before Hash is read.
        using( SHA256 hasher = SHA256.Create() )
        using( StreamPositionTracker tracker = new StreamPositionTracker(rawStream) )
        using( BufferedStream bs = new BufferedStream(tracker, 1024 * 1024) )
        using( CryptoStream cs = new CryptoStream(bs, hasher, CryptoStreamMode.Read) )
        using( GZipStream gz = new GZipStream(cs, CompressionMode.Decompress) )
        using( StreamReader sr = new StreamReader(gz, Encoding.UTF8) )
        using( JsonTextReader jtr = new JsonTextReader(sr) )
        {
          package = new ChangePackager.Package((JObject)JToken.ReadFrom(jtr));
          while( jtr.Read() )
          {
            log.InfoFormat("RollbackPackage discarding extra token: \"{0}\"", jtr.TokenType);
          }
          jtr.Close();
          dataHash = (PdbHashValue)hasher.Hash;
          packageSize = tracker.Position;
        }

        Guid packageID = package.PackageID;
        PackageSignature signer = new PackageSignature(signature);
        bool bIsMaster = signer.Data.IsMaster;
        if( !dataHash.Equals(signer.Data.HashValue) )
        {
          throw CmnGeneral.DebugHelp.NEW_EXCEPTION("The data does not match the signature!");
        }
        if( bIsMaster )
        {
          if( !signer.IsValid(GetLocalSetting("Public key")) )
          {
            throw CmnGeneral.DebugHelp.NEW_EXCEPTION("Invalid signature!");
          }
        }
        else if( DatabaseType == PdbSettings.PDB_DB_TYPE.eMaster_DB_Type &&
          !signer.IsValid(LookupUserSigningKey(signer.Data.UserGUID, true)) )
        {
          throw CmnGeneral.DebugHelp.NEW_EXCEPTION("Invalid signature!");
        }

        log.DebugFormat("Rolling back {0} package {1} in {2} database", bIsMaster ? "master" : "active", packageID,
          DatabaseType == PdbSettings.PDB_DB_TYPE.eMaster_DB_Type ? "master" : "field");

        JObject conflictEntry;
        if( bIsMaster )
        {
          conflictEntry = null;
        }
        else
        {
          // Returns null when the package left no unapplied data behind.
          conflictEntry = _GetConflictEntry(packageID);
        }

        ChangePackager.ChangeSetArray changeSets = package.Changes;
        long totalChanges = 0;
        long completedChanges = 0;
        foreach( ChangePackager.ChangeSet changeSet in changeSets )
        {
          totalChanges += changeSet.Changes.Count;
        }
        long startingOperations = progress.CompletedOperations.Value;

        // Walking backwards undoes each change against the state it produced. For example, an
        // update to a row is reverted before the insert that created the row is removed.
        for( int chNdx = changeSets.Count - 1; chNdx >= 0; chNdx-- )
        {
          TABLE_ID eTableID = changeSets[chNdx].TableID;
          CHANGE_TYPE eChangeType = changeSets[chNdx].ChangeType;
          ChangePackager.ChangeArray changes = changeSets[chNdx].Changes;
          JObject conflictSet;
          if( conflictEntry == null )
          {
            conflictSet = null;
          }
          else
          {
            // A conflict set is matched when its ChangeIndex equals the set's position, and its
            // rows are matched the same way. SingleOrDefault throws if two entries share an index.
            conflictSet = ((JArray)conflictEntry["Changes"])
              .Where(conflictCh => chNdx == conflictCh["ChangeIndex"].ToObject<int>())
              .Select(conflictCh => (JObject)conflictCh)
              .SingleOrDefault();
          }
          TableOperations tableOps = Schema.GetTableOps(eTableID);

          for( int rowNdx = changes.Count - 1; rowNdx >= 0; rowNdx-- )
          {
            JObject keyValues = changes[rowNdx].Key;
            JObject oldValues = eChangeType == CHANGE_TYPE.INSERT ? null : changes[rowNdx].Old;
            JObject newValues = eChangeType == CHANGE_TYPE.DELETE ? null : changes[rowNdx].New;
            JObject conflictRow;
            if( conflictSet == null )
            {
              conflictRow = null;
            }
            else
            {
              conflictRow = ((JArray)conflictSet["Changes"])
                .Where(conflictR => rowNdx == conflictR["ChangeIndex"].ToObject<int>())
                .Select(conflictR => (JObject)conflictR)
                .SingleOrDefault();
            }

            // For an update, or for a row whose Disallowed flag is present and false, the fields
            // named in the conflict's Old and New were never applied. Those fields are removed
            // from both sides, so only applied fields are reverted. The row is left untouched when
            // it was kept out entirely: flagged Disallowed true, an unflagged non-update, or an
            // update with no fields left.
            if( conflictRow != null )
            {
              JToken disallowed = conflictRow["Disallowed"];
              if( eChangeType == CHANGE_TYPE.UPDATE || (disallowed != null && !disallowed.ToObject<bool>()) )
              {
                IEnumerable<string> oldNames = ((JObject)conflictRow["Old"]).Properties().Select(p => p.Name);
                IEnumerable<string> newNames = ((JObject)conflictRow["New"]).Properties().Select(p => p.Name);
                foreach( string name in oldNames.Union(newNames) )
                {
                  oldValues.Remove(name);
                  newValues.Remove(name);
                }
              }
              if( disallowed == null )
              {
                if( eChangeType == CHANGE_TYPE.UPDATE && (oldValues.Count > 0 || newValues.Count > 0) )
                {
                  conflictRow = null;
                }
              }
              else if( !disallowed.ToObject<bool>() )
              {
                conflictRow = null;
              }
            }

            if( conflictRow == null )
            {
              if( eChangeType == CHANGE_TYPE.INSERT )
              {
                _ApplyDelete(tableOps, keyValues, newValues, null, null);
              }
              else if( eChangeType == CHANGE_TYPE.DELETE )
              {
                _ApplyInsert(tableOps, keyValues, oldValues, null, null);
              }
              else
              {
                // Swapping old and new makes the update write the old values back.
                _ApplyUpdate(tableOps, keyValues, newValues, oldValues, null, null);
              }
            }

            completedChanges++;
            progress.CompletedOperations = startingOperations + packageSize * completedChanges / totalChanges;
            ReportTaskProgress(progress);
          }
        }

        // The conflict record is removed only after every row has been reverted.
        if( !bIsMaster && conflictEntry != null )
        {
          Database.ExecuteSqlWithAbort("DELETE FROM _UnresolvedConflicts WHERE PackageID = @packageID",
            DbExtensions.MakeSqlParameter("@packageID", packageID, ParameterDirection.Input));
        }
      }
    }

    /// <summary>
    /// Applies a package held in _ActivePackages by streaming its data straight from the row with
    /// that ApplyOrder. The package is not stored again.
    /// </summary>
    public void ApplyActivePackage(_ActivePackageEntry activePackage, ref OperationProgress progress)
    {
      using( SqlProcessor proc = new SqlProcessor(Database) )
      using( DbBinaryReader br = new DbBinaryReader(proc, "_ActivePackages", "PackageData",
        string.Format("ApplyOrder = {0}", activePackage.ApplyOrder), null) )
      {
        ApplyPackage(br, activePackage.Signature, ref progress, bStorePackage: false, bDirectToMaster: false, bValidateSignature: true);
      }
    }

    /// <summary>
    /// Inserts one row. Without a tracker the insert always happens. With one, the insert is
    /// disallowed as a whole if the row already exists or if the foreign-key or permission checks
    /// report a conflict. Otherwise, fields the table does not know are moved into the unapplied
    /// data. ReportConflicts runs in every tracked case so ApplyPackage's callback sees the result.
    /// </summary>
    protected void _ApplyInsert(TableOperations tableOps, JObject keyValues, JObject newValues,
      ConflictTracker conflictTracker = null, PdbUserManagement.PdbClaims claims = null)
    {
      using( LogProfiler.Format("Insert to table {0}:\n{1}", tableOps.TableID, keyValues) )
      {
        bool bApply = true;
        if( conflictTracker != null )
        {
          if( tableOps.DoesRowExist(Database, keyValues) )
          {
            conflictTracker.Disallow();
          }
          else
          {
            tableOps.CheckForeignKeys(conflictTracker, Database, keyValues, newValues, null);
            tableOps.CheckPermissions(claims, conflictTracker, this, keyValues);
          }
          if( conflictTracker.ConflictDetected )
          {
            conflictTracker.Disallow();
          }
          if( conflictTracker.IsDisallowed )
          {
            bApply = false;
          }
          else
          {
            foreach( string name in newValues.Properties().Select(p => p.Name).ToArray() )
            {
              if( !tableOps.MemberIndexMap.ContainsKey(name) )
              {
                conflictTracker.Remove(name, false);
              }
            }
          }
          conflictTracker.ReportConflicts();
        }

        if( bApply )
        {
          // The strict flag is passed only when StrictApply is on and the change is tracked. Undo
          // and forced changes never run strict.
          tableOps.DoInsert(Database, keyValues, newValues, StrictApply && conflictTracker != null);
          return;
        }
        log.DebugFormat("Insert was not applied");
      }
    }

    /// <summary>
    /// Deletes one row. With a tracker, a missing row, or any non-key field whose current value
    /// differs from the package's old value (SynchWriteDate excepted), counts as a conflict. Any
    /// conflict disallows the whole delete, because a row cannot be partly deleted. Example: old
    /// Name 'A' but current Name 'B' means Name is removed as a conflict, the delete is disallowed,
    /// and it is reported.
    /// </summary>
    protected void _ApplyDelete(TableOperations tableOps, JObject keyValues, JObject oldValues,
      ConflictTracker conflictTracker = null, PdbUserManagement.PdbClaims claims = null)
    {
      using( LogProfiler.Format("Delete from table {0}:\n{1}", tableOps.TableID, keyValues) )
      {
        bool bApply = true;
        if( conflictTracker != null )
        {
          JObject currentValues = tableOps.ReadFieldValues(Database, keyValues, null);
          if( currentValues == null )
          {
            conflictTracker.Disallow();
          }
          else
          {
            // Only NonKeyInfo members are compared, because the keys were already matched when the
            // row was read.
            foreach( TableOperations.SyncMemberInfo member in tableOps.NonKeyInfo )
            {
              if( !member.Name.Equals(PDB_SYNCH_WRITE_DATE, StringComparison.Ordinal) )
              {
                object currentValue = tableOps.GetFieldValue(currentValues, member.Name);
                object oldValue = tableOps.GetFieldValue(oldValues, member.Name);
                if( IsValueMismatched(currentValue, oldValue) )
                {
                  conflictTracker.Remove(member.Name, false);
                }
              }
            }
            tableOps.CheckPermissions(claims, conflictTracker, this, keyValues);
            if( conflictTracker.ConflictDetected )
            {
              conflictTracker.Disallow();
            }
          }
          if( conflictTracker.IsDisallowed )
          {
            bApply = false;
          }
          else
          {
            // Fields in the old values that the table does not know are reported as unapplied,
            // even though the delete goes ahead.
            foreach( string name in oldValues.Properties().Select(p => p.Name).ToArray() )
            {
              if( !tableOps.MemberIndexMap.ContainsKey(name) )
              {
                conflictTracker.Remove(name, false);
              }
            }
          }
          conflictTracker.ReportConflicts();
        }

        if( bApply )
        {
          tableOps.DoDelete(Database, keyValues, StrictApply && conflictTracker != null);
          return;
        }
        log.DebugFormat("Delete was not applied");
      }
    }

    /// <summary>
    /// Updates one row field by field, over the union of the old and new field names. Without a
    /// tracker, unknown names are dropped and the rest is applied. With one, each field whose
    /// current value no longer equals the package's old value is removed as a conflict, so
    /// concurrent edits to other fields still apply. The update is disallowed only when the row is
    /// gone or nothing is left to write.
    /// </summary>
    protected void _ApplyUpdate(TableOperations tableOps, JObject keyValues, JObject oldValues, JObject newValues,
      ConflictTracker conflictTracker = null, PdbUserManagement.PdbClaims claims = null)
    {
      using( LogProfiler.Format("Update to table {0}:\n{1}", tableOps.TableID, keyValues) )
      {
        bool bApply = true;
        // Field names are collected with the table's own name comparer, so lookups against
        // MemberIndexMap match in the same way.
        HashSet<string> fieldNames = new HashSet<string>(TableOperations.m_FieldNameComparer);
        foreach( JProperty prop in oldValues.Properties() )
        {
          fieldNames.Add(prop.Name);
        }
        foreach( JProperty prop in newValues.Properties() )
        {
          fieldNames.Add(prop.Name);
        }
        if( conflictTracker == null )
        {
          foreach( string name in fieldNames.ToArray() )
          {
            if( !tableOps.MemberIndexMap.ContainsKey(name) )
            {
              fieldNames.Remove(name);
            }
          }
        }

        // An update with no fields, after filtering, is skipped and logged rather than treated as
        // a conflict.
        if( !fieldNames.Any() )
        {
          bApply = false;
          log.InfoFormat("Ignoring empty update to table {0}:\n{1}", tableOps.TableID, keyValues);
        }
        else if( conflictTracker != null )
        {
          // Only the fields being touched are read, so changes to other columns never cause a
          // conflict.
          JObject currentValues = tableOps.ReadFieldValues(Database, keyValues, fieldNames);
          if( currentValues == null )
          {
            conflictTracker.Disallow();
          }
          else
          {
            // Example: old {Name:'A', Qty:1}, new {Name:'B', Qty:2}, current {Name:'X', Qty:1}.
            // Name is removed as a conflict, while Qty matches and is still written.
            foreach( string name in fieldNames )
            {
              if( !tableOps.MemberIndexMap.ContainsKey(name) )
              {
                conflictTracker.Remove(name, false);
              }
              else if( !name.Equals(PDB_SYNCH_WRITE_DATE, StringComparison.Ordinal) )
              {
                object currentValue = tableOps.GetFieldValue(currentValues, name);
                object oldValue = tableOps.GetFieldValue(oldValues, name);
                if( IsValueMismatched(currentValue, oldValue) )
                {
                  conflictTracker.Remove(name, false);
                }
              }
            }
            tableOps.CheckForeignKeys(conflictTracker, Database, keyValues, newValues, fieldNames);
            tableOps.CheckPermissions(claims, conflictTracker, this, keyValues);
          }

          // After a conflict, the fields to write are collected again from oldValues and newValues
          // as they now stand. If none remain, the whole update is disallowed.
          if( conflictTracker.ConflictDetected )
          {
            fieldNames.Clear();
            foreach( JProperty prop in oldValues.Properties() )
            {
              fieldNames.Add(prop.Name);
            }
            foreach( JProperty prop in newValues.Properties() )
            {
              fieldNames.Add(prop.Name);
            }
            if( !fieldNames.Any() )
            {
              conflictTracker.Disallow();
            }
          }
          if( conflictTracker.IsDisallowed )
          {
            bApply = false;
          }
          conflictTracker.ReportConflicts();
        }

        if( bApply )
        {
          tableOps.DoUpdate(Database, keyValues, newValues, fieldNames, StrictApply && conflictTracker != null);
          return;
        }
        log.DebugFormat("Update was not applied");
      }
    }

    /// <summary>
    /// Saves the unapplied part of a package in _UnresolvedConflicts, flagged with whether it arose
    /// on the master. The row is inserted with empty data first, so DbBinaryWriter can then stream
    /// the compressed JSON into that row's UnappliedData, located by PackageID.
    /// </summary>
    protected void _AddConflictEntry(Guid packageID, string userGuid, ChangePackager.Package unappliedData)
    {
      string sql = @"
INSERT INTO _UnresolvedConflicts(PackageID, IsMasterConflict, UserGUID, UnappliedData)
VALUES (@packageID, @bIsMasterConflict, @userGUID, 0x);
";
      Database.ExecuteSqlWithAbort(sql,
        DbExtensions.MakeSqlParameter("@packageID", packageID, ParameterDirection.Input),
        DbExtensions.MakeSqlParameter("@bIsMasterConflict", DatabaseType == PdbSettings.PDB_DB_TYPE.eMaster_DB_Type, ParameterDirection.Input),
        DbExtensions.MakeSqlParameter("@userGUID", userGuid, ParameterDirection.Input));

      // PackageID is a Guid, so the formatted condition contains only hex digits and dashes.
      string whereCondition = string.Format("PackageID = N'{0}'", packageID.ToString());
      using( DbBinaryWriter bw = new DbBinaryWriter(Database, "_UnresolvedConflicts", "UnappliedData", whereCondition, null) )
      {
        PackageFromJson(unappliedData, bw);
      }
    }

    /// <summary>
    /// Returns the stored unapplied data as a JSON object, or null when the package has no entry.
    /// The existence check reads the row with its data blanked. Only then is the blob streamed and
    /// decompressed.
    /// </summary>
    protected JObject _GetConflictEntry(Guid packageID)
    {
      JObject returnVal;
      string sql = @"
SELECT PackageID, IsMasterConflict, UserGUID, 0x AS UnappliedData
FROM _UnresolvedConflicts
WHERE PackageID = @packageID;
";
      if( Database.SqlQuery<_UnresolvedConflict>(sql,
        DbExtensions.MakeSqlParameter("@packageID", packageID, ParameterDirection.Input)).SingleOrDefault() == null )
      {
        returnVal = null;
      }
      else
      {
        string whereCondition = string.Format("PackageID = N'{0}'", packageID.ToString());
        using( SqlProcessor proc = new SqlProcessor(Database) )
        using( DbBinaryReader br = new DbBinaryReader(proc, "_UnresolvedConflicts", "UnappliedData", whereCondition, null) )
        using( BufferedStream bs = new BufferedStream(br, 1024 * 1024) )
        using( SHA256 hasher = SHA256.Create() )
        using( CryptoStream cs = new CryptoStream(bs, hasher, CryptoStreamMode.Read) )
        using( GZipStream gz = new GZipStream(cs, CompressionMode.Decompress) )
        using( StreamReader sr = new StreamReader(gz, Encoding.UTF8) )
        using( JsonTextReader jtr = new JsonTextReader(sr) )
        {
          returnVal = (JObject)JToken.ReadFrom(jtr);
        }
      }
      return returnVal;
    }

    /// <summary>
    /// Adds a marker row to the change log with TableID None, ChangeType -1 and empty FieldValues,
    /// carrying a PackageStatus that holds only the description. Its ReserveTime lies seven days in
    /// the past, so ReservePendingChanges never treats it as a live claim. Instead it resumes from
    /// this status and picks up the description.
    /// </summary>
    public void AddChangeDescription(string description)
    {
      PackageStatus status = new PackageStatus
      {
        ReserveTime = DateTime.UtcNow - TimeSpan.FromDays(7),
        Description = description
      };

      string sql = @"
INSERT INTO [dbo].[_ChangeLog](TableID, ChangeType, ModTime, FieldValues, PackageState)
VALUES ({TableID}, -1, GETUTCDATE(), N'', @state);
";
      sql = sql.Format(new { TableID = (int)TABLE_ID.None });

      string jsonPackageState = JObject.FromObject(status).ToString();
      this.ExecuteSqlWithAbort(sql, DbExtensions.MakeSqlParameter("@state", jsonPackageState, ParameterDirection.Input));
    }

    public _ChangeLogEntry[]? ReservePendingChanges(long taskID, out PackageStatus status)
    {
      // Do a quick check if there is any unpackaged data
      _ChangeLogEntry[]? changeLog = null;
      // Zero means the log is empty. In that case nothing below runs, and the method returns null
      // with a null status.
      long unpackagedSize = GetUnpackagedSize();
      status = null;
      if( unpackagedSize > 0 )
      {
        // Reservation times use the database clock, so the clocks of different callers do not
        // matter.
        DateTime now = Database.SqlQuery<DateTime>("SELECT GETUTCDATE()").Single();

        // Make sure that we can deal with all of the tables in the change log
        foreach( TABLE_ID tableid in Schema.TableSyncOrder )
        {
          // Fails early if any synced table has no TableOperations, before anything is claimed.
          Schema.GetTableOps(tableid); // Throws if unknown
        }

        // Re-apply the idle packages so the user can see the effects of their
        // changes while editing.
        long idleSize = GetIdleSize();
        // Idle packages are re-applied before packaging, so the new packages are built on top of
        // them.
        if( idleSize > 0 )
        {
          OperationProgress progress = new OperationProgress
          {
            TotalOperations = idleSize,
            CompletedOperations = 0
          };
          ReApplyLocalPackages(ref progress);
        }

        // Writes each ModUser row over the matching PdbUserAccount row, or inserts it if there is
        // none, and then empties ModUser. This happens before the change log is read.
        string sql = @"
IF( EXISTS(SELECT 1 FROM ModUser) )
BEGIN
  MERGE PdbUserAccount AS u
  USING ModUser AS m
  ON (u.UserGUID = m.UserGUID)
  WHEN MATCHED THEN
    UPDATE SET u.UserName = m.UserName, u.FullName = m.FullName, u.Description = m.Description, u.Passwrd = m.Passwrd, u.Privilege = m.Privilege,
                u.bUserMustChange = m.bUserMustChange, u.bUserCannotChange = m.bUserCannotChange, u.bAccountDisabled = m.bAccountDisabled,
                u.DateModified = m.DateModified, u.DateCreated = m.DateCreated, u.DateSynch = m.DateSynch, u.bIsDel = m.bIsDel, u.DeleteInfo = m.DeleteInfo,
                u.RegionGuid = m.RegionGuid, u.RegionDate = m.RegionDate, u.PhoneNo = m.PhoneNo, u.Email = m.Email, u.CustomInfo1 = m.CustomInfo1,
                u.CustomInfo2 = m.CustomInfo2, u.CustomInfo3 = m.CustomInfo3, u.LastModBy = m.LastModBy, u.CreatorGuid = m.CreatorGuid, u.PswdChngDate = m.PswdChngDate,
                u.PrevPasswrd1 = m.PrevPasswrd1, u.PrevPasswrd2 = m.PrevPasswrd2, u.PrevPasswrd3 = m.PrevPasswrd3, u.PrevPasswrd4 = m.PrevPasswrd4,
                u.FeatureMask = m.FeatureMask, u.SynchWriteDate = m.SynchWriteDate, u.StatFlg = m.StatFlg, u.bLocked = m.bLocked, u.AdSid = m.AdSid, u.LockInfo = m.LockInfo
  WHEN NOT MATCHED THEN
    INSERT (UserGUID, UserName, FullName, Description, Passwrd, Privilege, bUserMustChange, bUserCannotChange, bAccountDisabled,
            DateModified, DateCreated, DateSynch, bIsDel, DeleteInfo, RegionGuid, RegionDate, PhoneNo, Email, CustomInfo1,
            CustomInfo2, CustomInfo3, LastModBy, CreatorGuid, PswdChngDate, PrevPasswrd1, PrevPasswrd2, PrevPasswrd3, PrevPasswrd4,
            FeatureMask, SynchWriteDate, StatFlg, bLocked, AdSid, LockInfo)
    VALUES (m.UserGUID, m.UserName, m.FullName, m.Description, m.Passwrd, m.Privilege, m.bUserMustChange, m.bUserCannotChange, m.bAccountDisabled,
            m.DateModified, m.DateCreated, m.DateSynch, m.bIsDel, m.DeleteInfo, m.RegionGuid, m.RegionDate, m.PhoneNo, m.Email, m.CustomInfo1,
            m.CustomInfo2, m.CustomInfo3, m.LastModBy, m.CreatorGuid, m.PswdChngDate, m.PrevPasswrd1, m.PrevPasswrd2, m.PrevPasswrd3, m.PrevPasswrd4,
            m.FeatureMask, m.SynchWriteDate, m.StatFlg, m.bLocked, m.AdSid, m.LockInfo);

  DELETE FROM ModUser;
END;
";
        // The log rows come back with FieldValues blanked. ProcessChangeLogEntry later streams
        // each one. The XLOCK holds the rows within the context's serializable transaction.
        this.ExecuteSqlWithAbort(sql);

        // Collect all the pending changes -- and prevent other threads from
        // adding changes during the next operations
        changeLog = Database.SqlQuery<_ChangeLogEntry>(@"
SELECT ChangeID, TableID, ChangeType, ModTime, N'' AS FieldValues, PackageState, NULL AS PackageData
FROM _ChangeLog WITH (XLOCK) ORDER BY ChangeID").ToArray();

        // See if another task has a reservation on these changes already
        if( changeLog[0].PackageState != null )
        {
          // Example: a claim made at 10:00:00 expires at 10:00:30. Another task asking at 10:00:10
          // is refused. At 10:00:31, or for the same task, the call resumes from the saved status.
          // A claim whose expiry lies more than two minutes ahead is also treated as stale.
          PackageStatus activeReserve = JObject.Parse(changeLog[0].PackageState).ToObject<PackageStatus>();
          // Check if a different task currently holds the reservation to
          // these changes
          if( (now <= activeReserve.ReserveTime) &&
            (now > activeReserve.ReserveTime - TimeSpan.FromMinutes(2)) &&
            (taskID != activeReserve.TaskID) )
          {
            // Tell the caller that we can't process the changes -- return
            // null.
            changeLog = null;
          }
          else
          {
            // Resume from the saved status
            status = activeReserve;
          }
        }

        // Count the operations and lock them with a timestamp so that other
        // threads or instances can't claim the same work.
        if( changeLog != null )
        {
          // A fresh claim starts at the first row's ChangeID and at row 0.
          if( status == null )
          {
            // Start a new reservation
            status = new PackageStatus();
            status.CurrentChangeID = changeLog[0].ChangeID;
            status.CurrentRow = 0;
          }
          else if( (status.CurrentChangeID == 0) &&
            (status.CurrentRow == 0) &&
            (status.ReservedChangeID == 0) )
          {
            // This package was saved early and didn't contain any data.
            // We need to start from the beginning of the list.
            status.CurrentChangeID = changeLog[0].ChangeID;
          }
          else if( status.CurrentChangeID != changeLog[0].ChangeID )
          {
            // A resumed claim must point at the first remaining row. Any other ID means the log no
            // longer matches the saved status.
            throw CmnGeneral.DebugHelp.NEW_EXCEPTION("Unexpected change ID ({0} != {1})!",
              status.CurrentChangeID, changeLog[0].ChangeID);
          }

          // Example: pending rows 17 to 42 give CurrentChangeID 17, ReservedChangeID 42 and
          // ReserveTime now plus 30 s. The status is written back into row 17's PackageState.
          status.TaskID = taskID;
          status.ReserveTime = now + TimeSpan.FromSeconds(30);
          status.ReservedChangeID = changeLog.Last().ChangeID;
          status.UnpackagedSize = unpackagedSize;

          string jsonPackageState = JObject.FromObject(status).ToString();
          this.ExecuteSqlWithAbort(@"
UPDATE _ChangeLog
SET PackageState = @status
WHERE ChangeID = @changeID;",
            DbExtensions.MakeSqlParameter("@status", jsonPackageState, ParameterDirection.Input),
            DbExtensions.MakeSqlParameter("@changeID", status.CurrentChangeID, ParameterDirection.Input));
        }
      }
      return changeLog;
    }

    /// <summary>
    /// Moves the claim's expiry to 30 seconds past the database's current time, but only if the
    /// same task still holds the claim and it has not expired; otherwise it throws. The first row
    /// is read under XLOCK, so the check and the update cannot interleave with another task.
    /// </summary>
    public void ExtendReservation(PackageStatus status)
    {
      var reservationInfo = Database.SqlQuery<PackageReservationInfo>(@"
SELECT TOP(1) ChangeID, PackageState, GETUTCDATE() AS DbTime
FROM _ChangeLog WITH (XLOCK) ORDER BY ChangeID").Single();
      PackageStatus activeReserve = JObject.Parse(reservationInfo.PackageState).ToObject<PackageStatus>();
      if( activeReserve.TaskID != status.TaskID ||
        ((reservationInfo.DbTime) > activeReserve.ReserveTime) )
      {
        throw CmnGeneral.DebugHelp.NEW_EXCEPTION("Change log reservation expired!");
      }

      activeReserve.ReserveTime = reservationInfo.DbTime + TimeSpan.FromSeconds(30);
      this.ExecuteSqlWithAbort(@"
UPDATE _ChangeLog
SET PackageState = @status
WHERE ChangeID = @changeID;",
        DbExtensions.MakeSqlParameter("@status", JObject.FromObject(activeReserve).ToString(), ParameterDirection.Input),
        DbExtensions.MakeSqlParameter("@changeID", reservationInfo.ChangeID, ParameterDirection.Input));
    }

    /// <summary>
    /// Stores finished packages and deletes the change-log rows they came from, after checking the
    /// claim as ExtendReservation does. On the master, each package goes to _PackageHistory with
    /// the next ApplyOrder and its region, signed with the master private key. On a field database
    /// it goes to _ActivePackages below APPLY_IDLE_OFFSET, tagged with the active regions and
    /// signed with the active user's key. Each row is inserted with empty data, the compressed JSON
    /// is streamed in, and the signature is made from the hash of what was written.
    /// </summary>
    public void WritePackagesToDatabase(IEnumerable<ActivePackage> packageList, PackageStatus status)
    {
      var reservationInfo = Database.SqlQuery<PackageReservationInfo>(@"
SELECT TOP(1) ChangeID, PackageState, GETUTCDATE() AS DbTime
FROM _ChangeLog WITH (XLOCK) ORDER BY ChangeID").Single();
      PackageStatus activeReserve = JObject.Parse(reservationInfo.PackageState).ToObject<PackageStatus>();
      if( activeReserve.TaskID != status.TaskID ||
        ((reservationInfo.DbTime) > activeReserve.ReserveTime) )
      {
        throw CmnGeneral.DebugHelp.NEW_EXCEPTION("Change log reservation expired!");
      }

      // Prepare the package signer
      PackageSignature signer = new PackageSignature();
      // One signer serves every package. On the master, ApplyOrder, region and hash are set per
      // package. On a field database only the hash changes per package.
      signer.Data.SignatureTime = DateTime.UtcNow;
      signer.Data.AffectedRegion = null;
      signer.Data.ApplyOrder = null;
      if( DatabaseType != PdbSettings.PDB_DB_TYPE.eMaster_DB_Type )
      {
        var allSelectedPullRegions = GetActiveRegions();
        signer.Data.AffectedRegion = PdbDataContext.MakeSelectedRegionString(allSelectedPullRegions);
      }
      signer.Data.UserGUID = PdbUserManagement.PdbClaims.ActiveUserGUID;

      foreach( ActivePackage activePackage in packageList )
      {
        var appliedData = activePackage.m_AppliedData;
        if( DatabaseType == PdbSettings.PDB_DB_TYPE.eMaster_DB_Type )
        {
          signer.Data.ApplyOrder = Database.SqlQuery<long>("SELECT MAX(ApplyOrder) FROM _PackageHistory").Single() + 1;

          // If it is a master db, move the package to the history table
          signer.Data.AffectedRegion = activePackage.m_AffectedRegion;

          log.InfoFormat("Creating master package {0}", appliedData.PackageID);
          this.ExecuteSqlWithAbort(@"
INSERT INTO _PackageHistory(ApplyOrder, PackageID, Description, SourceDatabaseID, UserGUID, SignatureTime, _HashValue, AffectedRegion,
                            PackageData, Signature)
VALUES (@masterApplyOrder, @packageID, @description, @sourceDatabaseID, @userGUID, @signatureTime, 0x, @affectedRegion,
        0x, N'');
",
            DbExtensions.MakeSqlParameter("@masterApplyOrder", signer.Data.ApplyOrder.Value, ParameterDirection.Input),
            DbExtensions.MakeSqlParameter("@packageID", appliedData.PackageID, ParameterDirection.Input),
            DbExtensions.MakeSqlParameter("@description", appliedData.Description, ParameterDirection.Input),
            DbExtensions.MakeSqlParameter("@sourceDatabaseID", appliedData.SourceDatabaseID, ParameterDirection.Input),
            DbExtensions.MakeSqlParameter("@userGUID", signer.Data.UserGUID, ParameterDirection.Input),
            DbExtensions.MakeSqlParameter("@signatureTime", signer.Data.SignatureTime, ParameterDirection.Input),
            DbExtensions.MakeSqlParameter("@affectedRegion", signer.Data.AffectedRegion, ParameterDirection.Input));

          using( DbBinaryWriter bw = new DbBinaryWriter(
            Database, "_PackageHistory", "PackageData", string.Format("ApplyOrder = {0}", signer.Data.ApplyOrder.Value), null) )
          {
            signer.Data.HashValue = PackageFromJson(appliedData, bw);
          }

          // Sign the data
          signer.Sign(GetLocalSetting("Private key"));
          this.ExecuteSqlWithAbort(
            "UPDATE _PackageHistory SET _HashValue = @hashValue, Signature = @signature, SignatureTime = @signatureTime WHERE ApplyOrder = @applyOrder",
            DbExtensions.MakeSqlParameter("@applyOrder", signer.Data.ApplyOrder.Value, ParameterDirection.Input),
            DbExtensions.MakeSqlParameter("@hashValue", signer.Data.HashValue.Raw, ParameterDirection.Input),
            DbExtensions.MakeSqlParameter("@signature", signer.ToString(), ParameterDirection.Input),
            DbExtensions.MakeSqlParameter("@signatureTime", signer.Data.SignatureTime, ParameterDirection.Input));
        }
        else
        {
          // If it is a active db, move the package to the active packages
          int nextApplyOrder = GetNextActivePackageApplyOrder();

          log.InfoFormat("Creating active package {0}", appliedData.PackageID);
          this.ExecuteSqlWithAbort(@"
INSERT INTO _ActivePackages(ApplyOrder, PackageData, Signature, PackageID)
VALUES (@applyOrder, 0x, N'', @packageID);
",
            DbExtensions.MakeSqlParameter("@applyOrder", nextApplyOrder, ParameterDirection.Input),
            DbExtensions.MakeSqlParameter("@packageID", appliedData.PackageID, ParameterDirection.Input));

          using( DbBinaryWriter bw = new DbBinaryWriter(
            Database, "_ActivePackages", "PackageData", string.Format("ApplyOrder = {0}", nextApplyOrder), null) )
          {
            signer.Data.HashValue = PackageFromJson(appliedData, bw);
          }

          // Sign the data
          signer.Sign(PdbUserManagement.PdbClaims.ActiveSignatureKey);
          this.ExecuteSqlWithAbort("UPDATE _ActivePackages SET Signature = @signature WHERE ApplyOrder = @applyOrder",
            DbExtensions.MakeSqlParameter("@applyOrder", nextApplyOrder, ParameterDirection.Input),
            DbExtensions.MakeSqlParameter("@signature", signer.ToString(), ParameterDirection.Input));
        }
      }

      // Delete from the change log all reserved changes
      this.ExecuteSqlWithAbort("DELETE FROM _ChangeLog WHERE ChangeID < @currentChangeID",
        DbExtensions.MakeSqlParameter("@currentChangeID", status.CurrentChangeID, ParameterDirection.Input));
      // Only rows before CurrentChangeID are deleted, so the row the status points at stays. If
      // that row was only partly packaged (CurrentRow > 0), its state is rewritten with an expiry
      // one second in the past. The next ReservePendingChanges, by any task, then resumes at that
      // row without waiting.
      if( status.CurrentRow > 0 )
      {
        status.ReserveTime = reservationInfo.DbTime - TimeSpan.FromSeconds(1);
        status.ReservedChangeID = 0;
        status.UnpackagedSize = 0;

        string jsonPackageState = JObject.FromObject(status).ToString();
        this.ExecuteSqlWithAbort(@"
UPDATE _ChangeLog
SET PackageState = @status
WHERE ChangeID = @changeID;",
          DbExtensions.MakeSqlParameter("@status", jsonPackageState, ParameterDirection.Input),
          DbExtensions.MakeSqlParameter("@changeID", status.CurrentChangeID, ParameterDirection.Input));
      }
    }

    /// <summary>
    /// Row shape for the reservation queries: the first change-log row's ID and JSON state, plus
    /// the database time read in the same statement.
    /// </summary>
    protected class PackageReservationInfo
    {
      public Int32 ChangeID { get; set; }
      public string? PackageState { get; set; }
      public DateTime DbTime { get; set; }
    }

    /// <summary>
    /// Claim and progress state, stored as JSON in the first change-log row's PackageState.
    /// CurrentChangeID and CurrentRow mark where packaging resumes. ReservedChangeID is the last
    /// row the claim covers, and ReserveTime is the claim's expiry in database UTC time.
    /// </summary>
    public class PackageStatus
    {
      public long TaskID { get; set; }
      public DateTime ReserveTime { get; set; }
      public int ReservedChangeID { get; set; }
      public long UnpackagedSize { get; set; }
      public int CurrentChangeID { get; set; }
      public int CurrentRow { get; set; }
      public string Description { get; set; }
    }

    /// <summary>
    /// Pairs a package that was applied with the part that was not (null when none) and the region
    /// the package is filed under.
    /// </summary>
    public class ActivePackage
    {
      public ChangePackager.Package m_AppliedData;
      public ChangePackager.Package m_UnappliedData;
      public string m_AffectedRegion;

      public ActivePackage(ChangePackager.Package appliedData, ChangePackager.Package unappliedData, string affectedRegion)
      {
        this.m_AppliedData = appliedData;
        this.m_UnappliedData = unappliedData;
        this.m_AffectedRegion = affectedRegion;
      }
    }

    /// <summary>
    /// Turns one change-log row's XML field values into changes in packager, starting at
    /// status.CurrentRow and advancing it for each row handled. When a row's region differs from
    /// activeRegion, the open run is closed into packageList and a new run begins. Returns false
    /// once the open package passes 1 MiB, or passes 2 MiB together with the packages already
    /// built, so the caller can cut a package and resume later. Returns true when the entry is
    /// finished.
    /// </summary>
    public static bool ProcessChangeLogEntry(SqlProcessor proc, PackageStatus status,
      PdbSettings.PDB_DB_TYPE eDatabaseType, _ChangeLogEntry ch,
      XmlReaderSettings xmlSettings, char[] textBuffer, Guid sourceDatabaseID, ChangePackager packager,
      List<ActivePackage> packageList, ref string activeRegion, out int dbSchema, out int syncSchema, out int procSchema,
      Action<int> reportCharactersProcessed)
    {
      bool returnVal = true;

      int currentChars = 0;
      int rowIndex = 0;

      dbSchema = 0;
      syncSchema = 0;
      procSchema = 0;

      using( LogProfiler.Format("Processing {0} on table {1} (ID: {2})", ch.ChangeType, ch.TableID, ch.ChangeID) )
      {
        // Size of the packages already produced, so the 2 MiB limit counts all output. It grows as
        // runs are closed below.
        int startingPackagesSize = packageList.Sum(p => (p.m_AppliedData == null ? 0 : p.m_AppliedData.EstimatedSize) +
                                            (p.m_UnappliedData == null ? 0 : p.m_UnappliedData.EstimatedSize));
        packager.OpenChangeSet(ch.TableID, ch.ChangeType, ch.ModTime, -1);
        // FieldValues is streamed as text from its row. tr.CharsProcessed drives the character
        // deltas passed to reportCharactersProcessed.
        using( DbTextReader tr = new DbTextReader(proc, "_ChangeLog", "FieldValues", string.Format("ChangeID = {0}", ch.ChangeID), null) )
        using( XmlReader xtr = XmlReader.Create(tr, xmlSettings) )
        {
          while( xtr.Read() )
          {
            // The schema numbers come from attributes of the depth-0 root element. A missing or
            // non-numeric attribute leaves 0.
            if( xtr.Depth == 0 &&
              xtr.NodeType == XmlNodeType.Element &&
              xtr.Name.Equals("root", StringComparison.Ordinal) &&
              xtr.HasAttributes )
            {
              string? dbSchemaAttr = xtr.GetAttribute("DbSchema");
              string? syncSchemaAttr = xtr.GetAttribute("SyncSchema");
              string? procSchemaAttr = xtr.GetAttribute("ProcSchema");
              int.TryParse(dbSchemaAttr, out dbSchema);
              int.TryParse(syncSchemaAttr, out syncSchema);
              int.TryParse(procSchemaAttr, out procSchema);
            }
            if( xtr.Depth == 1 &&
              xtr.NodeType == XmlNodeType.Element &&
              xtr.Name.Equals("row", StringComparison.Ordinal) )
            {
              // Skip entries that have already been processed
              if( rowIndex < status.CurrentRow )
              {
                // Skip onto the end of the row node
                do
                {
                  // Advances to this row's end tag without parsing it. currentChars is not moved
                  // here, so the skipped characters are counted in the next delta reported.
                  if( !xtr.Read() )
                  {
                    throw CmnGeneral.DebugHelp.NEW_EXCEPTION("Could not read row nodes!");
                  }
                }
                while( xtr.Depth != 1 ||
                  xtr.NodeType != XmlNodeType.EndElement ||
                  !xtr.Name.Equals("row", StringComparison.Ordinal) );
                reportCharactersProcessed(0);
              }
              else
              {
                JObject keyValues = new JObject();
                JObject oldValues = new JObject();
                JObject newValues = new JObject();
                string? oldRegion = null;
                string? newRegion = null;

                // Reads child elements until the row closes. Each depth-2 element is one column.
                while( true )
                {
                  if( !xtr.Read() )
                  {
                    throw CmnGeneral.DebugHelp.NEW_EXCEPTION("Could not read row nodes!");
                  }
                  if( xtr.Depth == 1 && xtr.NodeType == XmlNodeType.EndElement && xtr.Name.Equals("row", StringComparison.Ordinal) ) break;
                  try
                  {
                    if( xtr.Depth == 2 && xtr.NodeType == XmlNodeType.Element )
                    {
                      JToken jvalue;
                      string sElementName = xtr.Name;
                      // Moves to the element's first text, to a nested element, or to its own end
                      // tag when the element is empty.
                      do
                      {
                        if( !xtr.Read() )
                        {
                          throw CmnGeneral.DebugHelp.NEW_EXCEPTION("Could not read field value!");
                        }
                      }
                      while( xtr.NodeType != XmlNodeType.Text &&
                        xtr.NodeType != XmlNodeType.Element &&
                        (xtr.NodeType != XmlNodeType.EndElement ||
                          !xtr.Name.Equals(sElementName, StringComparison.Ordinal)) );

                      if( xtr.NodeType == XmlNodeType.Text )
                      {
                        int nRead;
                        JArray strList = null;
                        string partialVal = "";
                        // Text is read in chunks the size of textBuffer. A single chunk becomes a
                        // plain string. Two or more chunks become a PackagedValue holding the list
                        // of pieces. Example: with a 4096-character buffer, a 10000-character
                        // value may arrive as three strings.
                        while( (nRead = xtr.ReadValueChunk(textBuffer, 0, textBuffer.Length)) > 0 )
                        {
                          if( partialVal.Length == 0 )
                          {
                            partialVal = new string(textBuffer, 0, nRead);
                          }
                          else
                          {
                            if( strList == null )
                            {
                              strList = new JArray();
                              strList.Add(JToken.FromObject(partialVal));
                            }
                            strList.Add(JToken.FromObject(new string(textBuffer, 0, nRead)));
                          }

                          int chunkCharDelta = tr.CharsProcessed - currentChars;
                          currentChars = tr.CharsProcessed;
                          reportCharactersProcessed(chunkCharDelta);
                        }
                        if( strList == null )
                        {
                          jvalue = JToken.FromObject(partialVal);
                        }
                        else
                        {
                          jvalue = (JObject)new PackagedValue(strList);
                        }
                      }
                      else if( xtr.NodeType == XmlNodeType.Element )
                      {
                        // Nested XML content is kept as its outer XML string.
                        jvalue = xtr.ReadOuterXml();
                      }
                      else
                      {
                        jvalue = JToken.FromObject("");
                      }

                      // A Key_, Old_ or New_ prefix is cut off to get the column name. Old_ values
                      // are dropped for inserts and New_ values for deletes. _OldRegion and
                      // _NewRegion give the row's region before and after the change. Any other
                      // name throws.
                      if( sElementName.StartsWith("Key_", StringComparison.Ordinal) )
                      {
                        keyValues[sElementName.Substring(4)] = jvalue;
                      }
                      else if( sElementName.StartsWith("Old_", StringComparison.Ordinal) )
                      {
                        if( ch.ChangeType != CHANGE_TYPE.INSERT )
                        {
                          oldValues[sElementName.Substring(4)] = jvalue;
                        }
                      }
                      else if( sElementName.StartsWith("New_", StringComparison.Ordinal) )
                      {
                        if( ch.ChangeType != CHANGE_TYPE.DELETE )
                        {
                          newValues[sElementName.Substring(4)] = jvalue;
                        }
                      }
                      else if( sElementName.Equals("_OldRegion", StringComparison.OrdinalIgnoreCase) )
                      {
                        oldRegion = jvalue.ToObject<string>();
                      }
                      else if( sElementName.Equals("_NewRegion", StringComparison.OrdinalIgnoreCase) )
                      {
                        newRegion = jvalue.ToObject<string>();
                      }
                      else
                      {
                        throw CmnGeneral.DebugHelp.NEW_EXCEPTION("Invalid column name!");
                      }

                      // Skips to the element's end tag when reading the value stopped before it.
                      if( xtr.NodeType != XmlNodeType.EndElement ||
                        !xtr.Name.Equals(sElementName, StringComparison.Ordinal) )
                      {
                        do
                        {
                          if( !xtr.Read() )
                          {
                            throw CmnGeneral.DebugHelp.NEW_EXCEPTION("Could not read field end!");
                          }
                        } while( xtr.NodeType != XmlNodeType.EndElement ||
                          !xtr.Name.Equals(sElementName, StringComparison.Ordinal) );
                      }
                    }
                  }
                  catch( Exception e )
                  {
                    log.ErrorFormat("Error processing row {0} at ChangeID {1}", keyValues, ch.ChangeID);
                    // Logs the row's keys and ChangeID, then rethrows with the original exception
                    // as the inner one.
                    throw new Exception(e.Message, e);
                  }
                }

                // Check if this data can be ignored because we have since
                // deleted it.
                if( keyValues.Count == 0 )
                {
                  // A row with no key columns is skipped. Neither CurrentRow nor rowIndex advances
                  // for it.
                  continue;
                }

                // A missing region defaults to REGION_NIS______. Inserts are filed under the new
                // region, and updates and deletes under the old one. This is the same choice
                // ApplyPackage makes on the master.
                if( newRegion == null ) newRegion = "REGION_NIS______";
                if( oldRegion == null ) oldRegion = "REGION_NIS______";
                string affectedRegion;
                switch( ch.ChangeType )
                {
                case CHANGE_TYPE.INSERT: affectedRegion = newRegion; break;
                case CHANGE_TYPE.UPDATE: affectedRegion = oldRegion; break;
                case CHANGE_TYPE.DELETE: affectedRegion = oldRegion; break;
                default: throw CmnGeneral.DebugHelp.NEW_EXCEPTION("Invalid change type!");
                }
                if( affectedRegion == null )
                {
                  throw CmnGeneral.DebugHelp.NEW_EXCEPTION("Unable to get affected region!");
                }

                // For an update, fields whose old and new values are equal are dropped, and
                // SynchWriteDate is always dropped, so only real changes are sent. Example: old
                // {A:1, B:2, SynchWriteDate:t1} and new {A:1, B:3, SynchWriteDate:t2} leave old
                // {B:2} and new {B:3}.
                if( ch.ChangeType == CHANGE_TYPE.UPDATE )
                {
                  HashSet<string> seenNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                  HashSet<string> unchangedNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

                  seenNames.Add(PdbDataContext.PDB_SYNCH_WRITE_DATE);
                  unchangedNames.Add(PdbDataContext.PDB_SYNCH_WRITE_DATE);

                  foreach( var p in oldValues )
                  {
                    seenNames.Add(p.Key);
                    if( !IsValueMismatched(p.Value, newValues[p.Key]) )
                    {
                      unchangedNames.Add(p.Key);
                    }
                  }
                  foreach( var p in newValues )
                  {
                    if( !seenNames.Contains(p.Key) )
                    {
                      seenNames.Add(p.Key);
                      if( !IsValueMismatched(oldValues[p.Key], p.Value) )
                      {
                        unchangedNames.Add(p.Key);
                      }
                    }
                  }
                  foreach( string key in unchangedNames )
                  {
                    oldValues.Remove(key);
                    newValues.Remove(key);
                  }
                }

                // Work-around for bad _Change_xxx trigger entries -
                // Filter out any HIST job messages
                bool bIgnoreHistJobUpdate = false;
                // The JobGUID comparison ignores case. Matching rows are read and counted but not
                // packaged.
                if( ch.TableID == TABLE_ID.PdbJob )
                {
                  string sJobGUID = keyValues["JobGUID"].ToObject<string>();
                  if( String.Compare(sJobGUID, "RaldaVo_HIST_JOB", StringComparison.OrdinalIgnoreCase) == 0 )
                  {
                    bIgnoreHistJobUpdate = true;
                  }
                }

                // Don't send the SecurityInfoStr field
                if( ch.TableID == TABLE_ID.PdbUserAccount )
                {
                  // Removed from both sides for every change type, so the field never leaves this
                  // database in a package.
                  oldValues.Remove("SecurityInfoStr");
                  newValues.Remove("SecurityInfoStr");
                }

                if( !bIgnoreHistJobUpdate )
                {
                  // Don't bother adding any empty UPDATE operations
                  if( ch.ChangeType != CHANGE_TYPE.UPDATE || oldValues.Count > 0 || newValues.Count > 0 )
                  {
                    // Same region split as in ApplyPackage. A package closed here has no unapplied
                    // part and uses this entry's schema numbers and status.Description.
                    if( activeRegion != null && !PdbSettings.GuidsAreEqual(activeRegion, affectedRegion) )
                    {
                      log.DebugFormat("Switching region from {0} to {1}", activeRegion ?? "<null>", affectedRegion ?? "<null>");
                      packager.CloseChangeSet();

                      var regionPack = packager.MakePackage(dbSchema, syncSchema, procSchema, status.Description,
                        sourceDatabaseID, null, false);

                      if( regionPack != null )
                      {
                        packageList.Add(new PdbDataContext.ActivePackage(regionPack, null, activeRegion));
                        startingPackagesSize += regionPack.EstimatedSize;
                      }

                      packager.OpenChangeSet(ch.TableID, ch.ChangeType, ch.ModTime, -1);
                    }

                    if( activeRegion == null )
                    {
                      log.DebugFormat("Starting with region {0}", affectedRegion);
                    }
                    activeRegion = affectedRegion;

                    packager.AddChange(keyValues, oldValues, newValues, -1, null);
                  }
                }

                // Counts every row that reached this point, including filtered ones, so a resume
                // skips them.
                status.CurrentRow++;
                int charDelta = tr.CharsProcessed - currentChars;
                currentChars = tr.CharsProcessed;
                reportCharactersProcessed(charDelta);
              }

              rowIndex++;
              // The limits are checked after each row, so a package can exceed them by one row. A
              // false return leaves CurrentRow at the next row to process.
              if( packager.EstimatedSize > 1048576 )
              {
                returnVal = false;
                break;
              }
              // Also make sure we don't exceed the 2 megs in a single package
              // that the server is configured to accept.
              if( packager.EstimatedSize + startingPackagesSize > 2097152 )
              {
                returnVal = false;
                break;
              }
            }
          }
        }

        packager.CloseChangeSet();
      }

      return returnVal;
    }

    /// <summary>
    /// Next ApplyOrder for an active package: one past the highest order below APPLY_IDLE_OFFSET,
    /// or 0 when there is none. Idle packages are ignored. Example: orders 0, 1, 2 and 1000000004
    /// give 3.
    /// </summary>
    public int GetNextActivePackageApplyOrder()
    {
      var returnVal = Database.SqlQuery<int?>("SELECT MAX(ApplyOrder) FROM _ActivePackages WHERE ApplyOrder < @idleOffset",
        DbExtensions.MakeSqlParameter("@idleOffset", PdbDataContext.APPLY_IDLE_OFFSET, ParameterDirection.Input)).SingleOrDefault();
      returnVal = returnVal.HasValue ? returnVal.Value + 1 : 0;
      return returnVal.Value;
    }

    /// <summary>
    /// Writes the package as gzip-compressed JSON to targetStream and returns the SHA-256 of the
    /// compressed bytes, the same bytes ApplyPackage hashes when reading. Closing the writer chain
    /// flushes the gzip trailer through the hasher before Hash is read. Disposing the
    /// BufferedStream also closes targetStream.
    /// </summary>
    public static PdbHashValue PackageFromJson(ChangePackager.Package jsonPackage, Stream targetStream)
    {
      using( SHA256 hasher = SHA256.Create() )
      using( BufferedStream bs = new BufferedStream(targetStream, 1024 * 64) )
      using( CryptoStream cs = new CryptoStream(bs, hasher, CryptoStreamMode.Write) )
      using( GZipStream gz = new GZipStream(cs, CompressionLevel.Optimal) )
      using( StreamWriter sw = new StreamWriter(gz) )
      using( JsonTextWriter jtw = new JsonTextWriter(sw) )
      {
        JObject root = (JObject)jsonPackage;
        root.WriteTo(jtw);

        jtw.Close();
        return (PdbHashValue)hasher.Hash;
      }
    }

    /// <summary>
    /// Returns the decompressed JSON of a package's unapplied data.
    /// </summary>
    public string GetUnappliedJson(Guid packageID)
    {
      using( SqlProcessor proc = new SqlProcessor(Database) )
      using( DbBinaryReader br = new DbBinaryReader(proc, "_UnresolvedConflicts", "UnappliedData",
        string.Format("PackageID = '{0}'", packageID), null) )
      {
        return GetPackageJson(br);
      }
    }

    /// <summary>
    /// Looks in _PackageHistory first and then in _ActivePackages, and returns the decompressed
    /// JSON. When neither has the package it returns the text "Package not found" instead of
    /// throwing.
    /// </summary>
    public string GetPackageJson(Guid packageID)
    {
      string tableName;
      Int64? applyOrder = Database.SqlQuery<Int64?>("SELECT ApplyOrder FROM _PackageHistory WHERE PackageID = @packageID",
        DbExtensions.MakeSqlParameter("@packageID", packageID, ParameterDirection.Input)).SingleOrDefault();
      if( applyOrder != null )
      {
        tableName = "_PackageHistory";
      }
      else
      {
        applyOrder = Database.SqlQuery<int?>("SELECT ApplyOrder FROM _ActivePackages WHERE PackageID = @packageID",
          DbExtensions.MakeSqlParameter("@packageID", packageID, ParameterDirection.Input)).SingleOrDefault();
        if( applyOrder != null )
        {
          tableName = "_ActivePackages";
        }
        else
        {
          tableName = null;
        }
      }

      if( tableName == null )
      {
        return "Package not found";
      }
      using( SqlProcessor proc = new SqlProcessor(Database) )
      using( DbBinaryReader br = new DbBinaryReader(proc, tableName, "PackageData",
        string.Format("ApplyOrder = {0}", applyOrder.Value), null) )
      {
        return GetPackageJson(br);
      }
    }

    /// <summary>
    /// Decompresses a stored package to text without checking its hash.
    /// </summary>
    public static string GetPackageJson(Stream sourceStream)
    {
      using( BufferedStream bs = new BufferedStream(sourceStream, 1024 * 64) )
      using( GZipStream gz = new GZipStream(bs, CompressionMode.Decompress) )
      using( StreamReader sr = new StreamReader(gz, Encoding.UTF8) )
      {
        return sr.ReadToEnd();
      }
    }

    /// <summary>
    /// Replaces a stored package's content with edited JSON and signs it again. This is allowed
    /// only on the master. One batch clears the data to 0x and reads the old signature. The new
    /// text is then compressed into the row. Master packages are re-signed with the master private
    /// key. Active packages are re-signed with their author's current key, with ApplyOrder cleared.
    /// </summary>
    public void SetPackageJson(Guid packageID, string jsonText)
    {
      if( DatabaseType != PdbSettings.PDB_DB_TYPE.eMaster_DB_Type )
      {
        throw CmnGeneral.DebugHelp.NEW_EXCEPTION("Packages can only be modified on the master!");
      }
      string tableName;
      Int64? applyOrder = Database.SqlQuery<Int64?>("SELECT ApplyOrder FROM _PackageHistory WHERE PackageID = @packageID",
        DbExtensions.MakeSqlParameter("@packageID", packageID, ParameterDirection.Input)).SingleOrDefault();
      if( applyOrder != null )
      {
        tableName = "_PackageHistory";
      }
      else
      {
        applyOrder = Database.SqlQuery<int?>("SELECT ApplyOrder FROM _ActivePackages WHERE PackageID = @packageID",
            DbExtensions.MakeSqlParameter("@packageID", packageID, ParameterDirection.Input)).SingleOrDefault();
        if( applyOrder != null )
        {
          tableName = "_ActivePackages";
        }
        else
        {
          tableName = null;
        }
      }

      if( tableName == null )
      {
        throw new Exception("Package not found");
      }

      // tableName is one of two literals and applyOrder is a number, so both can be formatted
      // straight into the SQL.
      string sqlTemplate = "UPDATE {0} SET PackageData = 0x WHERE ApplyOrder = {1}; SELECT Signature FROM {0} WHERE ApplyOrder = {1}";
      string sql = string.Format(sqlTemplate, tableName, applyOrder.Value);
      IEnumerable<string> sig = Database.SqlQuery<string>(sql);
      PackageSignature signer = new PackageSignature(sig.Single());
      bool bIsMaster = signer.Data.IsMaster;

      using( var sp = new SqlProcessor(Database) )
      using( DbBinaryWriter bw = new DbBinaryWriter(
        sp, tableName, "PackageData", string.Format("ApplyOrder = {0}", applyOrder.Value), null) )
      {
        signer.Data.HashValue = SetPackageJson(bw, jsonText);
      }

      if( bIsMaster )
      {
        signer.Data.ApplyOrder = applyOrder;

        // Re-sign the data
        signer.Sign(GetLocalSetting("Private key"));
        this.ExecuteSqlWithAbort(
          "UPDATE _PackageHistory SET _HashValue = @hashValue, Signature = @signature, SignatureTime = @signatureTime WHERE ApplyOrder = @applyOrder",
          DbExtensions.MakeSqlParameter("@applyOrder", signer.Data.ApplyOrder.Value, ParameterDirection.Input),
          DbExtensions.MakeSqlParameter("@hashValue", signer.Data.HashValue.Raw, ParameterDirection.Input),
          DbExtensions.MakeSqlParameter("@signature", signer.ToString(), ParameterDirection.Input),
          DbExtensions.MakeSqlParameter("@signatureTime", signer.Data.SignatureTime, ParameterDirection.Input));
      }
      else
      {
        signer.Data.ApplyOrder = null;

        // Re-sign the data
        signer.Sign(LookupUserSigningKey(signer.Data.UserGUID, false));
        this.ExecuteSqlWithAbort("UPDATE _ActivePackages SET Signature = @signature WHERE ApplyOrder = @applyOrder",
          DbExtensions.MakeSqlParameter("@applyOrder", applyOrder.Value, ParameterDirection.Input),
          DbExtensions.MakeSqlParameter("@signature", signer.ToString(), ParameterDirection.Input));
      }
    }

    /// <summary>
    /// Like PackageFromJson, but takes JSON text that is already serialized. The hash again covers
    /// the compressed bytes.
    /// </summary>
    public static PdbHashValue SetPackageJson(Stream targetStream, string json)
    {
      using( SHA256 hasher = SHA256.Create() )
      using( BufferedStream bs = new BufferedStream(targetStream, 1024 * 64) )
      using( CryptoStream cs = new CryptoStream(bs, hasher, CryptoStreamMode.Write) )
      using( GZipStream gz = new GZipStream(cs, CompressionLevel.Optimal) )
      using( StreamWriter sw = new StreamWriter(gz) )
      {
        sw.Write(json);
        sw.Close();
        return (PdbHashValue)hasher.Hash;
      }
    }

    /// <summary>
    /// Writes the three header properties. The caller must already have started the JSON object and
    /// writes Changes afterwards. A null description becomes an empty string.
    /// </summary>
    public static void WritePackageHeader(JsonWriter jsonWriter, Guid packageID, string description, Guid sourceDatabaseID)
    {
      Action<string, object> addHeaderElement = (string name, object value) =>
      {
        jsonWriter.WritePropertyName(name);
        jsonWriter.WriteValue(value);
      };

      addHeaderElement("PackageID", packageID);
      addHeaderElement("Description", description ?? "");
      addHeaderElement("SourceDatabaseID", sourceDatabaseID);
    }

    public PdbDataContext.RegionInfo[] GetAvailableRegions()
    {
      using( SqlProcessor proc = Database.AsSqlProcessor() )
      {
        return GetAvailableRegions(proc);
      }
    }

    /// <summary>
    /// Lists the selectable regions: active (or unset), not deleted, and not one of the two special
    /// region GUIDs, ordered by GUID.
    /// </summary>
    public static PdbDataContext.RegionInfo[] GetAvailableRegions(SqlProcessor proc)
    {
      string sqlText = @"
SELECT [RegionGUID] AS [GUID], [RegionDescrip] AS [Name]
FROM PdbRegions
WHERE ((bIsActive IS NULL) OR (bIsActive <> 0)) AND
      ((bIsDel IS NULL) OR (bIsDel = 0)) AND
      (RegionGUID <> N'{0}') AND
      (RegionGUID <> N'{1}')
ORDER BY RegionGUID
";
      sqlText = string.Format(sqlText, "REGION_CRS_____", "REGION_NIS______");

      return proc.SqlQuery<PdbDataContext.RegionInfo>(sqlText).ToArray();
    }

    /// <summary>
    /// Get the regions this user is allowed to retrieve from
    /// </summary>
    public PdbDataContext.RegionInfo[] GetAllowedRetrievalRegions()
    {
      // If the active user's account restricts retrieval, only regions in AllowedRetrievalRegions
      // are returned. The account lookup throws if the account does not exist.
      var availableRegions = GetAvailableRegions();
      using( SqlProcessor proc = Database.AsSqlProcessor() )
      {
        var clientAccount = PdbUserManagement.LookupAccountByGuid(proc, PdbUserManagement.PdbClaims.ActiveUserGUID, throwOnNotFound: true);
        var permissionsInfo = clientAccount.PermissionsInfo;
        if( permissionsInfo != null && permissionsInfo.RestrictDatabaseRetrieval )
        {
          // Only return the subset of regions that the user is allowed to retrieve from
          return availableRegions.Where(r => permissionsInfo.AllowedRetrievalRegions.Contains(r.GUID)).ToArray();
        }
        return availableRegions;
      }
    }

    /// <summary>
    /// The master has no published list and throws, as does a field database without the setting.
    /// </summary>
    public string[] GetOriginalPublishedRegions()
    {
      string allRegions = GetLocalSetting("Published regions");
      if( DatabaseType == PdbSettings.PDB_DB_TYPE.eMaster_DB_Type || allRegions == null )
      {
        throw CmnGeneral.DebugHelp.NEW_EXCEPTION("There is no valid list of published regions for this database.");
      }
      return PdbDataContext.ParseSelectedRegionString(allRegions);
    }

    /// <summary>
    /// A field database returns its "Active regions" setting. The master, or a database without
    /// that setting, gets every available region.
    /// </summary>
    public string[] GetActiveRegions()
    {
      string allRegions = GetLocalSetting("Active regions");
      string[] returnVal;
      if( allRegions == null || DatabaseType == PdbSettings.PDB_DB_TYPE.eMaster_DB_Type )
      {
        returnVal = GetAvailableRegions().Select(r => r.GUID).ToArray();
      }
      else
      {
        returnVal = PdbDataContext.ParseSelectedRegionString(allRegions);
      }
      return returnVal;
    }

    /// <summary>
    /// Merges regions into "Active regions" without duplicates (exact string match) and stores the
    /// result sorted. Does nothing if the setting does not exist yet.
    /// </summary>
    public void AddActiveRegions(IEnumerable<string> newRegions)
    {
      string allRegions = GetLocalSetting("Active regions");
      if( allRegions != null )
      {
        HashSet<string> activeRegions = new HashSet<string>(PdbDataContext.ParseSelectedRegionString(allRegions));
        foreach( string newRegion in newRegions )
        {
          activeRegions.Add(newRegion);
        }
        allRegions = PdbDataContext.MakeSelectedRegionString(activeRegions);
        SetLocalSetting("Active regions", allRegions);
      }
    }

    /// <summary>
    /// Sorts before joining, so equal sets give equal strings. Example: {b, a} gives "a,b". Null
    /// gives null.
    /// </summary>
    public static string MakeSelectedRegionString(IEnumerable<string> selectedPullRegions)
    {
      if( selectedPullRegions != null )
      {
        return String.Join(",", selectedPullRegions.OrderBy(r => r));
      }
      else
      {
        return null;
      }
    }

    /// <summary>
    /// Reverse of MakeSelectedRegionString. It splits on commas and sorts. An empty string gives an
    /// empty array and null gives null. Items are not trimmed, so "a, b" yields "a" and " b".
    /// </summary>
    public static string[] ParseSelectedRegionString(string selectedPullRegionsStr)
    {
      if( selectedPullRegionsStr != null )
      {
        if( selectedPullRegionsStr.Length > 0 )
        {
          return selectedPullRegionsStr.Split(',').OrderBy(r => r).ToArray();
        }
        else
        {
          return new string[0];
        }
      }
      else
      {
        return null;
      }
    }

    /// <summary>
    /// Region GUID and description as returned by GetAvailableRegions. ToString shows the name.
    /// </summary>
    [DataContract]
    public struct RegionInfo
    {
      [DataMember]
      public string Name { get; set; }
      [DataMember]
      public string GUID { get; set; }

      public override string ToString()
      {
        return Name;
      }
    }

    /// <summary>
    /// Schema-level helpers. They run the schema's option and non-sync data scripts, and remove or
    /// recreate the generated triggers, procedures, functions and table types.
    /// </summary>
    public static class DDL
    {
      /// <summary>
      /// Runs the schema's option script with every {DatabaseName} replaced by databaseName.
      /// </summary>
      public static void SetDatabaseOptions(SqlProcessor proc, PdbDataModel.Entities.IPdbSchema schema, string databaseName)
      {
        using( var setOptionsScript = schema.GetDatabaseOptionsScript() )
        {
          proc.ExecuteSqlScript(setOptionsScript, (string s) =>
          {
            return s.Replace("{DatabaseName}", databaseName);
          });
        }
      }

      public static void AddNonSyncData(SqlProcessor processor, PdbDataModel.Entities.IPdbSchema schema)
      {
        using( var nonSyncScript = schema.GetNonSyncDataScript() )
        {
          processor.ExecuteSqlScript(nonSyncScript);
        }
      }

      /// <summary>
      /// DbStringList and DbGuidList are single-column row shapes that UpdateProcedures declares as
      /// SQL table types. The first carries the region list in GetLatestMasterPackageAsync.
      /// </summary>
      public class DbStringList
      {
        public string Value { get; set; }
      }

      public class DbGuidList
      {
        public Guid Value { get; set; }
      }

      public static void RemoveProcedures(PdbDataContext db)
      {
        using( SqlProcessor processor = db.AsSqlProcessor() )
        {
          RemoveProcedures(processor);
        }
      }

      /// <summary>
      /// Drops generated objects in three batches: _pdbTRG_ triggers, then procedures and
      /// functions, then _pdbtype_ user-defined types. Types come last because SQL Server will not
      /// drop a type that a routine still uses.
      /// </summary>
      public static void RemoveProcedures(SqlProcessor processor)
      {
        string sql = @"
DECLARE @sql NVARCHAR(MAX) = N'';

SELECT @sql += 
    N'DROP TRIGGER ' + 
    QUOTENAME(OBJECT_SCHEMA_NAME(t.object_id)) + N'.' + 
    QUOTENAME(t.name) + N';'
FROM sys.triggers AS t
WHERE t.is_ms_shipped = 0
  AND t.parent_class_desc = N'OBJECT_OR_COLUMN'
  AND t.name LIKE N'_pdbTRG_%';

EXEC(@sql);
";
        processor.ExecuteSqlWithAbort(sql);

        // Drops routines in rounds. Each round drops only those that no other object references
        // (references to themselves are ignored), which frees the next layer. Rounds stop when one
        // drops nothing. If any routine remains, an error is raised, the transaction is rolled
        // back, and the text-to-INT cast forces a failure so no further statement runs.
        sql = @"
DECLARE @bDropped BIT;

DECLARE @sql NVARCHAR(MAX);

WHILE( 1=1 )
BEGIN
  SET @bDropped = 0;

  SET @sql = N'';
  WITH q(name) AS
  (
    SELECT QUOTENAME(ROUTINE_SCHEMA) + N'.' + QUOTENAME(ROUTINE_NAME)
    FROM INFORMATION_SCHEMA.ROUTINES
    WHERE (ROUTINE_NAME LIKE N'_pdbproc_%')
  )
  SELECT @sql += N'DROP PROCEDURE ' + name + N'; '
  FROM q
  WHERE NOT EXISTS (SELECT 1
                    FROM sys.dm_sql_referencing_entities(name, 'OBJECT')
                    WHERE name <> QUOTENAME(referencing_schema_name) + N'.' + QUOTENAME(referencing_entity_name));
  IF( LEN(@sql) > 0 )
  BEGIN
    EXEC(@sql);
    IF( @@ERROR <> 0 ) BREAK;
    SET @bDropped = 1;
  END;

  SET @sql = N'';
  WITH q(name) AS
  (
    SELECT QUOTENAME(ROUTINE_SCHEMA) + N'.' + QUOTENAME(ROUTINE_NAME)
    FROM INFORMATION_SCHEMA.ROUTINES
    WHERE (ROUTINE_NAME LIKE N'_pdbfunc_%')
  )
  SELECT @sql += N'DROP FUNCTION ' + name + N'; '
  FROM q
  WHERE NOT EXISTS (SELECT 1
                    FROM sys.dm_sql_referencing_entities(name, 'OBJECT')
                    WHERE name <> QUOTENAME(referencing_schema_name) + N'.' + QUOTENAME(referencing_entity_name));
  IF( LEN(@sql) > 0 )
  BEGIN
    EXEC(@sql);
    IF( @@ERROR <> 0 ) BREAK;
    SET @bDropped = 1;
  END;

  IF( @bDropped = 0 ) BREAK;
END;

--
-- Final check to make sure we got them all
--
IF( EXISTS(SELECT 1
           FROM INFORMATION_SCHEMA.ROUTINES
           WHERE (ROUTINE_NAME LIKE N'_pdbproc_%')
              OR (ROUTINE_NAME LIKE N'_pdbfunc_%')) )
BEGIN
  RAISERROR(N'Could not remove all routines!', 18, 0);
  ROLLBACK TRANSACTION;
  SELECT CAST(N'Error to prevent any further database changes' AS INT);
END;
";
        processor.ExecuteSqlWithAbort(sql);

        sql = @"
DECLARE @sql NVARCHAR(MAX) = N'';

SELECT @sql += 
    N'DROP TYPE ' + QUOTENAME(SCHEMA_NAME(t.schema_id)) + '.' + QUOTENAME(t.name) + N';'
FROM sys.types AS t
WHERE (t.is_user_defined = 1) AND (t.name LIKE N'_pdbtype_%');

EXEC(@sql);
";
        processor.ExecuteSqlWithAbort(sql);
      }

      public static void UpdateProcedures(PdbDataContext db, IPdbSchema pdbSchema, bool bMaster)
      {
        using( SqlProcessor processor = db.AsSqlProcessor() )
        {
          UpdateProcedures(processor, pdbSchema, bMaster);
        }
      }

      /// <summary>
      /// Drops every generated object and then declares all of them again. Each entry in
      /// declareItems takes the create flag, and DeclareItems is called with true. The list covers
      /// shared declarations, constants for MAX_INT and the two special region GUIDs, the two table
      /// types, and each module's procedures.
      /// </summary>
      public static void UpdateProcedures(SqlProcessor processor, IPdbSchema pdbSchema, bool bMaster)
      {
        log.Debug("Updating stored procedures.");

        DDL.RemoveProcedures(processor);

        CmnDatabaseExt.ProcBase procBase = new CmnDatabaseExt.ProcBase(processor);
        CmnDatabaseExt.ProcArchive archiveProc = new CmnDatabaseExt.ProcArchive(procBase);
        CmnWebAppExt.WebAppProcs webAppProc = new CmnWebAppExt.WebAppProcs(procBase);
        CmnDatabaseExt.DbLogProcs dbLogProc = new CmnDatabaseExt.DbLogProcs(procBase);
        EventLogging eventProc = new EventLogging(procBase);
        SyncRowOperations rowOpProc = new SyncRowOperations(procBase, pdbSchema, bMaster);
        Action<bool>[] declareItems = new Action<bool>[]
        {
          (_bCreate) =>
          {
            procBase.DeclareAll(_bCreate);
          },
          (_bCreate) =>
          {
            procBase.DeclareConstant(_bCreate, "MAX_INT", int.MaxValue);
          },
          (_bCreate) =>
          {
            procBase.DeclareConstant(_bCreate, "PDB_NIS_REGION_GUID", "REGION_NIS______");
          },
          (_bCreate) =>
          {
            procBase.DeclareConstant(_bCreate, "PDB_CROSS_REGION_GUID", "REGION_CRS_____");
          },
          (_bCreate) =>
          {
            procBase.DeclareTableType(_bCreate, typeof(DbStringList));
          },
          (_bCreate) =>
          {
            procBase.DeclareTableType(_bCreate, typeof(DbGuidList));
          },
          (_bCreate) =>
          {
            webAppProc.DeclareAll(_bCreate);
          },
          (_bCreate) =>
          {
            dbLogProc.DeclareAll(_bCreate);
          },
          (_bCreate) =>
          {
            eventProc.DeclareAll(_bCreate);
          },
          (_bCreate) =>
          {
            archiveProc.DeclareAll(_bCreate);
          },
          (_bCreate) =>
          {
            rowOpProc.DeclareAll(_bCreate);
          },
        };
        procBase.DeclareItems(true, declareItems);
      }
    }

    /// <summary>
    /// One embedded upgrade script and the schema versions it moves the database from and to.
    /// </summary>
    protected class UpgradeMapping
    {
      public int m_StartingSchema;
      public int m_ResultingSchema;
      public string m_ResourceName;
    }

    /// <summary>
    /// Returns the newest history entry for the chosen regions, with its data blanked, or null if
    /// there is none. A null list or "*" means any region. Otherwise REGION_CRS_____ is added, so
    /// packages filed under it are always included.
    /// </summary>
    public async Task<_PackageHistoryEntry?> GetLatestMasterPackageAsync(string[] selectedRegions = null)
    {
      IEnumerable<DDL.DbStringList> regionList;
      if( (selectedRegions == null) || (selectedRegions.Contains("*")) )
      {
        regionList = new DDL.DbStringList[] { };
      }
      else
      {
        regionList = selectedRegions.Union(new string[] { "REGION_CRS_____" }).Select(r => { return new DDL.DbStringList { Value = r }; });
      }
      // An empty table-valued parameter sets @bUseRegions to 0, which turns the region filter off.
      var param = DbExtensions.MakeSqlParameter("@regionList", regionList.CreateDataTable(), ParameterDirection.Input);
      param.TypeName = "[dbo].[_pdbtype_DbStringList]";

      string sql = @"
DECLARE @bUseRegions BIT = CASE WHEN EXISTS(SELECT * FROM @regionList) THEN 1 ELSE 0 END;

SELECT TOP(1) {ColumnList}
FROM _PackageHistory
WHERE (@bUseRegions = 0) OR (AffectedRegion IN (SELECT [Value] FROM @regionList))
ORDER BY ApplyOrder DESC;
";
      string fields = typeof(_PackageHistoryEntry).GetEntityColumnList();
      fields = fields.Replace("PackageData", "0x AS PackageData");
      sql = sql.Format(new { ColumnList = fields });

      return await Database.SqlQuery<_PackageHistoryEntry>(sql, 
        param).SingleOrDefaultAsync();
    }

    public void GetSchema(out int dbSchema, out int syncSchema, out int procSchema)
    {
      using( SqlProcessor proc = Database.AsSqlProcessor() )
      {
        PdbSettings.GetSchema(proc, out dbSchema, out syncSchema, out procSchema);
      }
    }

    public void SetSchema(int dbSchema, int syncSchema, int procSchema)
    {
      using( SqlProcessor proc = Database.AsSqlProcessor() )
      {
        PdbSettings.SetSchema(proc, dbSchema, syncSchema, procSchema);
      }
    }

    /// <summary>
    /// Generates a 4096-bit RSA key pair and stores both halves as XML in local settings.
    /// PersistKeyInCsp false keeps the key out of the machine's key store. Any existing master keys
    /// are replaced, so signatures made with the old pair no longer verify against the new public
    /// key.
    /// </summary>
    public static void CreateNewMasterKeyPair(SqlProcessor proc)
    {
      using( RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(4096) )
      {
        rsa.PersistKeyInCsp = false;

        string privateKeyText = rsa.ToXmlString(true);
        string publicKeyText = rsa.ToXmlString(false);

        PdbSettings.SetLocalSetting(proc, "Private key", privateKeyText);
        PdbSettings.SetLocalSetting(proc, "Public key", publicKeyText);
      }
    }

    /// <summary>
    /// An ApplyOrder at or above this value marks an active package as idle: rolled back by
    /// UnApplyLocalPackages and waiting for ReApplyLocalPackages. Example: order 3 becomes
    /// 1000000003.
    /// </summary>
    public const int APPLY_IDLE_OFFSET = 1000000000;
    /// <summary>
    /// Commands carried in session rows that have no data. MakeApplyCommand encodes them and
    /// ApplySessionPackage runs them.
    /// </summary>
    public enum APPLY_CMD
    {
      ApplyAsActive,
      ApplyAsMaster,
      Remove
    };

    /// <summary>
    /// Sync schema versions. A sync upgrade that crosses ENHANCED_SECURITY_SCHEMA runs extra steps
    /// on the master. CURRENT_SYNC_SCHEMA and CURRENT_SQLPROC_SCHEMA are the versions this code
    /// writes and expects.
    /// </summary>
    public const int ENHANCED_SECURITY_SCHEMA = 3;
    public const int NEW_PERMISSIONS_SCHEMA = 4;
    public const int ADD_STATISTICS_SCHEMA = 5;
    public const int EXPLICIT_CASCADE_SCHEMA = 6;
    public const int EXPLICIT_CASCADE_SCHEMA_B = 7;
    public const int INCREMENTAL_PACKAGING_SCHEMA = 8;
    public const int DROP_SYNCREGION_COLUMN_SCHEMA = 9;
    public const int CURRENT_SYNC_SCHEMA = 9;
    public const int CURRENT_SQLPROC_SCHEMA = 20;

    /// <summary>
    /// Builds the schema in an empty database. It refuses if any of the three stored schema numbers
    /// is non-zero. It then runs the init script, creates the generated procedures, records the
    /// current schema numbers and clears the in-progress flag. With a count-only processor the same
    /// steps run as an estimate, and the success message is skipped.
    /// </summary>
    public static void InitializeDatabaseSchema(SqlProcessor processor, IPdbSchema pdbSchema, bool bMaster, Action<int> reportProgress = null, CancellationToken? cancellationToken = null)
    {
      int dbSchema;
      int syncSchema;
      int procSchema;
      PdbSettings.GetSchema(processor, out dbSchema, out syncSchema, out procSchema);

      if( dbSchema != 0 || syncSchema != 0 || procSchema != 0 )
      {
        throw CmnGeneral.DebugHelp.NEW_EXCEPTION("Database already initialized!");
      }

      log.InfoFormat((processor.IsCountOnly ? "Estimating schema initialization operation count" : "Initializing database schema"));
      using( var initScript = pdbSchema.GetSchemaInitializationScript() )
      {
        processor.ExecuteSqlScript(initScript, reportProgress: reportProgress, cancellationToken: cancellationToken);
      }
      PdbDataContext.DDL.UpdateProcedures(processor, pdbSchema, bMaster: bMaster);
      PdbSettings.SetSchema(processor, pdbSchema.MainSchema, PdbDataContext.CURRENT_SYNC_SCHEMA, PdbDataContext.CURRENT_SQLPROC_SCHEMA);
      PdbSettings.SetSchemaInProgressFlag(processor, pdbSchema.MainSchema, false);

      if( !processor.IsCountOnly )
      {
        log.InfoFormat("The database schema was initialized successfully (DB:{0}, Sync:{1}, Proc:{2})",
          pdbSchema.MainSchema, PdbDataContext.CURRENT_SYNC_SCHEMA, PdbDataContext.CURRENT_SQLPROC_SCHEMA);
      }
    }

    /// <summary>
    /// Brings the main and sync schemas up to date with embedded scripts and regenerates the
    /// procedures when anything changed. Main upgrades run first, then sync upgrades. Each step
    /// picks the script that starts at the current version and reaches the highest result; main
    /// results are capped at the target. The in-progress flag is set before the procedures are
    /// removed.
    /// </summary>
    public static void PerformDatabaseUpgrade(SqlProcessor processor, PdbDataModel.Entities.IPdbSchema pdbSchema, Action<int> reportProgress = null, CancellationToken? cancellationToken = null)
    {
      int mainSchema;
      int syncSchema;
      int procSchema;
      PdbSettings.GetSchema(processor, out mainSchema, out syncSchema, out procSchema);
      log.InfoFormat("Current schema is {0}:{1} ({2})", mainSchema, syncSchema, procSchema);
      PdbSettings.PDB_DB_TYPE eDBType;
      // A database at main schema 0 has no type setting yet and is treated as master.
      if( mainSchema > 0 )
      {
        eDBType = (PdbSettings.PDB_DB_TYPE)int.Parse(PdbSettings.GetLocalSetting(processor, "This DB Is Type"));
      }
      else
      {
        eDBType = PdbSettings.PDB_DB_TYPE.eMaster_DB_Type;
      }

      List<UpgradeMapping> mainMap = new List<UpgradeMapping>();
      List<UpgradeMapping> syncMap = new List<UpgradeMapping>();
      // Script names have fixed widths. Under ReleasedScripts\, a 25-character name starting with
      // UpgradeDB has its three-digit start version at characters 9–11 and its result at 18–20. A
      // 27-character UpgradeSync name has two-digit versions at 11–12 and 21–22. Other names are
      // ignored.
      foreach( string resourceFile in CmnGeneral.EmbeddedResources.GetResourceList(null) )
      {
        string shortName = "ReleasedScripts\\";
        if( resourceFile.StartsWith(shortName) )
        {
          shortName = resourceFile.Substring(shortName.Length);
          if( shortName.Length == 25 &&
            shortName.StartsWith("UpgradeDB") )
          {
            string startingVersion = shortName.Substring(9, 3);
            string resultingVersion = shortName.Substring(18, 3);
            UpgradeMapping map = new UpgradeMapping
            {
              m_StartingSchema = int.Parse(startingVersion),
              m_ResultingSchema = int.Parse(resultingVersion),
              m_ResourceName = resourceFile,
            };

            mainMap.Add(map);
          }
          else if( shortName.Length == 27 &&
            shortName.StartsWith("UpgradeSync") )
          {
            string startingVersion = shortName.Substring(11, 2);
            string resultingVersion = shortName.Substring(21, 2);
            UpgradeMapping map = new UpgradeMapping
            {
              m_StartingSchema = int.Parse(startingVersion),
              m_ResultingSchema = int.Parse(resultingVersion),
              m_ResourceName = resourceFile,
            };

            syncMap.Add(map);
          }
        }
      }

      bool bChangesRequired;
      // Procedures are regenerated when either schema is behind, or when the procedure version
      // differs in either direction.
      bChangesRequired = mainSchema < pdbSchema.MainSchema || syncSchema < CURRENT_SYNC_SCHEMA ||
        procSchema != CURRENT_SQLPROC_SCHEMA;

      if( bChangesRequired )
      {
        PdbSettings.SetSchemaInProgressFlag(processor, pdbSchema.MainSchema, true);
        PdbDataContext.DDL.RemoveProcedures(processor);

        if( mainSchema < pdbSchema.MainSchema )
        {
          PdbSettings.SetLocalSetting(processor, "Main Schema Upgraded", DateTime.UtcNow.ToString("g", CultureInfo.InvariantCulture));
        }
      }

      int activeMainSchema = mainSchema;
      int activeSyncSchema = syncSchema;
      while( activeMainSchema < pdbSchema.MainSchema )
      {
        // Example: starting at 10 with scripts 10→11, 10→13 and 10→15 and a target of 13, the step
        // picks 10→13 and then stops.
        var upgradeFile = mainMap.
          Where(u => u.m_StartingSchema == activeMainSchema && u.m_ResultingSchema <= pdbSchema.MainSchema).
          OrderByDescending(u => u.m_ResultingSchema).
          FirstOrDefault();
        if( upgradeFile == null )
        {
          throw CmnGeneral.DebugHelp.NEW_EXCEPTION("No upgrade available from main schema {0}!", activeMainSchema);
        }
        log.InfoFormat("Upgrading from {0}:{2} to {1}:{2}", upgradeFile.m_StartingSchema, upgradeFile.m_ResultingSchema, activeSyncSchema);
        using( var upgradeScript = CmnGeneral.EmbeddedResources.GetCompressedResource(upgradeFile.m_ResourceName) )
        {
          // Each main script receives the current sync version as @activeSyncSchema. Sync scripts
          // receive @activeMainSchema the same way.
          processor.ExecuteSqlScript(upgradeScript,
            reportProgress: reportProgress, parameterGenerator: (string sql) =>
            {
              return new object[]
              {
                DbExtensions.MakeSqlParameter("@activeSyncSchema", activeSyncSchema, ParameterDirection.Input)
              };
            }, cancellationToken: cancellationToken);
        }
        activeMainSchema = upgradeFile.m_ResultingSchema;
      }
      while( activeSyncSchema < CURRENT_SYNC_SCHEMA )
      {
        var upgradeFile = syncMap.
          Where(u => u.m_StartingSchema == activeSyncSchema).
          OrderByDescending(u => u.m_ResultingSchema).
          FirstOrDefault();
        if( upgradeFile == null )
        {
          throw CmnGeneral.DebugHelp.NEW_EXCEPTION("No upgrade available from sync schema {0}!", activeSyncSchema);
        }
        log.InfoFormat("Upgrading from {2}:{0} to {2}:{1}", upgradeFile.m_StartingSchema, upgradeFile.m_ResultingSchema, activeMainSchema);
        using( var upgradeScript = CmnGeneral.EmbeddedResources.GetCompressedResource(upgradeFile.m_ResourceName) )
        {
          processor.ExecuteSqlScript(upgradeScript,
            reportProgress: reportProgress, parameterGenerator: (string sql) =>
            {
              return new object[]
              {
                DbExtensions.MakeSqlParameter("@activeMainSchema", activeMainSchema, ParameterDirection.Input)
              };
            }, cancellationToken: cancellationToken);

          // When a sync step crosses ENHANCED_SECURITY_SCHEMA on the master, the sync identity is
          // reset: new dataset and database IDs, a new master key pair, user accounts converted to
          // the secure format, all change history cleared, and a fresh base package signed with
          // the new key.
          if( !processor.IsCountOnly &&
            eDBType == PdbSettings.PDB_DB_TYPE.eMaster_DB_Type &&
            upgradeFile.m_StartingSchema < ENHANCED_SECURITY_SCHEMA &&
            upgradeFile.m_ResultingSchema >= ENHANCED_SECURITY_SCHEMA )
          {
            reportProgress?.Invoke(85);
            PdbSettings.SetLocalSetting(processor, "Sync dataset ID", Guid.NewGuid().ToString());
            PdbSettings.SetLocalSetting(processor, "Sync database ID", Guid.NewGuid().ToString());
            CreateNewMasterKeyPair(processor);
            UpgradeUserAccounts(processor);
            ClearChangeHistory(processor);
            AddBasePackage(processor);
          }
        }
        activeSyncSchema = upgradeFile.m_ResultingSchema;
      }

      if( bChangesRequired )
      {
        PdbDataContext.DDL.UpdateProcedures(processor, pdbSchema, bMaster: (eDBType == PdbSettings.PDB_DB_TYPE.eMaster_DB_Type));
        PdbSettings.SetSchema(processor, activeMainSchema, activeSyncSchema, PdbDataContext.CURRENT_SQLPROC_SCHEMA);
        // The in-progress flag is set at the start and cleared only once every step has finished.
        PdbSettings.SetSchemaInProgressFlag(processor, activeMainSchema, false);

        log.InfoFormat("The database schema was upgraded successfully (DB:{0}, Sync:{1}, Proc:{2})",
          activeMainSchema, activeSyncSchema, PdbDataContext.CURRENT_SQLPROC_SCHEMA);
      }
      else
      {
        log.InfoFormat("The database schema was already up-to-date (DB:{0}, Sync:{1}, Proc:{2})",
          mainSchema, syncSchema, procSchema);
      }
    }

    /// <summary>
    /// Drops every generated object and records 0 in the Stored Proc Schema setting.
    /// </summary>
    public static void RemoveAutoGenItems(SqlProcessor processor, Action<int> reportProgress = null, CancellationToken? cancellationToken = null)
    {
      PdbDataContext.DDL.RemoveProcedures(processor);
      PdbSettings.SetLocalSetting(processor, "Stored Proc Schema", "0");
    }

    /// <summary>
    /// Creates an open session for the active user and saves it at once, so the SessionID assigned
    /// by the database can be returned.
    /// </summary>
    public long StartSession()
    {
      _ActiveSessionEntry session = new _ActiveSessionEntry();
      session.SyncStatus = null;
      session.LastActiveTime = DateTime.UtcNow;
      session.CompletedTime = null;
      session.UserGUID = PdbUserManagement.PdbClaims.ActiveUserGUID;
      session.Comments = null;

      _ActiveSessions.Add(session);
      this.SaveChanges();

      return session.SessionID;
    }

    /// <summary>
    /// Throws unless the session exists, is still open and belongs to the active user. It then
    /// refreshes LastActiveTime on the tracked entity, which is written by the next SaveChanges,
    /// such as the one in Commit.
    /// </summary>
    public void CheckSession(long sessionID)
    {
      _ActiveSessionEntry session = _ActiveSessions.Where(s => s.SessionID == sessionID).SingleOrDefault();
      if( session == null )
      {
        throw CmnGeneral.DebugHelp.NEW_EXCEPTION("No session with ID {0} exists!", sessionID.ToString());
      }
      if( session.CompletedTime != null )
      {
        throw CmnGeneral.DebugHelp.NEW_EXCEPTION("Session with ID {0} has already completed!", sessionID.ToString());
      }
      if( !PdbSettings.GuidsAreEqual(session.UserGUID, PdbUserManagement.PdbClaims.ActiveUserGUID) )
      {
        throw CmnGeneral.DebugHelp.NEW_EXCEPTION("Session with ID {0} was created by another user!", sessionID.ToString());
      }
      session.LastActiveTime = DateTime.UtcNow;
    }

    /// <summary>
    /// Deletes open sessions idle for more than ACTIVE_SESSION_TIMEOUT, completed sessions older
    /// than COMPLETE_SESSION_RETENTION by LastActiveTime, and any session data whose session is not
    /// open. Data of completed sessions is removed at once, even while the session row is kept.
    /// </summary>
    public void CleanupSessionData()
    {
      string sql = @"
  --
  -- Delete incomplete sessions that have become inactive
  --
  DELETE FROM _ActiveSessions
  WHERE (CompletedTime IS NULL) AND (DATEDIFF(SECOND, LastActiveTime, GETUTCDATE()) > @activeSessionTimeoutSeconds);

  --
  -- Delete complete sessions that are too old to be interesting
  --
  DELETE FROM _ActiveSessions
  WHERE (CompletedTime IS NOT NULL) AND (DATEDIFF(SECOND, LastActiveTime, GETUTCDATE()) > @completeSessionRetentionSeconds);

  --
  -- Delete session data that has no active session associated with it
  --
  DELETE FROM _ActiveSessionData
  WHERE SessionID NOT IN
    (SELECT SessionID FROM _ActiveSessions WHERE (CompletedTime IS NULL));
";
      this.SqlWithAbort(sql,
        DbExtensions.MakeSqlParameter("@activeSessionTimeoutSeconds",
          (int)ACTIVE_SESSION_TIMEOUT.TotalSeconds, typeof(int), ParameterDirection.Input),
        DbExtensions.MakeSqlParameter("@completeSessionRetentionSeconds",
          (int)COMPLETE_SESSION_RETENTION.TotalSeconds, typeof(int), ParameterDirection.Input));
    }

    /// <summary>
    /// Total stored package bytes for a session. SUM over no rows is null, which becomes 0.
    /// </summary>
    public long GetSessionSize(long sessionID)
    {
      long? totalSize = Database.SqlQuery<long?>(@"
SELECT SUM(DATALENGTH(PackageData))
FROM _ActiveSessionData
WHERE SessionID = @sessionID",
        DbExtensions.MakeSqlParameter("@sessionID", sessionID, ParameterDirection.Input)).SingleOrDefault();
      if( totalSize == null ) totalSize = 0;
      return totalSize.Value;
    }

    /// <summary>
    /// Lists a session's rows in ApplyOrder, with PackageData used only as a marker: null for
    /// command rows and empty for package rows. Refused for another user's session and while
    /// unpackaged changes exist. It refreshes the session's activity time, saves, and then cleans
    /// up stale sessions.
    /// </summary>
    public _ActiveSessionDataRow[] GetSessionPackages(long sessionID)
    {
      // Make sure that we can deal with all of the tables in the change log
      foreach( TABLE_ID tableid in Schema.TableSyncOrder )
      {
        Schema.GetTableOps(tableid); // Throws if unknown
      }

      using( LogProfiler.Format("GetSessionPackages({0})", sessionID) )
      {
        _ActiveSessionEntry session = _ActiveSessions.Single(s => s.SessionID == sessionID);
        if( !PdbSettings.GuidsAreEqual(session.UserGUID, PdbUserManagement.PdbClaims.ActiveUserGUID) )
        {
          throw new SecurityException("Cannot apply a session that was created by another user!");
        }

        if( AnyUnpackagedChanges() )
        {
          throw CmnGeneral.DebugHelp.NEW_EXCEPTION("Cannot apply session data with unpackaged changes present!");
        }

        string sql = @"
SELECT SessionID, ApplyOrder, (CASE WHEN (PackageData IS NULL) THEN NULL ELSE 0x END) AS PackageData, Signature
FROM _ActiveSessionData
WHERE SessionID = {SessionID}
ORDER BY ApplyOrder";
        sql = sql.Format(new { SessionID = sessionID });

        var returnVal = Database.SqlQuery<_ActiveSessionDataRow>(sql).ToArray();
        session.LastActiveTime = DateTime.UtcNow;
        this.SaveChanges();
        CleanupSessionData();
        return returnVal;
      }
    }

    /// <summary>
    /// Applies one session row and deletes it when done. A row with data is a package, which is
    /// applied and stored from _ActiveSessionData. A row without data holds
    /// "Command;PackageID;extra" in Signature. ApplyAsActive moves the existing active package to
    /// this row's ApplyOrder and applies it with the signature in extra. ApplyAsMaster applies it
    /// with storing, which moves it into history. Remove deletes it.
    /// </summary>
    public void ApplySessionPackage(_ActiveSessionDataRow sessionPackage, ref OperationProgress progress)
    {
      using( LogProfiler.Format("ApplySessionPackage({0})", sessionPackage.SessionID) )
      {
        if( AnyUnpackagedChanges() )
        {
          throw CmnGeneral.DebugHelp.NEW_EXCEPTION("Cannot apply session data with unpackaged changes present!");
        }

        if( sessionPackage.PackageData == null )
        {
          string[] cmdParts = sessionPackage.Signature.Split(';');
          // Enum.Parse throws on an unknown command name and Guid.Parse on a malformed ID, both
          // before anything changes.
          var cmd = (APPLY_CMD)Enum.Parse(typeof(APPLY_CMD), cmdParts[0]);
          var packageID = Guid.Parse(cmdParts[1]);
          switch( cmd )
          {
          case APPLY_CMD.ApplyAsActive:
            var packageSig = cmdParts[2];
            string sql = @"
UPDATE _ActivePackages
SET ApplyOrder = @applyOrder
WHERE PackageID = @packageID;
";
            this.ExecuteSqlWithAbort(sql,
              DbExtensions.MakeSqlParameter("@applyOrder", sessionPackage.ApplyOrder, ParameterDirection.Input),
              DbExtensions.MakeSqlParameter("@packageID", packageID, ParameterDirection.Input));

            string whereCondition = string.Format("ApplyOrder = {0}", sessionPackage.ApplyOrder);
            using( SqlProcessor proc = new SqlProcessor(Database) )
            {
              using( DbBinaryReader br = new DbBinaryReader(
                proc, "_ActivePackages", "PackageData", whereCondition, null) )
              {
                ApplyPackage(br, packageSig, ref progress, bStorePackage: false, bDirectToMaster: false, bValidateSignature: true);
              }
            }
            break;
          case APPLY_CMD.ApplyAsMaster:
            packageSig = cmdParts[2];
            int packageApplyOrder = Database.SqlQuery<int>("SELECT ApplyOrder FROM _ActivePackages WHERE PackageID = @packageID",
              DbExtensions.MakeSqlParameter("@packageID", packageID, ParameterDirection.Input)).Single();
            whereCondition = string.Format("ApplyOrder = {0}", packageApplyOrder);
            using( SqlProcessor proc = new SqlProcessor(Database) )
            {
              using( DbBinaryReader br = new DbBinaryReader(
                proc, "_ActivePackages", "PackageData", whereCondition, null) )
              {
                ApplyPackage(br, packageSig, ref progress, bStorePackage: true, bDirectToMaster: false, bValidateSignature: true);
              }
            }

            break;
          case APPLY_CMD.Remove:
            this.ExecuteSqlWithAbort("DELETE FROM _ActivePackages WHERE PackageID = @packageID",
              DbExtensions.MakeSqlParameter("@packageID", packageID, ParameterDirection.Input));
            break;
          default:
            throw CmnGeneral.DebugHelp.NEW_EXCEPTION("Unknown apply command ({0})!", cmd);
          }
        }
        else
        {
          string whereCondition = string.Format("(SessionID = {0}) AND (ApplyOrder = {1})",
            sessionPackage.SessionID, sessionPackage.ApplyOrder);
          using( SqlProcessor proc = new SqlProcessor(Database) )
          {
            using( DbBinaryReader br = new DbBinaryReader(
              proc, "_ActiveSessionData", "PackageData", whereCondition, null) )
            {
              ApplyPackage(br, sessionPackage.Signature, ref progress, bStorePackage: true, bDirectToMaster: false, bValidateSignature: true);
            }
          }
        }

        // Package/command was successfully applied
        string deleteSql = @"
DELETE FROM _ActiveSessionData
WHERE (SessionID = @sessionID)
  AND (ApplyOrder = @applyOrder);
";
        this.ExecuteSqlWithAbort(deleteSql,
          DbExtensions.MakeSqlParameter("@sessionID", sessionPackage.SessionID, ParameterDirection.Input),
          DbExtensions.MakeSqlParameter("@applyOrder", sessionPackage.ApplyOrder, ParameterDirection.Input));
      }
    }

    /// <summary>
    /// Builds the text that ApplySessionPackage splits on ';'. Example: Remove with no extra gives
    /// "Remove;&lt;guid&gt;;". extra is read back as the third part.
    /// </summary>
    public static string MakeApplyCommand(APPLY_CMD eCmd, Guid packageID, string extra = null)
    {
      return String.Format("{0};{1};{2}", eCmd, packageID, extra ?? "");
    }

    public void ImportTableData(TABLE_ID eTableID, string dataFilePath, string signature,
      Action<int> reportProgress, CancellationToken cancellationToken)
    {
      log.DebugFormat("Importing {0} data from \"{1}\"", eTableID, dataFilePath);
      using( FileStream file = new FileStream(dataFilePath, FileMode.Open, FileAccess.Read, FileShare.Read) )
      {
        ImportTableData(eTableID, file, signature, reportProgress, cancellationToken);
      }
    }

    /// <summary>
    /// Streams a gzip-compressed JSON table export into the table through ImportJsonTable, which
    /// also receives the hasher and the signature. The tracker on the compressed stream drives
    /// progress, reported as byte deltas at most once a second. The tracker on the decompressed
    /// stream requests a pause after every 64 MiB. The callback throws when cancellation is
    /// requested.
    /// </summary>
    public void ImportTableData(TABLE_ID eTableID, Stream fileStream, string signature,
      Action<int> reportProgress, CancellationToken cancellationToken)
    {
      using( LogProfiler.Format("ImportTableData({0})", eTableID) )
      {
        TableOperations tableOps = Schema.GetTableOps(eTableID);

        long lastStopPos = 0;
        long lastReportPosition = 0;
        DateTime lastReportTime = DateTime.MinValue;
        TimeSpan reportInterval = TimeSpan.FromSeconds(1);
        using( SHA256 hasher = SHA256.Create() )
        using( CryptoStream csFile = new CryptoStream(fileStream, hasher, CryptoStreamMode.Read) )
        using( StreamPositionTracker sourceTrackingStream = new StreamPositionTracker(csFile) )
        using( GZipStream gz = new GZipStream(sourceTrackingStream, CompressionMode.Decompress) )
        using( StreamPositionTracker dataTrackingStream = new StreamPositionTracker(gz) )
        using( StreamReader sr = new StreamReader(dataTrackingStream, Encoding.UTF8, detectEncodingFromByteOrderMarks: false, bufferSize: 1024 * 64, leaveOpen: false) )
        using( JsonTextReader jtr = new JsonTextReader(sr) )
        {
          tableOps.ImportJsonTable(Database, jtr, hasher, signature, () =>
          {
            cancellationToken.ThrowIfCancellationRequested();
            var now = DateTime.UtcNow;
            if( (now - lastReportTime) >= reportInterval )
            {
              reportProgress((int)(sourceTrackingStream.Position - lastReportPosition));
              lastReportPosition = sourceTrackingStream.Position;
              lastReportTime = now;
            }

            // Throw in a bit of a delay when we have a large amount of data
            // without a delay.  This gives other tasks a chance to finish.
            bool bAddDelay = (dataTrackingStream.Position - lastStopPos) > (1024L * 1024 * 64);
            if( bAddDelay )
            {
              lastStopPos = dataTrackingStream.Position;
            }

            return bAddDelay;
          });
          // The final report covers the bytes read since the last report, so the deltas add up to
          // the whole compressed size.
          reportProgress((int)(sourceTrackingStream.Position - lastReportPosition));
        }
      }
    }

    /// <summary>
    /// Adds a master-signed package from a file directly to _PackageHistory without applying its
    /// changes. A first pass parses the header and hashes the compressed bytes. The hash must match
    /// the signature, and the signature must verify with the master public key. The header row is
    /// then inserted with empty data, and a second pass copies the file unchanged into PackageData.
    /// </summary>
    public void ImportRegionPackage(string dataFilePath, string signature)
    {
      log.DebugFormat("Importing package data from \"{0}\"", dataFilePath);
      PackageSignature sig = new PackageSignature(signature);
      _PackageHistoryEntry packageHeader = new _PackageHistoryEntry();

      JObject root;
      PdbHashValue sourceHash;
      using( FileStream file = new FileStream(dataFilePath, FileMode.Open, FileAccess.Read, FileShare.Read) )
      using( SHA256 sourceHasher = SHA256.Create() )
      using( CryptoStream sourceCs = new CryptoStream(file, sourceHasher, CryptoStreamMode.Read) )
      using( GZipStream gz = new GZipStream(sourceCs, CompressionMode.Decompress) )
      using( StreamReader sr = new StreamReader(gz, Encoding.UTF8) )
      using( JsonTextReader jtr = new JsonTextReader(sr) )
      {
        root = (JObject)JToken.ReadFrom(jtr);
        while( jtr.Read() )
        {
          log.InfoFormat("ImportRegionPackage discarding extra token: \"{0}\"", jtr.TokenType);
        }
        jtr.Close();

        sourceHash = (PdbHashValue)sourceHasher.Hash;
      }

      if( !sig.IsValid(GetLocalSetting("Public key")) ||
        !sourceHash.Equals(sig.Data.HashValue) )
      {
        throw CmnGeneral.DebugHelp.NEW_EXCEPTION("Package has an invalid signature!");
      }

      // ApplyOrder comes from the signature, so the package keeps the master's numbering. A
      // signature without an ApplyOrder throws here.
      packageHeader.ApplyOrder = sig.Data.ApplyOrder.Value;
      packageHeader.PackageID = root["PackageID"].ToObject<Guid>();
      packageHeader.Description = root["Description"].ToObject<string>();
      packageHeader.SourceDatabaseID = root["SourceDatabaseID"].ToObject<Guid>();
      packageHeader.UserGUID = sig.Data.UserGUID;
      packageHeader.SignatureTime = sig.Data.SignatureTime;
      packageHeader.AffectedRegion = sig.Data.AffectedRegion;
      packageHeader.PackageData = new byte[0];
      packageHeader.HashValue = sig.Data.HashValue;
      packageHeader.Signature = signature;
      DbExtensions.InsertNow(this, packageHeader);

      string whereCondition = string.Format("ApplyOrder = {0}", packageHeader.ApplyOrder);
      using( FileStream file = new FileStream(dataFilePath, FileMode.Open, FileAccess.Read, FileShare.Read) )
      using( DbBinaryWriter bw = new DbBinaryWriter(
        Database, "_PackageHistory", "PackageData", whereCondition, null) )
      {
        file.CopyTo(bw, 1024 * 1024);
      }
    }

    /// <summary>
    /// Master-only lookup of a user's signing key, optionally including earlier keys. Returns the
    /// text "0x" when no account is found.
    /// </summary>
    public string LookupUserSigningKey(string userGUID, bool bIncludeHistory = false)
    {
      if( DatabaseType != PdbSettings.PDB_DB_TYPE.eMaster_DB_Type )
      {
        throw new InvalidOperationException();
      }

      string returnVal;
      using( SqlProcessor proc = new SqlProcessor(this.Database) )
      {
        var account = PdbUserManagement.LookupAccountByGuid(proc, userGUID, true);
        if( account == null )
        {
          returnVal = "0x";
        }
        else
        {
          returnVal = account.GetSigningKey(bIncludeHistory);
        }
      }
      return returnVal;
    }

    /// <summary>
    /// Inserts a new enabled account with a fresh GUID, using the user name as the full name too.
    /// Security info is set up before the password is set.
    /// </summary>
    public static void AddDefaultUserAccount(SqlProcessor processor, string userName, string userPassword, PdbUserManagement.PDB_PRIVILEGE_LEVEL eLevel, string description = null)
    {
      DateTime now = DateTime.UtcNow;

      PdbUserAccount acct = new PdbUserAccount();
      acct.UserGUID = PdbSettings.MakeGuid();
      acct.UserNameClearText = userName;
      acct.FullNameClearText = userName;
      acct.Privilege = (Int32)eLevel;
      acct.DescriptionClearText = description;
      acct.bAccountDisabled = 0;
      acct.DateCreated = now;
      acct.DateModified = now;

      acct.UpdateSecurityInfo();
      acct.SetLocalAccountPassword(userPassword, forceExpire: false, preHashedPassword: false);

      DbExtensions.InsertNow(processor, acct);
    }

    /// <summary>
    /// Converts every account to the enhanced security format. For each one it builds the security
    /// info, decrypts the stored password and stores it again through SetLocalAccountPassword with
    /// forceExpire true. If any account already has SecurityInfoStr, the run throws.
    /// </summary>
    public static void UpgradeUserAccounts(SqlProcessor processor)
    {
      foreach( var acct in processor.SqlQueryEx<PdbUserAccountEnhSecurityUpgrade>("SELECT {ALL} FROM {TABLE}").ToArray() )
      {
        if( acct.SecurityInfoStr != null )
        {
          throw CmnGeneral.DebugHelp.NEW_EXCEPTION("User account is already secure!");
        }
        acct.UpdateSecurityInfo();

        string password = PdbUserManagement.Rsa_DecryptString(acct.Passwrd);
        acct.SetLocalAccountPassword(password, forceExpire: true, preHashedPassword: true);
        DbExtensions.UpdateNow(processor, acct);
      }
    }

    public string GetPasswordDeficiencyIfConfigured(PdbUserAccount userEntry, string password, bool bCheckHistory = true)
    {
      string reason;
      using( SqlProcessor proc = Database.AsSqlProcessor() )
      {
        reason = PdbUserManagement.GetPasswordDeficiencyIfConfigured(
          proc, userEntry, password, bCheckHistory);
      }
      return reason;
    }

    /// <summary>
    /// Runs the XLOCK read of _ChangeLog in GetUnpackagedSize only for its lock and discards the
    /// result. Inside the context's transaction the lock is held until Commit or Rollback, which
    /// blocks other contexts that want those rows.
    /// </summary>
    public void AcquirePackageLock()
    {
      log.DebugFormat("Acquiring package lock");
      AnyUnpackagedChanges();
    }

    /// <summary>
    /// Byte arrays are compared by content, and two JObjects are compared as PackagedValue, the
    /// form used for chunked long strings. Anything else goes through Object.Equals, where two
    /// nulls match and a null against a value does not.
    /// </summary>
    private static bool IsValueMismatched(object obj1, object obj2)
    {
      if( (obj1 != null) && (obj2 != null) &&
        obj1.GetType() == typeof(byte[]) && obj2.GetType() == typeof(byte[]) )
      {
        return !((byte[])obj1).SequenceEqual((byte[])obj2);
      }
      else if( (obj1 != null) && (obj2 != null) &&
        obj1.GetType() == typeof(JObject) && obj2.GetType() == typeof(JObject) )
      {
        PackagedValue packagedValue1 = (PackagedValue)(JObject)obj1;
        PackagedValue packagedValue2 = (PackagedValue)(JObject)obj2;
        return !packagedValue1.Equals(packagedValue2);
      }
      else
      {
        return !Object.Equals(obj1, obj2);
      }
    }

    /// <summary>
    /// Creates the package at ApplyOrder 0: a header with an empty Changes list, signed with the
    /// master private key under REGION_CRS_____ with an empty user GUID, and inserted into
    /// _PackageHistory. The "Sync database ID" and "Private key" settings must already exist.
    /// </summary>
    public static void AddBasePackage(SqlProcessor proc)
    {
      Guid sourceDatabaseID = Guid.Parse(PdbSettings.GetLocalSetting(proc, "Sync database ID"));

      // Package
      _PackageHistoryEntry basePackage = new _PackageHistoryEntry();
      basePackage.PackageID = Guid.NewGuid();
      basePackage.Description = "Base";
      basePackage.SourceDatabaseID = sourceDatabaseID;

      // Package data
      using( MemoryStream outStream = new MemoryStream() )
      using( GZipStream gz = new GZipStream(outStream, CompressionLevel.Optimal) )
      using( StreamWriter sw = new StreamWriter(gz) )
      using( JsonTextWriter jtw = new JsonTextWriter(sw) )
      {
        jtw.WriteStartObject();
        WritePackageHeader(jtw, basePackage.PackageID, basePackage.Description, basePackage.SourceDatabaseID);
        jtw.WritePropertyName("Changes");
        jtw.WriteStartArray();
        jtw.WriteEndArray();
        jtw.WriteEndObject();
        // Closing the writer chain writes the gzip trailer into outStream. ToArray still returns
        // every byte after the stream is closed.
        jtw.Close();
        basePackage.PackageData = outStream.ToArray();
      }

      // Signature
      PackageSignature signature = new PackageSignature();
      signature.Data.ApplyOrder = 0;
      signature.Data.UserGUID = "";
      signature.Data.SignatureTime = DateTime.UtcNow;
      signature.Data.AffectedRegion = "REGION_CRS_____";
      // The hash covers the compressed bytes, as it does for every other package.
      signature.Data.HashValue = (PdbHashValue)CmnGeneral.HashCalculator.QuickHash(basePackage.PackageData, 0, -1);
      signature.Sign(PdbSettings.GetLocalSetting(proc, "Private key"));

      // Copy all the fields from the signature
      basePackage.ApplyOrder = signature.Data.ApplyOrder.Value;
      basePackage.UserGUID = signature.Data.UserGUID;
      basePackage.SignatureTime = signature.Data.SignatureTime;
      basePackage.AffectedRegion = signature.Data.AffectedRegion;
      basePackage.HashValue = signature.Data.HashValue;
      basePackage.Signature = signature.ToString();

      DbExtensions.InsertNow(proc, basePackage);
    }

    /// <summary>
    /// Rolls back all active packages, newest first, after shifting every ApplyOrder up by
    /// APPLY_IDLE_OFFSET so the packages are marked idle. Does nothing when idle packages already
    /// exist, and throws while unpackaged changes are present. The rows stay in _ActivePackages for
    /// ReApplyLocalPackages.
    /// </summary>
    public void UnApplyLocalPackages(ref OperationProgress progress)
    {
      using( LogProfiler.Format("UnApplyLocalPackages") )
      {
        // Remove from the database all packages with an apply order greater
        // than the idle offset      
        if( !AnyIdlePackages() )
        {
          if( AnyUnpackagedChanges() )
          {
            throw CmnGeneral.DebugHelp.NEW_EXCEPTION("Cannot unapply packages with unpackaged changes present!");
          }

          string sql = @"
UPDATE _ActivePackages
SET ApplyOrder = ApplyOrder + @idleOffset
";
          this.ExecuteSqlWithAbort(sql, DbExtensions.MakeSqlParameter("@idleOffset", APPLY_IDLE_OFFSET, ParameterDirection.Input));

          sql = @"
SELECT ApplyOrder, PackageID, 0x AS PackageData, Signature
FROM _ActivePackages
ORDER BY ApplyOrder DESC";
          // Descending order undoes later packages before the ones they were built on.
          foreach( var pkg in Database.SqlQuery<_ActivePackageEntry>(sql).ToArray() )
          {
            string whereCondition = string.Format("ApplyOrder = {0}", pkg.ApplyOrder);
            using( SqlProcessor proc = new SqlProcessor(Database) )
            {
              using( DbBinaryReader br = new DbBinaryReader(proc, "_ActivePackages", "PackageData", whereCondition, null) )
              {
                RollbackPackage(br, pkg.Signature, ref progress);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Applies idle packages again in their original order. On a field database each one is then
    /// moved to the next free order below the offset, so the sequence is kept. Example: idle
    /// 1000000000 and 1000000001, with live orders 0 to 4, become 5 and 6. On the master they are
    /// applied directly with storing, which moves them into history.
    /// </summary>
    public void ReApplyLocalPackages(ref OperationProgress progress)
    {
      using( LogProfiler.Format("ReApplyLocalPackages") )
      {
        // Reapply all packages with an apply order greater than the idle offset
        if( AnyIdlePackages() )
        {
          // Master DBs can't be re-applied -- just move it down with the rest
          // of the packages (i.e. don't allow the idle offset).  This happens
          // if we are applying sync files that contain packages above the
          // idle offset.
          bool bDirectToMaster = (DatabaseType == PdbSettings.PDB_DB_TYPE.eMaster_DB_Type);

          int newApplyOrder = GetNextActivePackageApplyOrder();
          string sql = @"
SELECT ApplyOrder, PackageID, 0x AS PackageData, Signature
FROM _ActivePackages
WHERE ApplyOrder >= @idleOffset
ORDER BY ApplyOrder";
          foreach( var pkg in Database.SqlQuery<_ActivePackageEntry>(sql,
            DbExtensions.MakeSqlParameter("@idleOffset", APPLY_IDLE_OFFSET, ParameterDirection.Input)).ToArray() )
          {
            string whereCondition = string.Format("ApplyOrder = {0}", pkg.ApplyOrder);
            using( SqlProcessor proc = new SqlProcessor(Database) )
            {
              using( DbBinaryReader br = new DbBinaryReader(proc, "_ActivePackages", "PackageData", whereCondition, null) )
              {
                ApplyPackage(br, pkg.Signature, ref progress, 
                  bStorePackage: bDirectToMaster, bDirectToMaster: bDirectToMaster, bValidateSignature: true);
              }
            }

            if( DatabaseType != PdbSettings.PDB_DB_TYPE.eMaster_DB_Type )
            {
              sql = @"
UPDATE _ActivePackages SET ApplyOrder = @nextApplyOrder WHERE ApplyOrder = @currentApplyOrder";
              this.ExecuteSqlWithAbort(sql, DbExtensions.MakeSqlParameter("@currentApplyOrder", pkg.ApplyOrder, ParameterDirection.Input),
                DbExtensions.MakeSqlParameter("@nextApplyOrder", newApplyOrder, ParameterDirection.Input));
              newApplyOrder++;
            }
          }
        }
      }
    }

    public bool AnyUnpackagedChanges()
    {
      return GetUnpackagedSize() > 0;
    }

    /// <summary>
    /// Total characters of FieldValues in the change log, read under XLOCK. No rows gives 0. A sum
    /// of 0 with rows present means empty entries and throws.
    /// </summary>
    public long GetUnpackagedSize()
    {
      string sql = "SELECT SUM((LEN(FieldValues))) FROM _ChangeLog WITH (XLOCK);";
      long? returnVal = Database.SqlQuery<long?>(sql).SingleOrDefault();
      if( returnVal != null )
      {
        if( returnVal.Value == 0 )
        {
          throw CmnGeneral.DebugHelp.NEW_EXCEPTION("Change log contains empty rows!");
        }
      }
      else
      {
        returnVal = 0;
      }

      return returnVal.Value;
    }

    public bool AnyIdlePackages()
    {
      return GetIdleSize() > 0;
    }

    /// <summary>
    /// Compressed bytes held by idle packages. No such rows gives 0. Rows with empty data throw.
    /// </summary>
    public long GetIdleSize()
    {
      string sql = @"
SELECT SUM(DATALENGTH(PackageData))
FROM _ActivePackages
WHERE ApplyOrder >= @idleOffset;
";
      long? returnVal = Database.SqlQuery<long?>(sql, DbExtensions.MakeSqlParameter("@idleOffset", APPLY_IDLE_OFFSET, ParameterDirection.Input)).SingleOrDefault();
      if( returnVal != null )
      {
        if( returnVal.Value == 0 )
        {
          throw CmnGeneral.DebugHelp.NEW_EXCEPTION("Active packages with no package data are present!");
        }
      }
      else
      {
        returnVal = 0;
      }

      return returnVal.Value;
    }

    public bool AnyActivePackages()
    {
      return GetActiveSize() > 0;
    }

    /// <summary>
    /// Same as GetIdleSize, but over every active package.
    /// </summary>
    public long GetActiveSize()
    {
      string sql = @"
SELECT SUM(DATALENGTH(PackageData))
FROM _ActivePackages;
";
      long? returnVal = Database.SqlQuery<long?>(sql).SingleOrDefault();
      if( returnVal != null )
      {
        if( returnVal.Value == 0 )
        {
          throw CmnGeneral.DebugHelp.NEW_EXCEPTION("Active packages with no package data are present!");
        }
      }
      else
      {
        returnVal = 0;
      }

      return returnVal.Value;
    }
  }
}
