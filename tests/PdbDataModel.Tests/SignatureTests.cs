/*
 * Checks PackageSignature in two modes. A master signature is made with an RSA private key and
 * checked with the public key. An active signature is made with a hex key and checked against a
 * comma-separated key list. Each test signs, serializes with ToString, rebuilds a signature from
 * that text and calls IsValid, and setting ApplyOrder is what makes a signature a master one here.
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
  public class SignatureTests
  {
    private static (string privateKey, string publicKey) MakeMasterKeyPair()
    {
      // The same key format CreateNewMasterKeyPair stores in the local settings.
      using RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(PackageSignature.RSA_KEY_SIZE);
      // Keeps the generated key out of the machine's key store, so it lives only in this object.
      rsa.PersistKeyInCsp = false;
      // ToXmlString(true) includes the private parameters, while false gives only the public part.
      return (rsa.ToXmlString(true), rsa.ToXmlString(false));
    }

    private static string MakeActiveKey()
    {
      // Gives "0x" followed by 64 hex digits from 32 random bytes.
      return "0x" + Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
    }

    [Fact]
    public void MasterSignatureVerifiesWithThePublicKeyAndCarriesTheHash()
    {
      var (privateKey, publicKey) = MakeMasterKeyPair();
      using MemoryStream stream = new MemoryStream();
      PdbHashValue hash = PdbDataContext.PackageFromJson(PackageTests.MakeSamplePackage(), stream);

      PackageSignature signer = new PackageSignature();
      signer.Data.ApplyOrder = 12;
      signer.Data.UserGUID = "";
      signer.Data.AffectedRegion = "REGION_CRS_____";
      // The package hash goes into the signed data, so a receiver can compare it with the package
      // bytes.
      signer.Data.HashValue = hash;
      signer.Sign(privateKey);

      PackageSignature received = new PackageSignature(signer.ToString());
      Assert.True(received.Data.IsMaster);
      Assert.True(received.IsValid(publicKey));
      Assert.True(received.Data.HashValue.Equals(SHA256.HashData(stream.ToArray())));
      // A fresh, unrelated key pair must not verify.
      Assert.False(received.IsValid(MakeMasterKeyPair().publicKey));
    }

    [Fact]
    public void ActiveSignatureVerifiesWithAnyKeyOfTheListOnly()
    {
      string key = MakeActiveKey();
      PackageSignature signer = new PackageSignature();
      signer.Data.UserGUID = "USER1";
      signer.Data.HashValue = new PdbHashValue(SHA256.HashData(new byte[] { 1, 2, 3 }));
      signer.Sign(key);

      PackageSignature received = new PackageSignature(signer.ToString());
      Assert.False(received.Data.IsMaster);
      Assert.True(received.IsValid(key));
      // A signature is valid when any key in the comma-separated list matches, wherever that key
      // stands in the list.
      Assert.True(received.IsValid(MakeActiveKey() + "," + key));
      Assert.False(received.IsValid(MakeActiveKey() + "," + MakeActiveKey()));
    }

    [Fact]
    public void SignatureFailsWhenTheSignedDataChanges()
    {
      string key = MakeActiveKey();
      var (privateKey, publicKey) = MakeMasterKeyPair();
      // A null ApplyOrder gives an active signature signed with the hex key, and 3 gives a master
      // one signed with the RSA private key.
      foreach( long? applyOrder in new long?[] { null, 3 } )
      {
        PackageSignature signer = new PackageSignature();
        signer.Data.ApplyOrder = applyOrder;
        signer.Data.UserGUID = "USER1";
        signer.Data.HashValue = new PdbHashValue(SHA256.HashData(new byte[] { 1 }));
        signer.Sign(applyOrder.HasValue ? privateKey : key);

        JObject sigObj = JObject.Parse(signer.ToString());
        // SignatureData is a byte array in the JSON, held as base64 text by Newtonsoft, containing
        // the UTF-8 JSON of the signed data. It is decoded, its UserGUID is changed, and it is
        // written back.
        JObject data = JObject.Parse(System.Text.Encoding.UTF8.GetString(sigObj["SignatureData"].ToObject<byte[]>()));
        data["UserGUID"] = "USER2";
        sigObj["SignatureData"] = System.Text.Encoding.UTF8.GetBytes(data.ToString());

        // Changing a signed field must make verification fail in both modes.
        Assert.False(new PackageSignature(sigObj).IsValid(applyOrder.HasValue ? publicKey : key));
      }
    }
  }
}
