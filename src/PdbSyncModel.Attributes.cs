using System;
using static PdbDataModel.PdbDataContext;

namespace PdbDataModel
{
    /// <summary>
    /// Marker with no data; it is applied only by its presence.
    /// </summary>
    public class SyncIgnoreAttribute : Attribute
    {
        public SyncIgnoreAttribute()
        {
        }
    }

    /// <summary>
    /// Get/Set the Sync Parameters for a particular table
    /// </summary>
    public class SyncTableAttribute : Attribute
    {

        public TABLE_ID TableID { get; private set; }

        /// <summary>
        /// Set the column that determines region membership - if it has a value then the table is a regionalized table
        /// </summary>
        public string RegionColumn { get; private set; }

        /// <summary>
        /// Set the list of values that will always been included in the region filter for this table - meaning that the table will always be included regardless of the region filters
        /// </summary>
        public string RegionAlwaysInclude { get; private set; }

        /// <summary>
        /// Set the list of values that will never been included in a region filter for this table - meaning that the table will never be included in a filtered sync
        /// </summary>
        public string RegionAlwaysExclude { get; private set; }

        /// <summary>
        /// Set the table that has to be joined for this table to be limited by region - this will generate a join clause in the sync code
        /// </summary>
        public string RegionJoin { get; private set; }

        /// <summary>
        /// Either a direct region column or a join to another table is enough to make the table
        /// regionalized.
        /// </summary>
        public bool IsFilteredByRegion { get { return RegionColumn != null || RegionJoin != null; } }

        /// <summary>
        /// A base region table holds its own region column and needs no join, so joined tables can
        /// be limited through it.
        /// </summary>
        public bool IsBaseRegionTable { get { return RegionColumn != null && RegionJoin == null; } }

        /// <summary>
        /// All region settings default to null, which leaves the table unfiltered by region.
        /// </summary>
        public SyncTableAttribute(TABLE_ID eTableID, string regionColumn = null, string regionAlwaysInclude = null, string regionAlwaysExclude = null, string regionJoin = null)
        {
            TableID = eTableID;
            RegionColumn = regionColumn;
            RegionAlwaysInclude = regionAlwaysInclude;
            RegionAlwaysExclude = regionAlwaysExclude;
            RegionJoin = regionJoin;
        }
    }
}
