/*
 * Signs a package's metadata record and later checks that signature. Sign stamps the UTC time into
 * the SigData record, serializes it to JSON, keeps the UTF-8 bytes in SignatureData and hashes
 * them. A record with an ApplyOrder gets an RSA PKCS#1 SHA256 signature over that hash. Any other
 * record gets the hash AES-256 encrypted under a shared key, stored after its random IV. ToString
 * emits only the two byte arrays, which the string and JObject constructors read back, rebuilding
 * Data from SignatureData. IsValid recomputes the hash from SignatureData and takes the same
 * branch, chosen by ApplyOrder.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

using log4net;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using CmnDatabaseExt;
using PdbLoginCommon;
using CmnGeneral;

namespace PdbDataModel {
    public class PackageSignature {
        public const int RSA_KEY_SIZE = 4096; 
        protected const int IV_LENGTH = 16;

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// IsMaster is derived and ignored by JSON, so only the stored properties enter
        /// SignatureData, and the signing mode follows from ApplyOrder alone.
        /// </summary>
        public class SigData {
            [JsonIgnore]
            public bool IsMaster { get { return this.ApplyOrder.HasValue; } }
            public Int64? ApplyOrder { get; set; }
            public string UserGUID { get; set; }
            public DateTime SignatureTime { get; set; }
            public String AffectedRegion { get; set; }
            public PdbHashValue HashValue { get; set; }
        }

        /// <summary>
        /// Exact UTF-8 JSON bytes that were hashed, kept as bytes so verification hashes the same
        /// bytes rather than a re-serialization of Data.
        /// </summary>
        public byte[] SignatureData { get; protected set; }
        /// <summary>
        /// In master mode this holds the RSA signature; otherwise it holds a 16-byte IV followed by
        /// the AES ciphertext of the hash.
        /// </summary>
        public byte[] EncryptedSignatureHash { get; protected set; }
        [JsonIgnore]
        public SigData Data { get; protected set; }

        /// <summary>
        /// SignatureData and EncryptedSignatureHash stay null until Sign runs, so ToString before
        /// then writes nulls and IsValid has nothing to hash.
        /// </summary>
        public PackageSignature() {
            this.Data = new SigData();
        }

        public PackageSignature(String signatureStr) : this(JObject.Parse(signatureStr)) { }

        public PackageSignature(JObject sigObj) {
            // Newtonsoft reads byte arrays from base64 strings, matching how ToString writes them.
            this.SignatureData = sigObj["SignatureData"].ToObject<Byte[]>();
            this.EncryptedSignatureHash = sigObj["EncryptedSignatureHash"].ToObject<Byte[]>();

            String json = Encoding.UTF8.GetString(this.SignatureData);
            this.Data = JsonConvert.DeserializeObject<SigData>(json);
        }

        public override string ToString() {
            return JsonConvert.SerializeObject(this);
        }

        public bool IsValid(String keyStr) {
            bool ret;

            // The hash is recomputed from the stored bytes, so any change to SignatureData changes
            // it and fails both branches.
            PdbHashValue hash = new PdbHashValue(HashCalculator.QuickHash(this.SignatureData));
            // The mode comes from the signed record itself, so a record with ApplyOrder needs RSA
            // key XML in keyStr, and one without needs comma-separated AES keys.
            if(this.Data.ApplyOrder.HasValue) {
                using(RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(RSA_KEY_SIZE)) {
                    rsa.PersistKeyInCsp = false;
                    rsa.FromXmlString(keyStr); //private key, since public key doesn't include the type
                    RSAPKCS1SignatureDeformatter RSADeformatter = new RSAPKCS1SignatureDeformatter(rsa);
                    RSADeformatter.SetHashAlgorithm("SHA256");
                    ret = RSADeformatter.VerifySignature(hash, this.EncryptedSignatureHash);
                }
            } else {
                // Each comma-separated entry is one candidate key, tried in order until one
                // decrypts to the recomputed hash.
                PdbHashValue[] allMasterEncKeys = keyStr.Split(',').Select(k => new PdbHashValue(k.TSQL_Parse())).ToArray();

                ret = false;
                int i = 1;
                foreach(PdbHashValue masterEncKey in allMasterEncKeys) {
                    byte[] dec;
                    try {
                        //Use same IV value used in signature file
                        byte[] iv = new byte[IV_LENGTH];
                        // Undoes the layout Sign writes: the first 16 bytes are the IV and the
                        // rest is ciphertext, for example 48 bytes for a 32-byte hash with PKCS7
                        // padding.
                        Array.Copy(this.EncryptedSignatureHash, iv, IV_LENGTH);
                        using(MemoryStream ms = new MemoryStream(this.EncryptedSignatureHash, IV_LENGTH, (this.EncryptedSignatureHash.Length - IV_LENGTH))) {
                            using(Aes aes = Aes.Create()) {
                                aes.KeySize = 256;
                                using(ICryptoTransform decryptor = aes.CreateDecryptor(masterEncKey, iv)) {
                                    using(CryptoStream csDecrypt = new CryptoStream(ms, decryptor, CryptoStreamMode.Read)) {
                                        dec = new byte[1024];//Just a resizable buffer to send back
                                        // A single Read of up to 1024 bytes is made, and a result
                                        // of any length other than the hash's is treated as a
                                        // mismatch without comparing.
                                        int outPlainLen = csDecrypt.Read(dec, 0, dec.Length);
                                        if(outPlainLen == hash.Raw.Length) {
                                            Array.Resize(ref dec, outPlainLen);
                                        } else {
                                            dec = null;
                                        }
                                    }//end using cryptostream
                                }//decryptor
                            }//aes object
                        }//memory stream
                    } catch(Exception ex) {
                        // A wrong key usually fails the padding check and throws, so the exception
                        // is logged with attempt number i and the loop moves on to the next key.
                        DebugHelp.StdException(log, ex, "Error occurred decrypting the signature hash (attempt {0})!", i);
                        dec = null;
                    }

                    if(dec != null && hash.Equals(dec)) {
                        ret = true;
                        break;
                    }

                    ++i;
                }//end foreach(var allMasterEncKeys)
            }//end else!
            return ret;
        }

        public void Sign(String keyStr) {
            // The timestamp is set before serialization so the hash covers it, which means
            // re-signing always produces new SignatureData.
            this.Data.SignatureTime = DateTime.UtcNow;
            String json = JsonConvert.SerializeObject(this.Data);

            this.SignatureData = Encoding.UTF8.GetBytes(json);

            byte[] hash = HashCalculator.QuickHash(this.SignatureData);

            if(this.Data.ApplyOrder.HasValue) {//Master mode? then sign with RSA-encryption
                using(RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(RSA_KEY_SIZE)) {
                    rsa.PersistKeyInCsp = false;
                    rsa.FromXmlString(keyStr); //private key, since public key doesn't include the type
                    RSAPKCS1SignatureFormatter RSAFormatter = new RSAPKCS1SignatureFormatter(rsa);
                    RSAFormatter.SetHashAlgorithm("SHA256");
                    this.EncryptedSignatureHash = RSAFormatter.CreateSignature(hash);
                }
            } else {
                PdbHashValue masterEncKey = new PdbHashValue(keyStr.TSQL_Parse());
                byte[] iv = new byte[IV_LENGTH];
                using(var randomObj = RandomNumberGenerator.Create()) {
                    // A fresh random IV is made for each signature and stored in the clear,
                    // because IsValid needs it to decrypt.
                    randomObj.GetBytes(iv);
                }

                using(MemoryStream ms = new MemoryStream()) {
                    byte[] encData;
                    using(Aes aes = Aes.Create()) {
                        aes.KeySize = 256;//32x8=256
                        using(ICryptoTransform encryptor = aes.CreateEncryptor(masterEncKey, iv)) {
                            using(CryptoStream csEncrypt = new CryptoStream(ms, encryptor, CryptoStreamMode.Write)) {
                                csEncrypt.Write(hash, 0, hash.Length);
                            }//using(CryptoStream csEncrypt)
                        }//using(ICryptoTransform encryptor)
                    }//using(Aes aes)
                    // The stream is read only after the CryptoStream is disposed, which flushes
                    // the final padded block into ms.
                    encData = ms.ToArray();

                    // The stored layout is IV then ciphertext, for example 16 + 48 = 64 bytes for
                    // a 32-byte hash.
                    this.EncryptedSignatureHash = new byte[encData.Length + IV_LENGTH];
                    Array.Copy(iv, this.EncryptedSignatureHash, IV_LENGTH);
                    Array.Copy(encData, 0, this.EncryptedSignatureHash, IV_LENGTH, encData.Length);
                }
            }//end else!
        }//end method sign
    }
}
