/*
 * Builds a sample change package with ChangePackager and checks what survives packaging: the
 * compressed JSON written by PackageFromJson, the hash it returns, and the package read back
 * through GetPackageJson. Change sets are opened, filled and closed in that order before
 * MakePackage. A package whose sets hold no changes comes back null unless creation is forced.
 * MakeSamplePackage is also used by the signature tests.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using CmnGeneral;
using Newtonsoft.Json.Linq;
using PdbDataModel;
using Xunit;

namespace PdbDataModel.Tests
{
  public class PackageTests
  {
    internal static ChangePackager.Package MakeSamplePackage()
    {
      ChangePackager packager = new ChangePackager();
      // The first set inserts two relays and the second updates one of them, one second later.
      packager.OpenChangeSet(PdbDataContext.TABLE_ID.Relay, CHANGE_TYPE.INSERT, new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc));
      packager.AddChange(new JObject { ["RelayGUID"] = "R1" }, null, new JObject { ["RelayName"] = "Feeder 1" });
      packager.AddChange(new JObject { ["RelayGUID"] = "R2" }, null, new JObject { ["RelayName"] = "Feeder 2" });
      packager.CloseChangeSet();
      packager.OpenChangeSet(PdbDataContext.TABLE_ID.Relay, CHANGE_TYPE.UPDATE, new DateTime(2026, 1, 2, 3, 4, 6, DateTimeKind.Utc));
      packager.AddChange(new JObject { ["RelayGUID"] = "R1" }, new JObject { ["Notes"] = "a" }, new JObject { ["Notes"] = "b" });
      packager.CloseChangeSet();
      // 181 is the schema number, which the round trip test reads back as DbSchema.
      return packager.MakePackage(181, PdbDataContext.CURRENT_SYNC_SCHEMA, PdbDataContext.CURRENT_SQLPROC_SCHEMA,
        "Sample", Guid.NewGuid());
    }

    [Fact]
    public void PackageRoundTripsThroughCompressedJsonWithItsHash()
    {
      ChangePackager.Package package = MakeSamplePackage();
      package.CustomScript = "PRINT 1";
      package.CustomScript = null;
      using MemoryStream stream = new MemoryStream();
      PdbHashValue hash = PdbDataContext.PackageFromJson(package, stream);
      byte[] data = stream.ToArray();

      // The returned hash equals both SHA-256 of the written bytes and the
      // HashCalculator.QuickHash result, so either one can check a stored package.
      Assert.True(hash.Equals(SHA256.HashData(data)));
      Assert.True(hash.Equals((PdbHashValue)HashCalculator.QuickHash(data, 0, -1)));

      // Assigning the parsed JObject here relies on a conversion from JObject to Package.
      ChangePackager.Package readBack = JObject.Parse(PdbDataContext.GetPackageJson(new MemoryStream(data)));
      Assert.Equal(package.PackageID, readBack.PackageID);
      Assert.Equal(2, readBack.Changes.Count);
      Assert.Equal(CHANGE_TYPE.UPDATE, readBack.Changes[1].ChangeType);
      // Changes[0] is the insert set, and its second change carries "Feeder 2".
      Assert.Equal("Feeder 2", (string)readBack.Changes[0].Changes[1].New["RelayName"]);
      Assert.Equal(181, readBack.DbSchema);
      Assert.Null(readBack.CustomScript);
    }

    [Fact]
    public void EmptyChangeSetsAreNotPackaged()
    {
      ChangePackager packager = new ChangePackager();
      packager.OpenChangeSet(PdbDataContext.TABLE_ID.Relay, CHANGE_TYPE.DELETE, DateTime.UtcNow);
      packager.CloseChangeSet();
      // The open and close pair leaves a set with no changes, which on its own yields no package.
      Assert.Null(packager.MakePackage(181, 9, 20, null, Guid.Empty));

      packager.ForcePackageCreation();
      ChangePackager.Package forced = packager.MakePackage(181, 9, 20, null, Guid.Empty);
      Assert.Equal(0, forced.Changes.Count);
      // The null description passed in comes back as an empty string.
      Assert.Equal("", forced.Description);
    }
  }
}
