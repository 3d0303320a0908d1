using System.Data.Entity;
using System.Data.SqlClient;
using System.Data.Entity.Validation;
using System.Data.Entity.Infrastructure;
using PdbLoginCommon;

namespace PdbDataModel
{
    /// <summary>
    /// Kind of row change: insert, update or delete.
    /// </summary>
    public enum CHANGE_TYPE
    {
        /// <summary>
        /// Insert a row
        /// </summary>
        INSERT,
        /// <summary>
        /// Update a row
        /// </summary>
        UPDATE,
        /// <summary>
        /// Delete a row
        /// </summary>
        DELETE
    }
}
