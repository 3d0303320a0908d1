using System;
using System.Data.SqlClient;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Threading;
using CmnDatabaseExt;
using CmnGeneral;
using Newtonsoft.Json.Linq;
using PdbDataModel;
using PdbDataModel.Entities;
using PdbLoginCommon;

// A host of the library. With no argument it makes, signs and checks a package; with a SQL Server
// connection string to an empty database it creates a master database there and opens it.
IPdbSchema schema = PdbSchema.GetDefaultSchema();
if( args.Length == 0 )
{
  ChangePackager packager = new ChangePackager();
  packager.OpenChangeSet(PdbDataContext.TABLE_ID.Relay, CHANGE_TYPE.INSERT, DateTime.UtcNow);
  packager.AddChange(new JObject { ["RelayGUID"] = PdbSettings.MakeGuid() }, null, new JObject { ["RelayName"] = "Feeder 12" });
  packager.CloseChangeSet();
  packager.OpenChangeSet(PdbDataContext.TABLE_ID.PdbRegions, CHANGE_TYPE.UPDATE, DateTime.UtcNow);
  packager.AddChange(new JObject { ["RegionGUID"] = "NORTH" }, new JObject { ["RegionDescrip"] = "North" }, new JObject { ["RegionDescrip"] = "North-east" });
  packager.CloseChangeSet();
  ChangePackager.Package package = packager.MakePackage(schema.MainSchema, PdbDataContext.CURRENT_SYNC_SCHEMA,
    PdbDataContext.CURRENT_SQLPROC_SCHEMA, "Example changes", Guid.NewGuid());

  string path = Path.Combine(Path.GetTempPath(), package.PackageID + ".json.gz");
  PackageSignature signer = new PackageSignature();
  using( FileStream file = File.Create(path) )
  {
    signer.Data.HashValue = PdbDataContext.PackageFromJson(package, file);
  }

  // A master key pair as CreateNewMasterKeyPair makes it; a master signature has an apply order.
  using RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(PackageSignature.RSA_KEY_SIZE);
  signer.Data.ApplyOrder = 1;
  signer.Data.UserGUID = "";
  signer.Data.AffectedRegion = "REGION_CRS_____";
  signer.Sign(rsa.ToXmlString(true));

  // The receiving side: the hash over the compressed bytes, then the signature, as ApplyPackage checks them.
  PackageSignature received = new PackageSignature(signer.ToString());
  PdbHashValue fileHash = (PdbHashValue)SHA256.HashData(File.ReadAllBytes(path));
  Console.WriteLine("Package file: {0} ({1} bytes)", path, new FileInfo(path).Length);
  Console.WriteLine("Hash matches the signature: {0}", fileHash.Equals(received.Data.HashValue));
  Console.WriteLine("Master signature verified: {0}", received.IsValid(rsa.ToXmlString(false)));
  using( FileStream file = File.OpenRead(path) )
  {
    Console.WriteLine(PdbDataContext.GetPackageJson(file));
  }
  File.Delete(path);

  Console.WriteLine("Tables of schema {0} in sync order:", schema.MainSchema);
  foreach( PdbDataContext.TABLE_ID id in schema.TableSyncOrder )
  {
    Console.WriteLine("  {0,2} {1}", schema.GetSyncOrder(id), schema.GetEntityType(id).GetTableName());
  }
  return;
}

// The database part needs SQL Server. Options cannot change inside a transaction, so they come first.
using( PdbDataContext setup = new PdbDataContext(args[0], bMigration: true) )
{
  PdbDataContext.DDL.SetDatabaseOptions(setup.Database.AsSqlProcessor(), schema, new SqlConnectionStringBuilder(args[0]).InitialCatalog);
  using( var transaction = setup.Database.BeginTransaction() )
  using( SqlProcessor proc = setup.Database.AsSqlProcessor() )
  {
    PdbDataContext.InitializeDatabaseSchema(proc, schema, bMaster: true);
    PdbDataContext.DDL.AddNonSyncData(proc, schema);
    PdbSettings.SetLocalSetting(proc, "This DB Is Type", ((int)PdbSettings.PDB_DB_TYPE.eMaster_DB_Type).ToString());
    PdbSettings.SetLocalSetting(proc, "Sync database ID", Guid.NewGuid().ToString());
    PdbDataContext.CreateNewMasterKeyPair(proc);
    PdbDataContext.AddBasePackage(proc);
    PdbDataContext.AddDefaultUserAccount(proc, "admin", "Example-Passw0rd", PdbUserManagement.PDB_PRIVILEGE_LEVEL.PDB_ADMINISTRATOR);
    transaction.Commit();
  }
  string userGuid = setup.PdbUserAccounts.Single(a => a.UserName == "admin").UserGUID;
  Thread.CurrentPrincipal = new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim(PdbUserManagement.USER_GUID_CLAIM, userGuid) }, "Example"));
}

using( PdbDataContext db = new PdbDataContext(args[0]) )
{
  db.GetSchema(out int mainSchema, out int syncSchema, out int procSchema);
  Console.WriteLine("Schema {0}, sync schema {1}, procedures {2}", mainSchema, syncSchema, procSchema);
  Console.WriteLine("Regions: {0}", string.Join(", ", db.GetAvailableRegions().Select(r => r.Name)));
  db.Commit();
}
