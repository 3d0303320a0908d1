/*
 * Creates PdbDataContext instances for Entity Framework's migrations tooling, opening a fixed
 * database file and sending the context's SQL log to this class's debug log.
 */
using System.Data.Entity.Infrastructure;
using System.Reflection;
using System.Transactions;
using CmnDatabaseExt;
using log4net;

namespace PdbDataModel.Migrations
{
    public class MigrationsContextFactory : IDbContextFactory<PdbDataContext>
    {
        private static readonly ILog log;

        static MigrationsContextFactory()
        {
            //Calling this ensures logging is setup.
            PdbDataContext.CheckLoggerSetup();
            log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        }

        public PdbDataContext Create()
        {
            string path = "C:\\Users\\jdoe\\Documents\\PowerDB.NET\\latest_forms_11_1_enh.MDF";
            log.Debug("Creating a context");
            var context = new PdbDataContext(path, null, true, true, false, false);

            try
            {
                context.Database.Log = s => log.Debug(s);
            }
            catch
            {
                context.Dispose();
                throw;
            }

            return context;
        }
    }
}
