/*
 * Holds each decrypter handler made by CreateSolrivikMailDecrypter in one static list until
 * RemoveSolrivikMailDecrypter is given that same instance, so callers can ask which mails are
 * still pending. Creation builds a handler from the folder, the sent mail and its attachments and
 * appends it. GetRemainingEmailsToDecrypt reads the Subject of every handler still listed.
 */
using WellaVia.Outlook;
using FenteVik.Logging;
using QuadaRio.Models.DataTypes;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;



namespace FenteVik.EventHandlers
{
    public static class SolrivikMailDecrypterFactory
    {
        private static readonly Logger log = NLogFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Static and shared by all callers; the list keeps each handler referenced until it is
        /// removed.
        /// </summary>
        private static List<SolrivikMailDecrypterHandler> solrivikMailDecrypterList = new List<SolrivikMailDecrypterHandler>();



        public static void CreateSolrivikMailDecrypter(Folder folder, SolrivikMail sentSolrivikMail, SolrivikFile[] sentAttachments)
        {
            SolrivikMailDecrypterHandler solrivikMailDecrypter = new SolrivikMailDecrypterHandler(folder, sentSolrivikMail, sentAttachments);
            solrivikMailDecrypterList.Add(solrivikMailDecrypter);


        }


        public static void RemoveSolrivikMailDecrypter(SolrivikMailDecrypterHandler solrivikMailDecrypter)
        {
            if (solrivikMailDecrypter != null)
            {
                log.Debug("Removing Solrivik Mail Decrypter Handler " + solrivikMailDecrypter.GetHashCode().ToString() + "  from solrivikMailDecrypterList");
                // List.Remove drops only the first matching entry; a handler that is not in the
                // list is ignored.
                solrivikMailDecrypterList.Remove(solrivikMailDecrypter);


            }

        }

        public static String[] GetRemainingEmailsToDecrypt()
        {
            List<String> list = new List<String>();
            // With an empty list the result is an empty array, not null.
            if (solrivikMailDecrypterList.Count > 0)
            {
                foreach (SolrivikMailDecrypterHandler handler in solrivikMailDecrypterList)
                {
                    list.Add(handler.Subject);
                }


            }
            return list.ToArray();


        }


    }
}
