/*
 * Holds each archiver handler made by CreateSolrivikMailArchiver in one static list until
 * RemoveSolrivikMailArchiver is given that same instance, so callers can ask which mail subjects
 * are still pending. Creation builds a handler from the folder, subject, mail UUID and attachment
 * paths and appends it. GetRemainingEmailsToArchive reads the Subject of every handler still
 * listed.
 */
using WellaVia.Outlook;
using FenteVik.Logging;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;


namespace FenteVik.EventHandlers
{
    public static class SolrivikMailArchiverHandlerFactory
    {
        private static readonly Logger log = NLogFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Static and shared by all callers; the list keeps each handler referenced until it is
        /// removed.
        /// </summary>
        private static List<SolrivikMailArchiverHandler> solrivikMailArchiverList = new List<SolrivikMailArchiverHandler>();

        public static void CreateSolrivikMailArchiver(Folder folder,String subject, String mailUuid, string[] attachmentPaths,string temporaryAttachmentPath)
        {
            SolrivikMailArchiverHandler solrivikMailArchiver = new SolrivikMailArchiverHandler(folder,subject,mailUuid,attachmentPaths,temporaryAttachmentPath);
            solrivikMailArchiverList.Add(solrivikMailArchiver);


        }


        public static void RemoveSolrivikMailArchiver(SolrivikMailArchiverHandler solrivikMailArchiver)
        {
            if (solrivikMailArchiver != null)
            {
                log.Debug("Removing Solrivik Mail Archiver Handler " + solrivikMailArchiver.GetHashCode().ToString() + "  from solrivikMailArchiverList");
                // List.Remove drops only the first matching entry; a handler that is not in the
                // list is ignored.
                solrivikMailArchiverList.Remove(solrivikMailArchiver);
               

            }

        }

        public static String[] GetRemainingEmailsToArchive()
        {
            List<String> list = new List<String>();
            // With an empty list the result is an empty array, not null.
            if (solrivikMailArchiverList.Count > 0)
            {
                foreach (SolrivikMailArchiverHandler handler in solrivikMailArchiverList)
                {
                    list.Add(handler.Subject);
                }


            }
            return list.ToArray();


        }


    }
}
