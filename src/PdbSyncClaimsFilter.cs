using log4net.Core;
using log4net.Filter;
using PdbLoginCommon;

namespace PdbDataModel
{
    /// <summary>
    /// Tags each event with the user's GUID claim and filters by the user's chosen logging level,
    /// or stays neutral when that claim is absent.
    /// </summary>
    public class PdbSyncClaimsFilter : FilterSkeleton
    {
        /// <summary>
        /// Do the actual work of the filter.
        /// </summary>
        /// <param name="loggingEvent">The event that has been logged</param>
        /// <returns>The decision of the filter</returns>
        public override FilterDecision Decide(LoggingEvent loggingEvent)
        {
            // Neutral passes the event on to the next filter in the chain.
            FilterDecision eDecision = FilterDecision.Neutral;
            string sUserLoggingLevel;

            // Set the User Guid
            loggingEvent.Properties["UserGUID"] = PdbUserManagement.GetClaim(PdbUserManagement.USER_GUID_CLAIM, false);
            
            // Determine the user default logging level
            sUserLoggingLevel = PdbUserManagement.GetClaim(PdbUserManagement.USER_LOGGING_LEVEL_CLAIM, false);

            //  If no logging level was found, then leave the decision to the other filters
            if (sUserLoggingLevel != null)
            {
                //  Set to accept if event level is greater than or equal to user's logging level
                eDecision = (int.Parse(sUserLoggingLevel) > loggingEvent.Level.Value ? FilterDecision.Deny : FilterDecision.Accept);
            }

            // A level claim that is not an integer makes int.Parse throw here.
            return eDecision;
        }

    }
}
