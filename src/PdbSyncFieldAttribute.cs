using System;
using CmnGeneral;
using static PdbDataModel.PdbDataContext;

namespace PdbDataModel
{
    /// <summary>
    /// Use this attribute to set the sync process for a specific property
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true, Inherited = false)]
    public class PdbSyncFieldAttribute : FieldSchemaAttribute
    {
        /// <summary>
        /// The base arguments are fixed, so every use of this attribute carries the same schema
        /// settings; only the sync marking differs from a plain FieldSchemaAttribute.
        /// </summary>
        public PdbSyncFieldAttribute(): base(1, default(FieldSchemaAttribute.OPERATION), int.MaxValue, -1)
        {
        }
    }
}
