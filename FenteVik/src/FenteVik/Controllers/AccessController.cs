/*
 * Releases a user's pending access descriptors and reports the outcome through
 * ReleasePendingAccessDescriptorsCompleted. ReleasePendingAccessDescriptors first gets a SecuPass
 * from DownloadController, then shows a modal ReleasePendingForm, which is given this controller
 * and the session's SecuPass, and reads the form's result once the dialog closes.
 * CallReleasePendingAccessDescriptors runs a promise chain that fetches the session user, releases
 * descriptors using the SecuPass and the user's salt, and raises the event with a filled-in
 * result. A failed result with code 401 leads to re-authorization and, if that succeeds, the
 * dialog is shown again.
 */
using FenteVik.Forms;
using QuadaRio;
using QuadaRio.Models.DataTypes;
using FenteVik.Interfaces;
using FenteVik.Logging;
using FenteVik.Models;
using System;
using System.Windows.Forms;
using RSG;
using FenteVik.Properties;
using FenteVik.Utils;

namespace FenteVik.Controllers {

    public class AccessController : SessionController{
        /// <summary>
        /// Created on the first Instance read and reused after that.
        /// </summary>
        private static AccessController instance;

        public delegate void ReleasePendingAccessDescriptorsCompletedHandler(object sender, SolrivikAccessDescriptorListData releaseDescriptors, SolrivikClientResult solrivikClientResult);
        public event ReleasePendingAccessDescriptorsCompletedHandler ReleasePendingAccessDescriptorsCompleted;
        public AccessController() {
            // Manually initialize the logger instance.
            this.logger = NLogFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        }

        public static AccessController Instance {
            get {
                if (instance == null)
                {
                    instance = new AccessController();
                }
                return instance;
            }
        }
        public void CallReleasePendingAccessDescriptors(ISolleVoAddIn thisAddIn, SolrivikUserAccount userAccount, String secuPass) {
            // Captured by every stage of the chain below; each branch overwrites Result and
            // Message before the event is raised, so the initial Success is never reported as it
            // stands.
            var result = new SolrivikClientResult(SolrivikClientResult.Outcome.Success);
            GetSessionUser(userAccount)
                .Then(sessionUser => {
                    // A missing session user or User makes the chain throw, which skips the next
                    // stage and lands in Catch as an Error result.
                    if (sessionUser != null && sessionUser.User!=null) {
                        // release the session user's pending access descriptors
                        return userAccount.CurrentClientContextSession.ReleaseSessionUsersPendingAccessDescriptors(
                            secuPass, sessionUser.User.SecuPassGenerationSalt);
                    } else throw new ArgumentNullException("sessionUser", "No Session User Data returned");
                }).Then(releasedAccessDescriptors =>
                {
                    // Success needs at least one descriptor; for example, a Length of 3 gives
                    // "Released 3 Access Descriptors". A null list or a zero length gives Warning
                    // instead.
                    if (releasedAccessDescriptors != null && releasedAccessDescriptors.AccessDescriptors != null && releasedAccessDescriptors.AccessDescriptors.Length > 0)
                    {
                        result.Result = SolrivikClientResult.Outcome.Success;
                        result.Message = "Released " + releasedAccessDescriptors.AccessDescriptors.Length + " Access Descriptors";
                        logger.Trace(result.Message);
                        this.OnReleasePendingAccessDescriptorsCompleted(releasedAccessDescriptors, result);

                    }
                    else
                    {
                        result.Result=SolrivikClientResult.Outcome.Warning;
                        result.Message = "No Access Descriptors Released";
                        logger.Trace(result.Message);
                        this.OnReleasePendingAccessDescriptorsCompleted(releasedAccessDescriptors, result);
                    }
                })
                .Catch(exception =>
                {
                    result.Result = SolrivikClientResult.Outcome.Error;
                    result.Message = "Exception(s) Releasing Access Descriptors: " + exception.Message;
                    // Only this server error type sets Code 401, the value
                    // ReleasePendingAccessDescriptors checks to decide on re-authorizing and
                    // retrying.
                    if (exception is QuadaRio.SolrivikServerException && ((QuadaRio.SolrivikServerException)exception).ErrorType == "AuthorizationRefused")
                    {
                        result.Code = 401;
                    }
                    logger.Error(result.Message, exception); 
                    // On error the event carries no descriptor list.
                    this.OnReleasePendingAccessDescriptorsCompleted(null, result);
                });
        }

        public SolrivikClientResult ReleasePendingAccessDescriptors(ISolleVoAddIn thisAddIn, SolrivikUserAccount userAccount, IWin32Window parentWindow = null) {

            SolrivikClientResult solrivikClientResult = DownloadController.Instance.GetSecuPass(thisAddIn, userAccount, parentWindow);

            // The dialog is shown only if getting the SecuPass passed; otherwise that result,
            // possibly null, is returned unchanged.
            if (solrivikClientResult != null && solrivikClientResult.Passed)
            {
                ReleasePendingForm releasePendingForm = null;
                var retry = false;
                do
                {
                    // Reset on each pass, so the loop ends unless ReAuthorize returns true.
                    retry = false;
                    releasePendingForm = new ReleasePendingForm(this, userAccount, userAccount.CurrentClientContextSession.SecuPass);
                    releasePendingForm.ShowDialog(parentWindow);
                    if (releasePendingForm != null)
                    {
                        // The form's result is read before Dispose.
                        solrivikClientResult = releasePendingForm.SolrivikClientResult;
                        releasePendingForm.Dispose();
                        if (solrivikClientResult != null)
                        {
                            // Only a failed result with code 401 retries; any other failure ends
                            // the loop and is returned.
                            if (!solrivikClientResult.Passed && solrivikClientResult.Code == 401)
                            {
                                retry = AuthorizationController.Instance.ReAuthorize(thisAddIn, userAccount);
                            }

                        }
                    }
                } while (retry);

                


            }

            // Holds the last dialog result, or the GetSecuPass result if no dialog was shown.
            return solrivikClientResult;
        }

        protected void OnReleasePendingAccessDescriptorsCompleted(SolrivikAccessDescriptorListData releaseDescriptors,  SolrivikClientResult solrivikClientResult) {
           
            // A null result is logged as "Unknown".
            logger.Info("Release Pending Access Descriptors completed with status: '" + (solrivikClientResult != null ? solrivikClientResult.Result.ToString() : "Unknown") + "'.");
            // Fire the ReleasePendingAccessDescriptorsCompleted event
            if (this.ReleasePendingAccessDescriptorsCompleted != null) {
                // Raised only when there is at least one subscriber.
                this.ReleasePendingAccessDescriptorsCompleted(this, releaseDescriptors, solrivikClientResult);
            }
        }
    }
}
