/*
 * Gives PdbLoginCommon's PdbUserAccount a sync table id while keeping Entity Framework from
 * mapping it separately.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using PdbLoginCommon;

namespace PdbDataModel.Entities
{
	[SyncTable(PdbDataContext.TABLE_ID.PdbUserAccount)]
	[NotMapped]
	class PdbUserAccount_Sync : PdbLoginCommon.PdbUserAccount
	{
	}
}
