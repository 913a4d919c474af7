/*
 * Runs passphrase (SecuPass) and session-user work for an account against its current
 * client-context session, and turns each outcome into a SolrivikClientResult. The Call* methods
 * build a promise chain and report through the matching On* method and event. A synchronous
 * try/catch in each covers exceptions thrown before that chain exists. The dialog-driven methods
 * show a modal form, read its result and, on a failure with code 401, call
 * AuthorizationController.ReAuthorize and loop while it returns true. Every failure is converted
 * by CreateSolrivikClientResultFromException, which maps exception types and ErrorType substrings
 * to outcomes and messages, including the 401 that drives those loops.
 */
namespace FenteVik.Controllers
{
    using QuadaRio;
    using QuadaRio.Controllers;
    using QuadaRio.Interfaces;
    using QuadaRio.Models.DataTypes;
    using FenteVik.Logging;
    using FenteVik.Forms;
    using FenteVik.Helper;
    using FenteVik.Interfaces;
    using FenteVik.Models;
    using FenteVik.Utils;
    using NLog;
    using RSG;
    using System;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;
    using WellaVia.Outlook;
    using LogEventHandler = QuadaRio.Controllers.LogEventHandler;

    /// <summary>
    /// Turns session work (profile, passphrase policy, registration, change, private-key unlock)
    /// into SolrivikClientResult values. The Call* methods report through events; the form-driven
    /// methods block on a modal dialog and retry after re-authorization.
    /// </summary>
    public class SessionController
    {
        /// <summary>
        /// Completion handlers for the Call* methods. Each carries the result plus its payload, if
        /// it has one. On failure paths the payload is null, except for the new passphrase, which
        /// is an empty string.
        /// </summary>
        public delegate void GetSessionUserCompletedHandler(object sender, SolrivikUser user, SolrivikClientResult solrivikClientResult);
        public delegate void RegisterSecuPassCompletedHandler(object sender, SolrivikClientResult solrivikClientResult);
        public delegate void GetSecuPassPolicyHintHandler(object sender, SolrivikTemplate hint, SolrivikClientResult solrivikClientResult);
        public delegate void DecryptedPrivateKeyCompletedHandler(object sender, byte[] decryptedPrivateKeyBytes, SolrivikClientResult solrivikClientResult);
        public delegate void ChangeSecuPassCompletedHandler(object sender, string newSecuPass, SolrivikClientResult solrivikClientResult);

        /// <summary>
        /// Raised only through the On* methods below. Each Call* method raises its event from
        /// whichever path ends the work, success or failure.
        /// </summary>
        public event GetSessionUserCompletedHandler GetSessionUserCompleted;
        public event RegisterSecuPassCompletedHandler RegisterSecuPassCompleted;
        public event GetSecuPassPolicyHintHandler GetSecuPassPolicyHintCompleted;
        public event DecryptedPrivateKeyCompletedHandler DecryptedPrivateKeyDownloadCompleted;
        public event ChangeSecuPassCompletedHandler ChangeSecuPassCompleted;

        #region properties

        /// <summary>
        /// Static and read from SolrivikAccountsProvider on every access, so it reflects the
        /// current primary account and may be null.
        /// </summary>
        public static SolrivikUserAccount PrimarySolrivikUserAccount => SolrivikAccountsProvider.SolrivikAccounts.PrimarySolrivikUserAccount;

        /// <summary>
        /// False when no primary account is configured, so callers need not check
        /// PrimarySolrivikUserAccount for null first.
        /// </summary>
        public bool IsLoggedIn => (PrimarySolrivikUserAccount != null) && PrimarySolrivikUserAccount.IsLoggedIn;

        #endregion

        #region protected fields

        protected LogEventHandler logEventHandler;

        /// <summary>
        /// Receives this controller's own messages. Log events coming from the client-context
        /// session go to clientContextlogger instead.
        /// </summary>
        protected NLog.Logger logger;
        /// <summary>
        /// Created on demand by LogEventFromClientContextControllerListener when still null, named
        /// after the IClientContextControllerSession type.
        /// </summary>
        protected NLog.Logger clientContextlogger;

        #endregion

        #region public methods

        /// <summary>
        /// Returns Success at once when the session has no policy regex or secuPass matches it.
        /// Otherwise it opens the policy dialog for the account and returns the dialog's result,
        /// possibly turned into a Fail. A 401 failure repeats the whole check after a successful
        /// re-authorization.
        /// </summary>
        public SolrivikClientResult CheckSecuPassPolicy(ISolleVoAddIn thisAddIn, SolrivikUserAccount userAccount, string secuPass, IWin32Window parentWindow = null)
        {
            SolrivikClientResult clientResult;
            bool repeat;
            do
            {
                repeat = false;
                // Read again on each pass of the loop. A null pattern means no policy applies and
                // any passphrase, even an empty one, is accepted.
                string regularExpression = userAccount.CurrentClientContextSession.SessionClientConfig.SecuPassPolicyRegex;
                if (regularExpression is not null)
                {
                    Regex r = new Regex(regularExpression);
                    // IsMatch succeeds on a match anywhere in the string, so only an anchored
                    // pattern tests the whole passphrase. For example, the pattern \d accepts
                    // "abc1", while ^\d+$ rejects it.
                    if (!r.IsMatch(secuPass))
                    {
                        // The form receives the account, not the passphrase. Its outcome and Hint
                        // are read after the modal dialog closes and before Dispose.
                        SecuPassPolicyRequestingForm secuPassPolicyRequestingForm = new SecuPassPolicyRequestingForm(this, userAccount);
                        secuPassPolicyRequestingForm.ShowDialog(parentWindow);
                        clientResult = secuPassPolicyRequestingForm.SolrivikClientResult;

                        SolrivikTemplate hint = secuPassPolicyRequestingForm.Hint;
                        secuPassPolicyRequestingForm.Dispose();

                        // Here the passphrase already failed the pattern, so a passing dialog
                        // result with a hint is turned into a Fail and shown as an error. A failed
                        // or null dialog result is returned unchanged.
                        if (clientResult != null && hint != null && clientResult.Passed)
                        {
                            clientResult.Result = SolrivikClientResult.Outcome.Fail;
                            MessageBoxUtils.ShowError(parentWindow, clientResult);
                        }
                    }
                    else
                    {
                        clientResult = new SolrivikClientResult(SolrivikClientResult.Outcome.Success);
                        clientResult.Message = "SecuPass is valid with Password Policy";
                    }

                    // Only a failure with code 401 retries, and only when ReAuthorize returns
                    // true; otherwise that failure is returned. The Success results built in this
                    // method never carry 401, so they end the loop.
                    if (clientResult != null && !clientResult.Passed && (clientResult.Code == 401))
                    {
                        repeat = AuthorizationController.Instance.ReAuthorize(thisAddIn, userAccount);
                    } 
                }
                else
                {
                    clientResult = new SolrivikClientResult(SolrivikClientResult.Outcome.Success);
                    clientResult.Message = "SecuPass is valid with Password Policy";
                }
            } while (repeat == true);

            return clientResult;
        }

        /// <summary>
        /// Fetches the policy hint and raises GetSecuPassPolicyHintCompleted. On success it passes
        /// the hint template; on failure it passes null with an error result.
        /// </summary>
        public void CallGetSecuPassPolicyHint(SolrivikUserAccount userAccount, IWin32Window parent)
        {
            SolrivikClientResult solrivikClientResult = null;
            try
            {
                userAccount.CurrentClientContextSession.GetSecuPassPolicyHint()
                .Then(hint =>
                {
                    solrivikClientResult = new SolrivikClientResult(SolrivikClientResult.Outcome.Success);
                    // The success result is titled as a validation error and carries the hint
                    // content as its message, so it can be shown directly when a passphrase breaks
                    // the policy.
                    solrivikClientResult.Title = SOLRIVIKStrings.ValidationError_Title;
                    solrivikClientResult.Message = hint.Template.Content;

                    OnGetSecuPassPolicyHintCompleted(this, hint.Template, solrivikClientResult);
                })
                .Catch(ex =>
                {
                    logger.Error("Failed to get Secu Pass Hint: " + ex.Message, ex);
                    // Failures use the registration-failure title and an empty server address, so
                    // an access-denied message names no server.
                    solrivikClientResult = CreateSolrivikClientResultFromException(ex, SOLRIVIKStrings.Error_SecuPassRegistrationFail, "");
                    OnGetSecuPassPolicyHintCompleted(this, null, solrivikClientResult);
                });
            }
            catch (Exception ex)
            {
                logger.Error("Failed to get Secu Pass Hint: " + ex.Message, ex);
                solrivikClientResult = CreateSolrivikClientResultFromException(ex, SOLRIVIKStrings.Error_SecuPassRegistrationFail, "");
                OnGetSecuPassPolicyHintCompleted(this, null, solrivikClientResult);
            }
        }

        /// <summary>
        /// Shows the change-passphrase dialog and repeats it after a successful re-authorization
        /// when it ends with 401. The form and re-authorization both use userAccount.
        /// </summary>
        public SolrivikClientResult ChangeSecuPass(ISolleVoAddIn thisAddIn, SolrivikUserAccount userAccount, IWin32Window parentWindow = null)
        {
            SolrivikClientResult clientResult;
            bool repeat;
            do
            {
                repeat = false;
                ChangeSecuPassForm changeSecuPassForm = new ChangeSecuPassForm(thisAddIn, this, userAccount);
                changeSecuPassForm.ShowDialog(parentWindow);
                clientResult = changeSecuPassForm.Result;
                // The result is read before Dispose. A new form is built on each pass because a
                // disposed form cannot be shown again.
                changeSecuPassForm.Dispose();
                if (clientResult is not null && !clientResult.Passed && (clientResult.Code == 401))
                {
                    repeat = AuthorizationController.Instance.ReAuthorize(thisAddIn, userAccount);
                }
            } while (repeat == true);

            return clientResult;
        }

        /// <summary>
        /// Same loop as ChangeSecuPass, using the registration dialog. It is shown modally, its
        /// result is read, and it repeats after a successful re-authorization on a 401 failure.
        /// Returns the last result, which may be null.
        /// </summary>
        public SolrivikClientResult RegisterSecuPass(ISolleVoAddIn thisAddIn, SolrivikUserAccount userAccount, IWin32Window parentWindow = null)
        {
            SolrivikClientResult clientResult;
            bool repeat;
            do
            {
                repeat = false;
                RegisterSecuPassForm registerSecuPassForm = new RegisterSecuPassForm(thisAddIn, this, userAccount);
                registerSecuPassForm.ShowDialog(parentWindow);
                clientResult = registerSecuPassForm.Result;
                registerSecuPassForm.Dispose();
                if (clientResult is not null && !clientResult.Passed && (clientResult.Code == 401))
                {
                    repeat = AuthorizationController.Instance.ReAuthorize(thisAddIn, userAccount);
                } 
            } while (repeat == true);

            return clientResult;
        }

        /// <summary>
        /// Registers secuPassKey for the session user and raises RegisterSecuPassCompleted. A false
        /// reply becomes a Fail with the registration-failure message. An exception becomes a
        /// result via CreateSolrivikClientResultFromException.
        /// </summary>
        public void CallRegisterSecuPass(SolrivikUserAccount userAccount, IWin32Window parent, string secuPassKey)
        {
            SolrivikClientResult solrivikClientResult = null;
            try
            {
                userAccount.CurrentClientContextSession.RegisterSecuPassForSessionUser(secuPassKey)
                .Then(success =>
                {
                    if (success)
                    {
                        solrivikClientResult = new SolrivikClientResult(SolrivikClientResult.Outcome.Success);
                        solrivikClientResult.Message = "SecuPass Key registered successfully";
                    }
                    else
                    {
                        solrivikClientResult = new SolrivikClientResult(SolrivikClientResult.Outcome.Fail);
                        solrivikClientResult.Message = SOLRIVIKStrings.Error_SecuPassRegistrationFail;
                    }
                    
                    // OnRegisterSecuPassCompleted also clears the missing-passphrase notifications
                    // when this result passed.
                    OnRegisterSecuPassCompleted(this, solrivikClientResult);
                })
                .Catch(registerSecuException =>
                {
                    // Promise failures pass the account's server address, so an
                    // AccessDeniedException message names that server. The synchronous catch below
                    // passes an empty address.
                    solrivikClientResult = CreateSolrivikClientResultFromException(registerSecuException, SOLRIVIKStrings.Error_SecuPassRegistrationFail, userAccount.Server);
                    OnRegisterSecuPassCompleted(this, solrivikClientResult);
                });
            }
            catch (Exception ex)
            {
                this.logger.Error("Failed to send the delivery: " + ex.Message, ex);
                solrivikClientResult = CreateSolrivikClientResultFromException(ex, SOLRIVIKStrings.Error_SecuPassRegistrationFail, "");
                OnRegisterSecuPassCompleted(this, solrivikClientResult);
            }
        }

        /// <summary>
        /// Asks the session to decrypt the private key with secuPass. Raises
        /// DecryptedPrivateKeyDownloadCompleted with the bytes on success, or null on every failure
        /// path.
        /// </summary>
        public void CallGetDecryptedPrivateKey(SolrivikUserAccount userAccount, string secuPass)
        {
            // Created up front and filled in by the success path. The failure paths replace it
            // with a result built from the exception.
            var solrivikClientResult = new SolrivikClientResult();
            using (new ExecutionTimeLogger("", "CallGetDecryptedPrivateKey"))
            {
                try
                {
                    userAccount.CurrentClientContextSession.GetSessionUsersDecryptedPrivateKey(secuPass)
                        .Then(returnPrivateKeyBytes =>
                        {
                            // Null or zero-length bytes are treated as a passphrase not activated
                            // for download. That gives a Fail with that message rather than an
                            // Error.
                            if (returnPrivateKeyBytes != null && returnPrivateKeyBytes.Length > 0)
                            {
                                solrivikClientResult.Result = SolrivikClientResult.Outcome.Success;
                                OnDecryptedPrivateKeyDownloadCompleted(returnPrivateKeyBytes, solrivikClientResult);
                            }
                            else
                            {
                                solrivikClientResult.Result = SolrivikClientResult.Outcome.Fail;
                                solrivikClientResult.Title = SOLRIVIKStrings.Error_SecuPass;
                                solrivikClientResult.Message = SOLRIVIKStrings.Error_SecuPassNotActivatedForDownload;
                                OnDecryptedPrivateKeyDownloadCompleted(null, solrivikClientResult);
                            }
                        })
                        .Catch(decryptionException =>
                        {
                            this.logger.Error("Failed to Get Decrypted Private Key: " + decryptionException.Message, decryptionException);
                            // A PrivateKeyDecryptionException or SecuPassException error type maps
                            // to the SecuPass message. A UserCancelledException maps to a null
                            // result, which is still passed to the event.
                            solrivikClientResult = CreateSolrivikClientResultFromException(decryptionException, SOLRIVIKStrings.Error_SecuPass, userAccount.Server);
                            OnDecryptedPrivateKeyDownloadCompleted(null, solrivikClientResult);
                        });
                }
                catch (Exception ex)
                {
                    this.logger.Error("Failed to Get Decrypted Private Key: " + ex.Message, ex);
                    solrivikClientResult = CreateSolrivikClientResultFromException(ex, SOLRIVIKStrings.ValidationError_Title, userAccount.Server);
                    OnDecryptedPrivateKeyDownloadCompleted(null, solrivikClientResult);
                }
            }
        }

        /// <summary>
        /// Verifies the current passphrase by decrypting the private key with it. Then asks the
        /// session to re-key with newSecuPass in batches of SecuPassChangeBatchSize, reporting
        /// through progressEventHandler. ChangeSecuPassCompleted is raised when the chain ends.
        /// </summary>
        public void CallChangeSecuPass(SolrivikUserAccount userAccount, string secuPass, string newSecuPass, SecuPassChangeProgressEventHandler progressEventHandler)
        {
            var solrivikClientResult = new SolrivikClientResult();
            using (new ExecutionTimeLogger("", "CallChangeSecuPass"))
            {
                try
                {
                    userAccount.CurrentClientContextSession.GetSessionUsersDecryptedPrivateKey(secuPass)
                        .Then(returnPrivateKeyBytes =>
                        {
                            if (returnPrivateKeyBytes != null && returnPrivateKeyBytes.Length > 0)
                            {
                                // Returning the change promise chains it, so the next Then
                                // receives its boolean outcome instead of running at once.
                                return userAccount.CurrentClientContextSession.ChangeSecuPassForSessionUser(secuPass, newSecuPass, progressEventHandler, ApplicationSettings.Default.SecuPassChangeBatchSize);
                            }
                            else
                            {
                                // Throwing inside Then rejects the chain, skips the next Then and
                                // lands in the Catch below. There it is mapped like any other
                                // exception.
                                throw SolrivikServerException.CreateSolrivikServerException("PrivateKeyDecryptionException", SOLRIVIKStrings.Error_SecuPassNotActivatedForDownload, userAccount.Server, null);
                            }
                        })
                        .Then(succeeded =>
                        {
                            // A false outcome reports a Fail with an empty passphrase and leaves
                            // the session's stored SecuPass unchanged.
                            if (!succeeded)
                            {
                                solrivikClientResult.Result = SolrivikClientResult.Outcome.Fail;
                                solrivikClientResult.Title = SOLRIVIKStrings.Error_SecuPass;
                                solrivikClientResult.Message = "SecuPass could not be changed";
                                this.logger.Error(solrivikClientResult.Message);
                                OnChangeSecuPassCompleted(string.Empty, solrivikClientResult);
                                return;
                            }
                            solrivikClientResult.Message = "SecuPass has been changed successfully";
                            this.logger.Info(solrivikClientResult.Message);
                            // The session's passphrase is replaced only after the change reports
                            // success, so the old value stays in use if any step fails.
                            userAccount.CurrentClientContextSession.SecuPass = newSecuPass;
                            solrivikClientResult.Result = SolrivikClientResult.Outcome.Success;
                            OnChangeSecuPassCompleted(newSecuPass, solrivikClientResult);
                        })
                        .Catch(decryptionException =>
                        {
                            this.logger.Error("Failed to Change SecuPass: " + decryptionException.Message, decryptionException);
                            solrivikClientResult = CreateSolrivikClientResultFromException(decryptionException, SOLRIVIKStrings.Error_SecuPass, userAccount.Server);
                            OnChangeSecuPassCompleted(string.Empty, solrivikClientResult);
                        });
                }
                catch (Exception ex)
                {
                    // Covers exceptions thrown before the chain is built. The event still fires,
                    // with an empty passphrase.
                    this.logger.Error("Failed to Change SecuPass: " + ex.Message, ex);
                    solrivikClientResult = CreateSolrivikClientResultFromException(ex, SOLRIVIKStrings.ValidationError_Title, userAccount.Server);
                    OnChangeSecuPassCompleted(string.Empty, solrivikClientResult);
                }
            }
        }

        #endregion

        #region protected methods

        /// <summary>
        /// Resolves with the session's ApiInformation when it is already set, without contacting
        /// the server. Otherwise fetches it, and rejects with ArgumentNullException when the reply
        /// is null. CreateSolrivikClientResultFromException turns that into an Error with the
        /// IllegalArgumentException text.
        /// </summary>
        protected IPromise<SolrivikApiInformation> GetApiInformation(SolrivikUserAccount userAccount)
        {
            return new Promise<SolrivikApiInformation>((resolve, reject) =>
            {
                if (userAccount.CurrentClientContextSession.ApiInformation != null)
                {
                    this.logger.Debug("ApiInformation is already cached");
                    resolve(userAccount.CurrentClientContextSession.ApiInformation);
                }
                else
                {
                    this.logger.Debug("Getting API Info from Server...");
                    userAccount.CurrentClientContextSession.GetApiInformation()
                        .Then(apiInformation =>
                        {
                            if (apiInformation != null)
                            {
                                this.logger.Debug("Got Api Info from Server.");
                                resolve(apiInformation);
                            }
                            else
                            {
                                reject(new ArgumentNullException("apiInformation", "No Api Info data returned!"));
                            }
                        })
                        .Catch(exception =>
                        {
                            this.logger.Error("Exception getting Api Info data", exception);
                            reject(exception);
                        });
                }
            });
        }

        /// <summary>
        /// Only a non-null, logged-in account settles this promise. For any other account neither
        /// resolve nor reject runs, and no continuation attached to it is called.
        /// </summary>
        protected IPromise<SolrivikUserData> GetSessionUser(SolrivikUserAccount userAccount)
        {
            return new Promise<SolrivikUserData>((resolve, reject) =>
            {
                if ((userAccount != null) && userAccount.IsLoggedIn)
                {
                    if (userAccount.CurrentClientContextSession.SessionUser != null)
                    {
                        this.logger.Debug("Session User is already cached");
                        // The cached user is wrapped in fresh SolrivikUserData holding only User.
                        var userData = new SolrivikUserData {User = userAccount.CurrentClientContextSession.SessionUser};
                        resolve(userData);
                    }
                    else
                    {
                        this.logger.Debug("Getting Session User from Server...");
                        userAccount.CurrentClientContextSession.GetSessionUser()
                            .Then(userData =>
                            {
                                // Both the wrapper and its User must be present. A reply without a
                                // user is rejected, so continuations can read userData.User
                                // directly.
                                if ((userData != null) && (userData.User != null))
                                {
                                    this.logger.Debug("Got Session User from Server.");
                                    resolve(userData);
                                }
                                else
                                {
                                    reject(new ArgumentNullException("userData", "No Session User data returned!"));
                                }
                            })
                            .Catch(exception =>
                            {
                                this.logger.Error("Exception getting Session User data", exception);
                                reject(exception);
                            });
                    }
                }
            });
        }

        /// <summary>
        /// Blocking variant. Returns null for a missing or logged-out account, and the session's
        /// cached user when there is one. Otherwise it returns the user produced by the requesting
        /// dialog. The dialog's result only decides the 401 retry and is not returned, so a failure
        /// surfaces as a null user.
        /// </summary>
        protected SolrivikUser GetSessionUser(ISolleVoAddIn thisAddIn, SolrivikUserAccount userAccount, IWin32Window parentWindow = null)
        {
            SolrivikClientResult clientResult = null;
            SolrivikUser sessionUser = null;
            bool repeat = false;
            if((userAccount != null) && userAccount.IsLoggedIn)
            {
                if (userAccount.CurrentClientContextSession.SessionUser == null)
                {
                    do
                    {
                        repeat = false;
                        var requestingForm = new SessionUserRequestingForm(this, userAccount);
                        requestingForm.ShowDialog(parentWindow);
                        clientResult = requestingForm.SolrivikClientResult;
                        sessionUser = requestingForm.SessionUser;
                        requestingForm.Dispose();
                        if (clientResult is not null && !clientResult.Passed && (clientResult.Code == 401))
                        {
                            repeat = AuthorizationController.Instance.ReAuthorize(thisAddIn, userAccount);
                        }
                    } while (repeat == true);
                }
                else
                {
                    sessionUser = userAccount.CurrentClientContextSession.SessionUser;
                }
            }

            return sessionUser;
        }

        /// <summary>
        /// Runs the promise-based GetSessionUser. Raises GetSessionUserCompleted with the user and
        /// a Success result, or with null and a result mapped from the exception under the
        /// user-request title.
        /// </summary>
        public void CallGetSessionUser(SolrivikUserAccount userAccount)
        {
            SolrivikUser sessionUser = null;
            SolrivikClientResult solrivikClientResult = null;

            try
            {
                this.GetSessionUser(userAccount)
                    .Then(userData =>
                    {
                        sessionUser = userData.User;
                        solrivikClientResult = new SolrivikClientResult(SolrivikClientResult.Outcome.Success);
                        solrivikClientResult.Message = "Session user requested successfully";
                        OnGetSessionUserCompleted(this, userData.User, solrivikClientResult);
                    })
                    .Catch(exception =>
                    {
                        this.logger.Error("Failed to request user data", exception);
                        solrivikClientResult = CreateSolrivikClientResultFromException(exception, SOLRIVIKStrings.UserRequestingForm_Title, "");
                        OnGetSessionUserCompleted(this, null, solrivikClientResult);
                    });
            }
            catch (Exception ex)
            {
                this.logger.Error("Failed to request user data: " + ex.Message, ex);
                solrivikClientResult = CreateSolrivikClientResultFromException(ex, SOLRIVIKStrings.UserRequestingForm_Title, "");
                OnGetSessionUserCompleted(this, null, solrivikClientResult);
            }
        }

        #region private method

        /// <summary>
        /// Routes client-context log events to clientContextlogger by level name. Matching is exact
        /// and case-sensitive: "ERROR" is logged, while "Error" or any unknown name is dropped.
        /// Only WARN, ERROR and FATAL pass ex along; TRACE, INFO and DEBUG log the message alone.
        /// </summary>
        protected void LogEventFromClientContextControllerListener(string type, string message, Exception ex)
        {
            if (clientContextlogger == null)
            {
                clientContextlogger = NLogFactory.GetLogger(typeof(IClientContextControllerSession));
            }
            // When no logger is available, the event is silently discarded.
            if (clientContextlogger != null)
            {
                switch (type)
                {
                    case "TRACE":
                        {
                            clientContextlogger.Trace(message);
                        }
                        break;
                    case "INFO":
                        {
                            clientContextlogger.Info(message);
                        }
                        break;
                    case "DEBUG":
                        {
                            clientContextlogger.Debug(message);
                        }
                        break;
                    case "WARN":
                        {
                            clientContextlogger.Warn(message, ex);
                        }
                        break;
                    case "ERROR":
                        {
                            clientContextlogger.Error(message, ex);
                        }
                        break;
                    case "FATAL":
                        {
                            clientContextlogger.Fatal(message, ex);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Enables or disables the native close button of the application's active explorer window.
        /// Does nothing when the COM wrapper holds no raw object. Logs a warning when no window is
        /// found.
        /// </summary>
        protected void EnableDisableExplorerClose(ISolleVoAddIn thisAddin, bool enable)
        {
            WellaVia.Outlook.Application application = thisAddin.GetApplication();
            if (((WellaVia.ComObject)application)?.GetRaw() != null)
            {
                IWin32Window currentWindow = MessageBoxUtils.FindCurrentWindow(application.ActiveExplorer());
                if (currentWindow is null)
                {
                    this.logger.Warn("Could not find the current explorer.");
                }
                else
                {
                    ApplicationUtils.SetNativeCloseButtonEnabled(currentWindow.Handle, enable);
                }
                // Released only in the branch where the raw object exists, after the window handle
                // has been used.
                OutlookUtils.SafelyReleaseObject(application);
            }
        }

        /// <summary>
        /// Maps an exception to a result. A null exception gives null. ArgumentNullException and
        /// TaskCanceledException give an Error with the full exception text, and
        /// SolrivikServerException goes to the server-exception mapping. Anything else gives an
        /// Error with only exception.Message. For example, GetSessionUser's rejection for a reply
        /// without a user takes the first branch.
        /// </summary>
        protected SolrivikClientResult CreateSolrivikClientResultFromException(Exception exception, string title, string serverAddress)
        {
            SolrivikClientResult clientResult = null;
            if (exception != null)
            {
                if ((exception is ArgumentNullException) || (exception is System.Threading.Tasks.TaskCanceledException))
                {
                    clientResult = new SolrivikClientResult(SolrivikClientResult.Outcome.Error);
                    clientResult.Title = title;
                    // The exception object itself is formatted, so its ToString output (type,
                    // message and stack trace) appears, not just Message.
                    clientResult.Message = string.Format(SOLRIVIKStrings.IllegalArgumentException, Environment.NewLine, exception);
                }
                else if (exception is SolrivikServerException)
                {
                    clientResult = CreateSolrivikClientResultFromSolrivikServerException((SolrivikServerException)exception, title, serverAddress);
                }
                else
                {
                    clientResult = new SolrivikClientResult(SolrivikClientResult.Outcome.Error);
                    clientResult.Title = title;
                    clientResult.Message = string.Format(SOLRIVIKStrings.SessionException, Environment.NewLine, exception.Message);
                }
            }

            return clientResult;
        }

        /// <summary>
        /// Returns null for a null exception or for an ErrorType containing UserCancelledException,
        /// so a cancelled action yields no result. AccessDeniedException gives a Fail that names
        /// the server, with any trailing slash removed. Other types become Errors.
        /// </summary>
        protected SolrivikClientResult CreateSolrivikClientResultFromSolrivikServerException(
            SolrivikServerException solrivikServerException,
            string title,
            string serverAddress)
        {
            SolrivikClientResult clientResult = null;
            // ErrorType is matched by substring, and the cancel check runs first. A type
            // containing both UserCancelledException and another name therefore still yields null.
            if ((solrivikServerException != null) && !solrivikServerException.ErrorType.Contains("UserCancelledException"))
            {
                if (solrivikServerException.ErrorType.Contains("AccessDeniedException"))
                {
                    clientResult = new SolrivikClientResult(SolrivikClientResult.Outcome.Fail);
                    clientResult.Title = title;
                    serverAddress = ApplicationUtils.RemovingTrailingSlashIfPresent(serverAddress);
                    clientResult.Message = string.Format(SOLRIVIKStrings.Error_AccessDenied, serverAddress, Environment.NewLine);
                }
                else
                {
                    clientResult = CreateSolrivikClientResultFromSolrivikServerExceptionErrorOutcomes(solrivikServerException, title);
                }
            }

            return clientResult;
        }

        /// <summary>
        /// Returns an Error result with the given title. Checks run in order, by substring:
        /// disclaimer, then SecuPass or private-key decryption, then no SecuPass defined, then
        /// AuthorizationRefused. Anything else shows the server message. A null exception leaves
        /// the message unset.
        /// </summary>
        SolrivikClientResult CreateSolrivikClientResultFromSolrivikServerExceptionErrorOutcomes(SolrivikServerException solrivikServerException, string title)
        {
            SolrivikClientResult clientResult = new SolrivikClientResult(SolrivikClientResult.Outcome.Error);
            clientResult.Title = title;

            if (solrivikServerException != null)
            {
                if (solrivikServerException.ErrorType.Contains("DisclaimerNotAcceptedException"))
                {
                    clientResult.Message = SOLRIVIKStrings.DisclaimerNotAcceptedException;
                }
                else if (solrivikServerException.ErrorType.Contains("SecuPassException") || solrivikServerException.ErrorType.Contains("PrivateKeyDecryptionException"))
                {
                    clientResult.Message = SOLRIVIKStrings.SecuPassException;
                }
                else if (solrivikServerException.ErrorType.Contains("NoSecuPassDefinedException"))
                {
                    clientResult.Message = SOLRIVIKStrings.Error_SecuPassNotActivatedForDownload;
                }
                else if (solrivikServerException.ErrorType.Contains("AuthorizationRefused"))
                {
                    clientResult.Message = SOLRIVIKStrings.Error_CannotSendWhileNotLoggedIn;
                    // This 401 is the code the dialog loops above test for before calling
                    // ReAuthorize.
                    clientResult.Code = 401;
                }
                else
                {
                    clientResult.Message = string.Format(SOLRIVIKStrings.SessionException, Environment.NewLine, solrivikServerException.Message);
                }
            }

            return clientResult;
        }

        #endregion

        #endregion

        #region event on...

        /// <summary>
        /// Handlers receive this controller as sender; the sender argument is not forwarded.
        /// </summary>
        public void OnGetSessionUserCompleted(object sender, SolrivikUser sessionUser, SolrivikClientResult result)
        {
            GetSessionUserCompleted?.Invoke(this, sessionUser, result);
        }

        /// <summary>
        /// Logs the outcome, writing "Unknown" for a null result. On a passing result it removes
        /// every SecuPassMissing notification before raising RegisterSecuPassCompleted, so
        /// subscribers see them already cleared.
        /// </summary>
        public void OnRegisterSecuPassCompleted(object sender, SolrivikClientResult result)
        {
            logger.Info("Register SecuPass completed with status: '" + (result is null ? "Unknown" : result.Result.ToString()) + "'.");
            if ((result is not null) && result.Passed)
            {
                foreach (SolrivikNotification solrivikNotification in NotificationsController.Instance.GetNotifications(SolrivikNotification.NotificationType.SecuPassMissing))
                {
                    NotificationsController.Instance.RemoveNotification(Globals.ThisAddIn, solrivikNotification);
                }
            }

            RegisterSecuPassCompleted?.Invoke(this, result);
        }


        public void OnGetSecuPassPolicyHintCompleted(object sender, SolrivikTemplate content, SolrivikClientResult result)
        {
            GetSecuPassPolicyHintCompleted?.Invoke(this, content, result);
        }

        /// <summary>
        /// Does nothing when there are no subscribers. On failure paths the bytes are null.
        /// </summary>
        protected void OnDecryptedPrivateKeyDownloadCompleted(byte[] decryptedPrivateKeyBytes, SolrivikClientResult solrivikClientResult)
        {
            DecryptedPrivateKeyDownloadCompleted?.Invoke(this, decryptedPrivateKeyBytes, solrivikClientResult);
        }

        protected void OnChangeSecuPassCompleted(string newSecuPass, SolrivikClientResult solrivikClientResult)
        {
            // On failure paths newSecuPass is an empty string, never null.
            ChangeSecuPassCompleted?.Invoke(this, newSecuPass, solrivikClientResult);
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Leaves every field at its default. clientContextlogger is filled on first use.
        /// </summary>
        public SessionController()
        {
        }

        #endregion


    }
}
