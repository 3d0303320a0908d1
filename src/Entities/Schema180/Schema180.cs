/*
 * Extends Relay, RelayArchive and Results_Header from the Schema177 namespace. Each gains three
 * more 80-character columns, Org6 to Org8, all marked PdbSyncField, and inherits every other
 * column from its base class.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Common;
using System.Data.Entity;
using static CmnDatabaseExt.DbExtensions;
using Newtonsoft.Json.Linq;
using PdbDataModel.Entities.Schema177;

namespace PdbDataModel.Entities.Schema180 {
    /// <summary>
    /// The subclass reuses the base class name, so the base clause names the Schema177 type in
    /// full; code that imports both namespaces must qualify which Relay it means.
    /// </summary>
    public class Relay : PdbDataModel.Entities.Schema177.Relay {
        [StringLength(80)]
        [PdbSyncField]
        public string Org6 { get; set; }

        [StringLength(80)]
        [PdbSyncField]
        public string Org7 { get; set; }

        [StringLength(80)]
        [PdbSyncField]
        public string Org8 { get; set; }
    }

    public class RelayArchive : PdbDataModel.Entities.Schema177.RelayArchive {
        [StringLength(80)]
        [PdbSyncField]
        public string Org6 { get; set; }

        [StringLength(80)]
        [PdbSyncField]
        public string Org7 { get; set; }

        [StringLength(80)]
        [PdbSyncField]
        public string Org8 { get; set; }
    }

    public class Results_Header : PdbDataModel.Entities.Schema177.Results_Header {
        [StringLength(80)]
        [PdbSyncField]
        public string Org6 { get; set; }

        [StringLength(80)]
        [PdbSyncField]
        public string Org7 { get; set; }

        [StringLength(80)]
        [PdbSyncField]
        public string Org8 { get; set; }
    }
}
