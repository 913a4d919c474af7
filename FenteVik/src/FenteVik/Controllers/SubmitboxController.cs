/*
 * Controller for "Submitbox" links in Outlook mail. It checks that each unresolved Submitbox
 * recipient in a message is also a mail recipient, shows the dialogs that fetch the session's
 * Submitbox or create submit tickets, and rewrites the link in the message body with the ticket's
 * URL. Server calls return promises. Their outcomes are wrapped in SolrivikClientResult objects
 * and raised through three events, with null data on every failure path. Server authorization
 * refusals are mapped to Code 401. The two dialog loops test for that code and ask
 * AuthorizationController to re-authorize before showing a fresh dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuadaRio.Interfaces;
using QuadaRio.Models.DataTypes;
using FenteVik.Forms;
using FenteVik.Interfaces;
using FenteVik.Logging;
using FenteVik.Models;
using FenteVik.Properties;
using FenteVik.Utils;
using NLog;
using RSG;
using System.Windows.Forms;
using QuadaRio;

namespace FenteVik.Controllers
{
	public class SubmitboxController : SessionController
	{

		/// <summary>
		/// Raised by CallGetSessionUsersSubmitBox on both success and failure. Subscribers must
		/// check the result, because the Submitbox argument is null on failure.
		/// </summary>
		public event GetSessionUsersSubmitBoxCompletedHandler GetSessionUsersSubmitBoxCompleted;
		public event UpdateSessionUserSubmitboxHandler UpdateSessionUserSubmitboxCompleted;
		/// <summary>
		/// Raised after ticket creation succeeds or fails. ResolveSubmitLink also raises it when
		/// its user account or mail item is null.
		/// </summary>
		public event SubmitTicketCreatedHandler SubmitTicketCreated;

		public delegate void GetSessionUsersSubmitBoxCompletedHandler(object sender, SolrivikSubmitbox submitBox, SolrivikClientResult solrivikClientResult);
		public delegate void UpdateSessionUserSubmitboxHandler(object sender, SolrivikSubmitbox submitbox, SolrivikClientResult solrivikClientResult);
		public delegate void SubmitTicketCreatedHandler(object sender, string recipientEmail, SolrivikSubmitTicketProcess submitTicketProcess, SolrivikClientResult solrivikClientResult);

		/// <summary>
		/// Backing field for Instance. The constructor is public, so other instances can still be
		/// created directly.
		/// </summary>
		private static SubmitboxController instance = null;

		public SubmitboxController()
		{
			// Sets the inherited logger using this class's type, found by reflection.
			logger = NLogFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
		}

		/// <summary>
		/// Creates a controller on the first read and returns that same object on later reads. The
		/// null check has no locking.
		/// </summary>
		public static SubmitboxController Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new SubmitboxController();
				}
				return instance;
			}
		}

		/// <summary>
		/// Returns false for a null mail item, a null list or an empty list, so true means at least
		/// one unresolved Submitbox recipient.
		/// </summary>
		public bool AreUnresolvedSubmitboxLinksInMessage(OutlookMailItem mailItem)
		{
            List<string> unResolvedSubmitboxRecipients = null;
            if (mailItem != null)
            {
                unResolvedSubmitboxRecipients = mailItem.GetUnResolvedSubmitboxRecipients();
            }
            return unResolvedSubmitboxRecipients != null && unResolvedSubmitboxRecipients.Count > 0;
        }

		/// <summary>
		/// The dialog is reached only when the recipient check passes. Otherwise the check's Fail
		/// or Error result is returned unchanged. A form passed in by the caller is shown on the
		/// first pass and is disposed here.
		/// </summary>
		public SolrivikClientResult ResolveSubmitboxLinks(ISolleVoAddIn thisAddIn, SolrivikUserAccount userAccount, OutlookMailItem mailItem, IWin32Window parentWindow, SubmitTicketCreationForm submitTicketCreationForm = null)
		{

			SolrivikClientResult result = CheckSubmitboxRecipients(mailItem);
			if (result.Passed)
			{
				bool retry = false;
				do
				{
					// Re-read on every pass, so each dialog is built from the current set of
					// unresolved recipients. If the set is empty, the result stays the passing
					// check result and the loop ends.
					List<string> unResolvedSubmitboxRecipients = mailItem.GetUnResolvedSubmitboxRecipients();
					retry = false;
					if (unResolvedSubmitboxRecipients != null && unResolvedSubmitboxRecipients.Count > 0)
					{
						if (submitTicketCreationForm == null)
						{
							submitTicketCreationForm = new SubmitTicketCreationForm(userAccount, this, unResolvedSubmitboxRecipients.ToArray(), mailItem);
						}
						// Display the Control as a dialog:
						submitTicketCreationForm.ShowDialog(parentWindow);

						// Read before Dispose, because the result lives on the form.
						result = submitTicketCreationForm.SolrivikClientResult;
						submitTicketCreationForm.Dispose();
					}

					if (result != null && !result.Passed && result.Code == 401)
					{
						// Clearing the already disposed form forces a new SubmitTicketCreationForm
						// on the retry. The loop repeats only if ReAuthorize returns true.
						submitTicketCreationForm = null;
						retry = AuthorizationController.Instance.ReAuthorize(thisAddIn, userAccount);
					}
				} while (retry == true);
			}
			return result;
		}

        /// <summary>
        /// Serves the session's cached Submitbox without a server call. A server reply with no
        /// Submitbox is rejected with ArgumentNullException, which
        /// CreateSolrivikClientResultFromException turns into the illegal-argument message.
        /// </summary>
        public IPromise<SolrivikSubmitboxData> GetSessionUsersSubmitbox(SolrivikUserAccount userAccount)
        {
            return new Promise<SolrivikSubmitboxData>((resolve, reject) =>
            {
                // The cached case resolves at once with a new wrapper around the session's
                // Submitbox. A Submitbox fetched from the server is not stored in SessionSubmitbox
                // by this method.
                if (userAccount.CurrentClientContextSession.SessionSubmitbox != null)
                {
                    logger.Debug("Submitbox is already cached");
                    SolrivikSubmitboxData submitboxData = new SolrivikSubmitboxData();
                    submitboxData.Submitbox = userAccount.CurrentClientContextSession.SessionSubmitbox;
                    resolve(submitboxData);
                }
                else
                {
                    logger.Debug("Getting Submitbox from Server...");
                    userAccount.CurrentClientContextSession.GetSessionUsersSubmitbox().Then((submitBoxData) =>
                    {
                        if (submitBoxData != null && submitBoxData.Submitbox != null)
                        {
                            logger.Debug("Got Submitbox from Server.");
                            resolve(submitBoxData);
                        }
                        else
                        {
                            // This calls reject directly instead of throwing, so the rejection
                            // skips the Catch below and is not logged there.
                            reject(new ArgumentNullException("submitBoxData", "No Submitbox data returned!"));
                        }
                    }).Catch((exception) =>
                    {
                        // Receives rejections from the server call and anything thrown inside the
                        // Then callback.
                        logger.Error("Exception getting Submit Box", exception);
                        reject(exception);
                    });
                }
            });
        }

        /// <summary>
        /// Blocking overload. It returns null for a null or logged-out account and the cached
        /// Submitbox if present. Otherwise it returns whatever Submitbox the last dialog produced.
        /// </summary>
        public SolrivikSubmitbox GetSessionUsersSubmitbox(ISolleVoAddIn thisAddIn, SolrivikUserAccount userAccount, IWin32Window parentWindow)
		{

			SolrivikClientResult solrivikClientResult = null;
			SolrivikSubmitbox submitBox = null;

			bool retry = false;
			if (userAccount != null && userAccount.IsLoggedIn)
			{
				if (userAccount.CurrentClientContextSession.SessionSubmitbox == null)
				{
					do
					{
						// A new form is created on each pass, because each pass disposes the
						// previous one.
						SessionUsersSubmitBoxRequestingForm submitboxForm = new SessionUsersSubmitBoxRequestingForm(this, userAccount);

						retry = false;
						// Display the Control as a dialog:
						submitboxForm.ShowDialog(parentWindow);

						solrivikClientResult = submitboxForm.SolrivikClientResult;
						submitBox = submitboxForm.SessionUsersSubmitbox;
						submitboxForm.Dispose();

						// Only a failed result with Code 401 triggers re-authorization. Any other
						// outcome ends the loop with that dialog's Submitbox.
						if (solrivikClientResult != null && !solrivikClientResult.Passed && solrivikClientResult.Code == 401)
						{
							retry = AuthorizationController.Instance.ReAuthorize(thisAddIn, userAccount);
						}
					} while (retry == true);
				}
				else
				{
					submitBox = userAccount.CurrentClientContextSession.SessionSubmitbox;
				}
			}

			return submitBox;
		}

		/// <summary>
		/// Turns the promise from GetSessionUsersSubmitbox into a GetSessionUsersSubmitBoxCompleted
		/// event. Callers get no return value and must subscribe to the event.
		/// </summary>
		public void CallGetSessionUsersSubmitBox(SolrivikUserAccount userAccount)
		{
			SolrivikSubmitbox submitBox = null;

			SolrivikClientResult solrivikClientResult = null;
			try
			{
                GetSessionUsersSubmitbox(userAccount).Then((submitBoxData) =>
                {
                    submitBox = submitBoxData.Submitbox;
                    solrivikClientResult = new SolrivikClientResult(SolrivikClientResult.Outcome.Success);
                    solrivikClientResult.Message = "Session Users SubmitBox requested successfully";
                    OnGetSessionUsersSubmitBoxCompleted(this, submitBoxData.Submitbox, solrivikClientResult);
                }).Catch((exception) =>
                {
                    logger.Error("Failed to request user data", exception);
                    // Uses the overload taking a title and detail, passing the requesting form's
                    // title and an empty string.
                    solrivikClientResult = CreateSolrivikClientResultFromException(exception, SOLRIVIKStrings.UserRequestingForm_Title, "");
                    OnGetSessionUsersSubmitBoxCompleted(this, null, solrivikClientResult);
                });
			}
            catch (Exception e)
            {
                logger.Error("Failed to request user data: " + e.Message, e);
                solrivikClientResult = CreateSolrivikClientResultFromException(e, SOLRIVIKStrings.UserRequestingForm_Title, "");
                OnGetSessionUsersSubmitBoxCompleted(this, null, solrivikClientResult);
            }
		}

		public void CallUpdateSessionUsersSubmitbox(SolrivikUserAccount userAccount, SolrivikSubmitbox submitBox)
		{
			// Created before the call and changed by the success lambda. The exception path
			// replaces it completely.
			SolrivikClientResult solrivikClientResult = new SolrivikClientResult();

			if (userAccount != null && userAccount.IsLoggedIn)
			{
				userAccount.CurrentClientContextSession.UpdateSubmitbox(submitBox).Then((submitboxData) =>
				{
					// A reply counts as success only if both the data wrapper and its Submitbox
					// are non-null.
					if (submitboxData != null && submitboxData.Submitbox != null)
					{
						solrivikClientResult.Result = SolrivikClientResult.Outcome.Success;
						solrivikClientResult.Message = "Submitbox Data Updated Successfully";
						logger.Debug("Submitbox Data Updated Successfully");
						OnUpdateSubmitboxCompleted(this, submitboxData.Submitbox, solrivikClientResult);
					}
					else
					{
						solrivikClientResult.Result = SolrivikClientResult.Outcome.Fail;
						solrivikClientResult.Message = "No Submitbox data returned!";
						logger.Error("No Submitbox data returned!");
						OnUpdateSubmitboxCompleted(this, null, solrivikClientResult);
					}
				}).Catch((exception) =>
				{
					solrivikClientResult = CreateSolrivikClientResultFromException(exception);
					logger.Error("Exception(s)  getting Submitbox: " + exception.Message);
					OnUpdateSubmitboxCompleted(this, null, solrivikClientResult);
				});
			}
			else
			{
				// A null or logged-out account raises the completion event at once, before any
				// server call, with an Error outcome.
				solrivikClientResult.Result = SolrivikClientResult.Outcome.Error;
				solrivikClientResult.Message = "Null Argument Exception, solrivikClient";
				logger.Error("Null Argument Exception, solrivikClient");
				OnUpdateSubmitboxCompleted(this, null, solrivikClientResult);
			}
		}

		public void CallCreateSubmitTicketProcess(SolrivikUserAccount userAccount, string recipientEmail)
		{
			SolrivikClientResult solrivikClientResult = new SolrivikClientResult();

			if (userAccount != null && userAccount.IsLoggedIn)
			{

				userAccount.CurrentClientContextSession.CreateSubmitTicketProcess(recipientEmail).Then((submitTicketProcessData) =>
				{
					// A created ticket process must also carry a non-blank Uuid, because
					// ResolveSubmitLink builds the ticket URL from it.
					if (submitTicketProcessData != null && submitTicketProcessData.SubmitTicketProcess != null && !String.IsNullOrWhiteSpace(submitTicketProcessData.SubmitTicketProcess.Uuid))
					{
						solrivikClientResult.Result = SolrivikClientResult.Outcome.Success;
						solrivikClientResult.Message = "SubmitTicketProcess " + submitTicketProcessData.SubmitTicketProcess.Uuid + " created Successfully";
						logger.Trace(solrivikClientResult.Message);
						OnSubmitTicketCreated(this, recipientEmail, submitTicketProcessData.SubmitTicketProcess, solrivikClientResult);
					}
					else
					{
						// Only this branch sets a title explicitly. The exception path gets its
						// title from CreateSolrivikClientResultFromException.
						solrivikClientResult.Title = SOLRIVIKStrings.Error_SubmitboxTitle;
						solrivikClientResult.Result = SolrivikClientResult.Outcome.Fail;
						solrivikClientResult.Message = "No Submitbox data returned!";
						logger.Error(solrivikClientResult.Message);
						OnSubmitTicketCreated(this, recipientEmail, null, solrivikClientResult);
					}
				}).Catch((exception) =>
				{
					solrivikClientResult = CreateSolrivikClientResultFromException(exception);
					logger.Error("Exception(s)  getting Submitbox: " + exception.Message);
					OnSubmitTicketCreated(this, recipientEmail, null, solrivikClientResult);
				});
			}
			else
			{
				solrivikClientResult.Result = SolrivikClientResult.Outcome.Error;
				solrivikClientResult.Message = "Null Argument Exception, solrivikClient";
				logger.Error("Null Argument Exception, solrivikClient");
				OnSubmitTicketCreated(this, recipientEmail, null, solrivikClientResult);
			}
		}

		/// <summary>
		/// Starts from Success and downgrades to Error. For a non-null account and mail item, no
		/// event is raised and the caller relies only on the returned result.
		/// </summary>
		public SolrivikClientResult ResolveSubmitLink(SolrivikUserAccount userAccount, string recipientEmail, string submitTicketProcessUuid, OutlookMailItem mailItem)
		{

			SolrivikClientResult solrivikClientResult = new SolrivikClientResult(SolrivikClientResult.Outcome.Success);
			solrivikClientResult.Title = SOLRIVIKStrings.Error_SubmitboxTicketTitle;
			solrivikClientResult.Message = "Updated Submitbox Link for " + recipientEmail;
			if (userAccount != null && mailItem != null)
			{
				try
				{
					if (!String.IsNullOrWhiteSpace(submitTicketProcessUuid))
					{
						// Replaces that recipient's Submitbox button in the message body with a
						// URL built from the account's server and the ticket Uuid.
						mailItem.UpdateSubmitboxButtonInMessageBody(recipientEmail, MailItemUtils.GetSubmitTicketUrl(userAccount.Server, submitTicketProcessUuid));
						logger.Debug("Updated Submitbox Link for "+ recipientEmail + " with TicketUuid " + submitTicketProcessUuid);
					}
					else
					{
						// Thrown so the blank-Uuid case shares the catch below. It becomes an
						// Error result whose detail is this message.
						throw new ArgumentException("SubmitTicket Process Uuid is blank. Cannot resolve SubmitBox link!");
					}
				}
				catch (Exception e)
				{
					solrivikClientResult.Result = SolrivikClientResult.Outcome.Error;
					solrivikClientResult.Message = String.Format(SOLRIVIKStrings.Error_SubmitboxTicketUnknownError, Environment.NewLine, e.Message);
					logger.Error("Error Resolving Submitbox Link for Recipient: " + recipientEmail + " " + e.Message, e);
				}
			}
			else
			{
				solrivikClientResult.Result = SolrivikClientResult.Outcome.Error;
				// userAccount is tested first, so when both are null the message names
				// userAccount. For example, a null account with a valid mail item gives "Null
				// Argument Exception, userAccount".
				solrivikClientResult.Message = String.Format("Null Argument Exception, {0}", userAccount == null ? "userAccount" : "mailItem");
				logger.Error(solrivikClientResult.Message);
				OnSubmitTicketCreated(this, recipientEmail, null, solrivikClientResult);
			}
			return solrivikClientResult;
		}

		/// <summary>
		/// A message passes only if it has at least one mail recipient and each unresolved
		/// Submitbox recipient appears among them. Only the first missing address is reported.
		/// </summary>
		private SolrivikClientResult CheckSubmitboxRecipients(OutlookMailItem mailItem)
		{

			SolrivikClientResult solrivikClientResult = new SolrivikClientResult();
			solrivikClientResult.Title = SOLRIVIKStrings.Error_SubmitboxTicketTitle;
			try
			{
				// Called before either list is read, so both lists come from the same state of the
				// message.
				mailItem.ResolveAllRecipients();
				List<string> mailRecipients = new List<string>(mailItem.GetRecipients());
				List<string> submitboxRecipients = mailItem.GetUnResolvedSubmitboxRecipients();
				// An empty recipient list fails even when there are no Submitbox recipients to
				// check.
				if (mailRecipients.Count == 0)
				{
					solrivikClientResult.Result = SolrivikClientResult.Outcome.Fail;
					solrivikClientResult.Message = SOLRIVIKStrings.Error_SubmitboxTicketNoMailRecipients;
					logger.Trace(solrivikClientResult.Message);
				}
				else
				{
					bool missingRecipientFound = false;
					foreach(string submitboxRecipient in submitboxRecipients)
					{
						if (!mailRecipients.Contains(submitboxRecipient))
						{
							solrivikClientResult.Result = SolrivikClientResult.Outcome.Fail;
							solrivikClientResult.Message = String.Format(SOLRIVIKStrings.Error_SubmitboxTicketMissingMailRecipient, submitboxRecipient);
							logger.Trace(solrivikClientResult.Message);
							missingRecipientFound = true;
							break;
						}
					}
					if (!missingRecipientFound)
					{
						solrivikClientResult.Result = SolrivikClientResult.Outcome.Success;
						solrivikClientResult.Message = "All Submitbox Recipients have a corrisponding Mail address.";
					}
				}
			}
			catch (Exception e)
			{
				solrivikClientResult.Result = SolrivikClientResult.Outcome.Error;
				solrivikClientResult.Message = String.Format(SOLRIVIKStrings.Error_SubmitboxTicketUnknownError, Environment.NewLine, e.Message);
				logger.Error("Error checking Submitbox Recipients: " + e.Message, e);
			}
			return solrivikClientResult;
		}

		/// <summary>
		/// Every result starts from the generic server message with a blank detail.
		/// ArgumentNullException and TaskCanceledException show the full exception text. A
		/// SolrivikServerException replaces the whole result, so Object is not set on that path.
		/// </summary>
		private SolrivikClientResult CreateSolrivikClientResultFromException(Exception submitboxException)
		{
			SolrivikClientResult solrivikClientResult = new SolrivikClientResult(SolrivikClientResult.Outcome.Error);
			solrivikClientResult.Title = SOLRIVIKStrings.Error_SubmitboxTitle;
			solrivikClientResult.Message = String.Format(SOLRIVIKStrings.Error_SubmitboxUnknownServerError, Environment.NewLine, "");
			if (submitboxException != null)
			{
				// Keeps the exception itself alongside the formatted text.
				solrivikClientResult.Object = submitboxException;
				solrivikClientResult.Message = String.Format(SOLRIVIKStrings.Error_SubmitboxUnknownServerError, Environment.NewLine, submitboxException.Message);
				if (submitboxException is ArgumentNullException || submitboxException is TaskCanceledException)
				{
					// Exception.ToString includes the type name and stack trace, so this message
					// is longer than the plain Message used above.
					solrivikClientResult.Message = String.Format(SOLRIVIKStrings.IllegalArgumentException, Environment.NewLine, submitboxException.ToString());
				}
				else if (submitboxException is SolrivikServerException)
				{
					solrivikClientResult = CreateSolrivikClientResultFromSolrivikServerException((SolrivikServerException)submitboxException);
				}
			}
			return solrivikClientResult;
		}

		/// <summary>
		/// Maps a server error type to a result by substring match on ErrorType, checked in order.
		/// An unrecognised type keeps the generic message with a blank detail and gets the Fail
		/// outcome.
		/// </summary>
		private SolrivikClientResult CreateSolrivikClientResultFromSolrivikServerException(SolrivikServerException solrivikServerException)
		{
			SolrivikClientResult solrivikClientResult = new SolrivikClientResult(SolrivikClientResult.Outcome.Error);
			solrivikClientResult.Title = SOLRIVIKStrings.Error_SubmitboxTitle;
			solrivikClientResult.Message = String.Format(SOLRIVIKStrings.Error_SubmitboxUnknownServerError, Environment.NewLine, "");

			if (solrivikServerException != null)
			{
				if (solrivikServerException.ErrorType.Contains("UserCancelledException"))
				{
					// A user cancellation comes back as Success with "Process Cancelled", not as
					// an error.
					solrivikClientResult.Result = SolrivikClientResult.Outcome.Success;
					solrivikClientResult.Message = "Process Cancelled";
				}
				else if (solrivikServerException.ErrorType.Contains("AuthorizationRefused"))
				{
					solrivikClientResult.Result = SolrivikClientResult.Outcome.Error;
					solrivikClientResult.Message = SOLRIVIKStrings.Error_CannotSendWhileNotLoggedIn;
					// This 401 is the code the two dialog loops test before asking
					// AuthorizationController to re-authorize.
					solrivikClientResult.Code = 401;
				}
				else
				{
					solrivikClientResult.Result = SolrivikClientResult.Outcome.Fail;
					if (solrivikServerException.ErrorType.Contains("SubmitboxNameNotAllowedException"))
					{
						// Both name-specific cases keep the Fail outcome set just above and only
						// replace the message.
						solrivikClientResult.Message = SOLRIVIKStrings.Error_SubmitboxInvalidNameChars;
					}
					else if (solrivikServerException.ErrorType.Contains("SubmitboxNameAlreadyExistsException"))
					{
						solrivikClientResult.Message = SOLRIVIKStrings.Error_SubmitboxExistingSubmitbox;
					}
				}
			}

			return solrivikClientResult;
		}

		public void OnGetSessionUsersSubmitBoxCompleted(object sender, SolrivikSubmitbox submitBox, SolrivikClientResult result)
		{
			// Ignores the sender parameter and always passes this controller. The other two
			// raisers forward sender. With no subscribers, the null-conditional call does nothing.
			GetSessionUsersSubmitBoxCompleted?.Invoke(this, submitBox, result);
		}

		public void OnUpdateSubmitboxCompleted(object sender, SolrivikSubmitbox submitbox, SolrivikClientResult getResult)
		{
			UpdateSessionUserSubmitboxCompleted?.Invoke(sender, submitbox, getResult);
		}

		public void OnSubmitTicketCreated(object sender, string recipientEmail, SolrivikSubmitTicketProcess submitTicketProcess, SolrivikClientResult getResult)
		{
			// Logged before subscribers run. A null result is logged with the status "Unknown".
			logger.Info("Submit Ticket Created for recipient '" + recipientEmail + "' completed with status: '" + (getResult != null ? getResult.Result.ToString() : "Unknown") + "'.");
            SubmitTicketCreated?.Invoke(sender, recipientEmail, submitTicketProcess, getResult);
		}

	}

}
