using System;
using log4net;
using PelvatraCommon;
using PelvatraGSO_DAL;
using PelvatraGSO_DATA;
using PelvatraGSO_DATA.Models;

namespace PelvatraGSOHelper
{
    public static class PelvatraGSOHelperExtensions
    {
        /// <summary>
        /// Writes a user event (format filled with args) to this log and to the user event log of
        /// the GSO database. A failure to record it is logged as an error.
        /// </summary>
        public static void LogUserEvent(this ILog log, string product, string user, string workstation, int severity, string source, string entity, string format, params object[] args)
        {
            string message = (args == null || args.Length == 0) ? format : string.Format(format, args);
            log.Info(message);

            try
            {
                using (PelvatraGSO_DataContext context = PelvatraGSO_COPIA.GetDbContext())
                {
                    context.omegauserevents.Add(new OmegaUserEventTable
                    {
                        uuid = Guid.NewGuid(),
                        product = product,
                        user = user,
                        workstation = workstation,
                        severity = severity,
                        source = source,
                        entity = entity,
                        event_time_utc = DateTime.UtcNow,
                        message = message
                    });
                    context.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("(Error) Failed to record user event. Exception: {0}", ex.ExceptionToString());
            }
        }
    }
}
