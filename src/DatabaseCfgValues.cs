/*
 * Keeps two case-insensitive maps of configuration values, one site-wide and one per source
 * database, and exposes typed properties that parse from and write back to them. Only SourceDbType
 * and the two pair arrays GlobalValues and LocalValues are data members, so serialization carries
 * each map as a key/value array and rebuilds it on the way in. Each typed property first calls
 * EnsureGlobalCfg or EnsureLocalCfg, so a missing map is created on first use. Flags are stored as
 * "1"/"0", numbers and enums as decimal text, and nested objects as JSON text. Setting
 * LoginSettings also rewrites SSOConfigured, so one assignment changes both maps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Newtonsoft.Json.Linq;
using PdbLoginCommon;
using static PdbLoginCommon.PdbAdminOptions;
using PdbUserManagement = PdbLoginCommon.PdbUserManagement;
using PdbSettings = PdbLoginCommon.PdbSettings;

namespace PdbDataModel
{
  //------------------------------------------------------------------------------
  // This class is serialized with XML/JSON and passed back to client.
  // Supports easy loading / saving of Source-specific and Global configuration
  // options.
  //------------------------------------------------------------------------------
  [DataContract]
  public class DatabaseCfgValues
  {
    #region DataContract Properties

    /// <summary>
    /// Gates the per-source options: unless this is SOURCE, RestrictDbNames and
    /// RegionSelectionLimit read as null and ignore writes.
    /// </summary>
    [DataMember]
    public PdbSettings.PDB_DB_TYPE? SourceDbType { get; set; } // Source DB only

    // Serialized as string[], deserialized as Map<string, string>
    public Dictionary<string, string> GlobalCfg { get; protected set; } // Site-wide config values stored in 'Cfg' table, preferred
    /// <summary>
    /// Neither map is a data member itself; both travel only through GlobalValues and LocalValues,
    /// which is why their setters can stay protected.
    /// </summary>
    public Dictionary<string, string> LocalCfg { get; protected set; }  // Config options sourceID-specific in 'SourceCfg' table, includes Database Schema version number, etc.

    [DataMember]
    public KeyValuePair<string, string>[] GlobalValues {
      get {
        if (GlobalCfg == null) {
          return null;
        }

        // ToArray copies the current pairs into a new array, so changing the returned array leaves
        // the map untouched.
        return GlobalCfg.ToArray();
      }
      set {
        if (value != null) {
          // Rebuilt with OrdinalIgnoreCase so lookups by the key names below match regardless of
          // letter case; a stored "use strong passwords" still feeds UseStrongPasswords.
          GlobalCfg = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
          foreach (KeyValuePair<string, string> keyVal in value) {
            // Add throws on a duplicate key, and keys differing only in case count as duplicates
            // here, so an array holding both "SiteKey" and "sitekey" makes this setter throw.
            GlobalCfg.Add(keyVal.Key, keyVal.Value);
          }
        } else {
          // A null array clears the map; the typed properties create an empty one again on their
          // next access.
          GlobalCfg = null;
        }
      }
    }

    [DataMember]
    public KeyValuePair<string, string>[] LocalValues {
      get {
        if (LocalCfg == null) {
          return null;
        }

        return LocalCfg.ToArray();
      }
      set {
        if (value != null) {
          LocalCfg = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
          foreach (KeyValuePair<string, string> keyVal in value) {
            LocalCfg.Add(keyVal.Key, keyVal.Value);
          }
        } else {
          LocalCfg = null;
        }
      }
    }
    #endregion

    #region Config Properties

    public int MainSchema {
      get {
        EnsureLocalCfg();
        // TryGetValue leaves storedValue null when the key is absent, which the check below treats
        // like an empty string, so an unset schema reads as 0; non-numeric text makes int.Parse
        // throw.
        LocalCfg.TryGetValue(PdbSettings.MAIN_SCHEMA_SETTING, out string storedValue);

        if (!String.IsNullOrEmpty(storedValue)) {
          return int.Parse(storedValue);
        }

        return 0;
      }
      set {
        EnsureLocalCfg();
        LocalCfg[PdbSettings.MAIN_SCHEMA_SETTING] = value.ToString();
      }
    }

    public bool UseStrongPasswords {
      get {
        EnsureGlobalCfg();
        GlobalCfg.TryGetValue("Use Strong Passwords", out string storedValue);
        // Missing or empty text reads as true here; only a stored integer equal to 0 reads as
        // false, so "0" gives false and "2" gives true.
        return String.IsNullOrEmpty(storedValue) || int.Parse(storedValue) != 0;
      }
      set {
        EnsureGlobalCfg();
        GlobalCfg["Use Strong Passwords"] = value ? "1" : "0";
      }
    }

    public bool WeakSecurityCompatible {
      get {
        EnsureGlobalCfg();
        GlobalCfg.TryGetValue("Weak Security Compat", out string storedValue);
        return String.IsNullOrEmpty(storedValue) || int.Parse(storedValue) != 0;
      }
      set {
        EnsureGlobalCfg();
        GlobalCfg["Weak Security Compat"] = value ? "1" : "0";
      }
    }

    public bool ManagerCanUncompleteJob {
      get {
        EnsureGlobalCfg();
        GlobalCfg.TryGetValue("MngrUncomplete", out string storedValue);
        // Unlike the options above, this flag reads as false when the key is missing or empty.
        return !String.IsNullOrEmpty(storedValue) && int.Parse(storedValue) != 0;
      }
      set {
        EnsureGlobalCfg();
        GlobalCfg["MngrUncomplete"] = value ? "1" : "0";
      }
    }

    public bool RestrictDeleteJobs {
      get {
        EnsureGlobalCfg();
        GlobalCfg.TryGetValue("RestrictJobsDeletion", out string storedValue);
        return String.IsNullOrEmpty(storedValue) || int.Parse(storedValue) != 0;
      }
      set {
        EnsureGlobalCfg();
        GlobalCfg["RestrictJobsDeletion"] = value ? "1" : "0";
      }
    }

    public bool RestrictDeleteAssets {
      get {
        EnsureGlobalCfg();
        GlobalCfg.TryGetValue("RestrictAssetsDeleti", out string storedValue);
        return String.IsNullOrEmpty(storedValue) || int.Parse(storedValue) != 0;
      }
      set {
        EnsureGlobalCfg();
        GlobalCfg["RestrictAssetsDeleti"] = value ? "1" : "0";
      }
    }

    public bool? RestrictDbNames {
      get {
        if (SourceDbType.HasValue && SourceDbType.Value == PdbSettings.PDB_DB_TYPE.SOURCE) {
          EnsureLocalCfg();
          LocalCfg.TryGetValue("Restrict DB Names", out string storedValue);
          return String.IsNullOrEmpty(storedValue) || int.Parse(storedValue) != 0;
        }

        return null;
      }
      set {
        if (SourceDbType.HasValue && SourceDbType.Value == PdbSettings.PDB_DB_TYPE.SOURCE) {
          EnsureLocalCfg();
          // A null value stores a null string, which the getter treats as empty and so reads back
          // as true, not null.
          LocalCfg["Restrict DB Names"] = value.HasValue ? value.Value ? "1" : "0" : null;
        }
      }
    }

    public bool TechnicianCanRemoveAssetFromJob {
      get {
        return true;
      }
      set {    // AKA -- Technician can delete a Job-Asset. Upgraded from setting assets to inactive.
      }
    }
    /// <summary>
    /// Permission Manager to Edit Accounts below their level
    /// </summary>
    public bool ManagerCanAdministerUserAccounts {
      get {
        EnsureGlobalCfg();
        GlobalCfg.TryGetValue("MngrEditUsr", out string storedValue);
        // Reads as false when unset, matching ManagerCanUncompleteJob rather than the options that
        // default to true.
        return !String.IsNullOrEmpty(storedValue) && int.Parse(storedValue) != 0;
      }
      set {
        EnsureGlobalCfg();
        GlobalCfg["MngrEditUsr"] = value ? "1" : "0";
      }
    }

    public bool SSOConfigured {
      get {
        EnsureGlobalCfg();
        GlobalCfg.TryGetValue("SSO Configured", out string storedValue);
        return !String.IsNullOrEmpty(storedValue) && int.Parse(storedValue) != 0;
      }
      set {
        EnsureGlobalCfg();
        GlobalCfg["SSO Configured"] = value ? "1" : "0";
      }
    }

    public PdbUserManagement.PDB_PRIVILEGE_LEVEL DefaultPrivilegeLevel {
      get {
        EnsureGlobalCfg();
        GlobalCfg.TryGetValue("New Acc Default Lvl", out string storedValue);

        if (!String.IsNullOrEmpty(storedValue)) {
          // The stored integer is cast straight to the enum, so a number with no named member
          // comes back as that raw value; unset text gives PDB_TECHNICIAN.
          return (PdbUserManagement.PDB_PRIVILEGE_LEVEL)int.Parse(storedValue);
        }

        return PdbUserManagement.PDB_PRIVILEGE_LEVEL.PDB_TECHNICIAN;
      }
      set {
        EnsureGlobalCfg();
        GlobalCfg["New Acc Default Lvl"] = ((Int32)value).ToString();
      }
    }

    public int? RegionSelectionLimit {
      get {
        if (SourceDbType.HasValue && SourceDbType.Value == PdbSettings.PDB_DB_TYPE.SOURCE) {
          EnsureLocalCfg();
          LocalCfg.TryGetValue("Region Select Limit", out string storedValue);
          // Unset or empty text reads as 1; storing null below therefore reads back as 1 rather
          // than null.
          return String.IsNullOrEmpty(storedValue) ? 1 : Int32.Parse(storedValue);
        }

        return null;
      }
      set {
        if (SourceDbType.HasValue && SourceDbType.Value == PdbSettings.PDB_DB_TYPE.SOURCE) {
          EnsureLocalCfg();
          LocalCfg["Region Select Limit"] = value.HasValue ? value.Value.ToString() : null;
        }
      }
    }

    public string FieldDbSavePath {
      get {
        EnsureGlobalCfg();
        GlobalCfg.TryGetValue("Field DB Save Folder", out string storedValue);
        // Empty text reads back as null, and the setter stores "" for null, so a null value
        // round-trips.
        return !String.IsNullOrEmpty(storedValue) ? storedValue : null;
      }
      set {
        EnsureGlobalCfg();
        GlobalCfg["Field DB Save Folder"] = value ?? "";
      }
    }

    public DataFilterCriteria FilterCriteria {
      get {
        EnsureGlobalCfg();
        GlobalCfg.TryGetValue("Data Filter Criteria", out string serialized);
        // Stored as JSON text; null is stored as "" and reads back as null, while text that is not
        // a JSON object makes JObject.Parse throw.
        return !String.IsNullOrEmpty(serialized) ? JObject.Parse(serialized).ToObject<DataFilterCriteria>() : null;
      }
      set {
        EnsureGlobalCfg();
        GlobalCfg["Data Filter Criteria"] = value == null ? "" : JObject.FromObject(value).ToString();
      }
    }

    public PasswordRequirements PasswordReq {
      get {
        EnsureGlobalCfg();
        GlobalCfg.TryGetValue("Password Requirement", out string serialized);
        return !String.IsNullOrEmpty(serialized) ? JObject.Parse(serialized).ToObject<PasswordRequirements>() : null;
      }
      set {
        EnsureGlobalCfg();
        GlobalCfg["Password Requirement"] = value == null ? "" : JObject.FromObject(value).ToString();
      }
    }

    public PdbLoginSettings LoginSettings {
      get {
        EnsureLocalCfg();
        LocalCfg.TryGetValue("Login Settings", out string serialized);
        return !String.IsNullOrEmpty(serialized) ? JObject.Parse(serialized).ToObject<PdbLoginSettings>() : null;
      }
      set {
        EnsureLocalCfg();
        LocalCfg["Login Settings"] = value == null ? "" : JObject.FromObject(value).ToString();
        // Also updates the global map: SSOConfigured becomes true only when at least one login
        // provider is present, so an empty LoginProviders array stores "0".
        SSOConfigured = value != null && value.LoginProviders != null && value.LoginProviders.Length > 0;
      }
    }

    public string SiteLicenseSerialNumber {
      get {
        EnsureLocalCfg();
        LocalCfg.TryGetValue("SiteLicense", out string licenseNumber);
        return !String.IsNullOrEmpty(licenseNumber) ? licenseNumber : null;
      }
      set {
        EnsureLocalCfg();
        // Stores "" for null, which the getter turns back into null.
        LocalCfg["SiteLicense"] = value ?? "";
      }
    }

    public string SiteLicenseSiteKey {
      get {
        EnsureLocalCfg();
        LocalCfg.TryGetValue("SiteKey", out string SiteKey);
        return !String.IsNullOrEmpty(SiteKey) ? SiteKey : null;
      }
      set {
        EnsureLocalCfg();
        LocalCfg["SiteKey"] = value ?? "";
      }
    }
    #endregion

    #region Methods
    /// <summary>
    /// Uses the same OrdinalIgnoreCase comparer as the GlobalValues setter, so key lookups behave
    /// alike however the map came to exist.
    /// </summary>
    public void EnsureGlobalCfg() {
      if (GlobalCfg == null) {
        GlobalCfg = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
      }
    }
    /// <summary>
    /// Called by each per-source property before touching LocalCfg, with the same comparer as the
    /// LocalValues setter.
    /// </summary>
    public void EnsureLocalCfg() {
      if (LocalCfg == null) {
        LocalCfg = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
      }
    }
    #endregion
  }

  /// <summary>
  /// Kept inside GlobalCfg as JSON through FilterCriteria; Newtonsoft honours the DataContract and
  /// DataMember attributes, so only the marked properties are written.
  /// </summary>
  [DataContract]
  public class DataFilterCriteria
  {
    [DataContract]
    public class RegionCriteria
    {
      [DataMember]
      public string RegionGUID {
        get;
        set;
      }

      [DataMember]
      public int? ResultsWindowDays {
        get;
        set;
      }
    }

    [DataMember]
    public string[] ExcludedForms {
      get;
      set;
    }

    [DataMember]
    public RegionCriteria[] Regions {
      get;
      set;
    }
  }
}
