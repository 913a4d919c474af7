using QuadaRio.Models.DataTypes;
using System;
using System.Windows.Forms;

using FenteVik.Controllers;
using FenteVik.Models;
using FenteVik.Utils;

namespace FenteVik.Forms
{

	/// <summary>
	///		Form displaying progress bar while downloading email attachments from server.
	/// </summary>
	public class AttachmentsRequestForm : RunningTaskFormBase
    {

		private readonly DownloadController controller;
		private readonly SolrivikUserAccount userAccount;
		private readonly string mailUuid;
		private readonly int securityLevel;
		private SolrivikMail solrivikMail;
		private SolrivikFile[] attachments;
		private readonly string requestUuid;

		/// <summary>
		/// 		Can be null!
		/// </summary>
		public SolrivikMail SolrivikMail
		{ get { return solrivikMail; } }

		public SolrivikFile[] Attachments
		{ get { return attachments; } }

		public string RequestUuid
		{ get { return requestUuid; } }

		public AttachmentsRequestForm( DownloadController controller, SolrivikUserAccount userAccount, string mailUuid,
				string solrivikSecurityLevel ) : base( SOLRIVIKStrings.AttachmentsRequestForm_Title, SOLRIVIKStrings.AttachmentsRequestForm_Caption )
		{
			this.controller = controller;
			this.userAccount = userAccount;
			this.mailUuid = mailUuid;
			// int.Parse throws on a null or non-numeric security level, so construction fails
			// before any request is made.
			securityLevel = UnitConversionUtils.SOLRIVIKMailSecurityLevelToSelectedSecurityLevel(
				int.Parse( solrivikSecurityLevel ) );
			// A new Guid per form, used to match the controller's completion events to this
			// instance.
			requestUuid = Guid.NewGuid().ToString();
			this.Shown += AttachmentsRequestForm_Shown;
			this.FormClosed += AttachmentsRequestForm_FormClosed;
		}

		public void GetMail()
		{
			if ( controller != null )
			{
				// Cleared before each request so no result from an earlier step is read while this
				// one is pending.
				solrivikClientResult = null;
				controller.GetMailRequestCompleted += Controller_GetMailRequestCompleted;
				controller.CallGetMail( requestUuid, userAccount, mailUuid, this );
			}
			else
				this.Close();
		}

		public void ForwardMail()
		{
			if ( controller != null )
			{
				solrivikClientResult = null;
				controller.ForwardMailRequestCompleted += Controller_ForwardMailRequestCompleted;
				controller.CallForwardMail( requestUuid, userAccount, mailUuid, new string[] { userAccount.Email } );
			}
			else
				this.Close();
		}

		public void GetAttachments()
		{
			// Attachments can only be requested for a fetched mail with a folder uuid; otherwise
			// the form closes without a result.
			if ( controller != null && solrivikMail != null && !string.IsNullOrWhiteSpace( solrivikMail.FolderUuid ) )
			{
				solrivikClientResult = null;
				controller.AttachmentsRequestCompleted += Controller_AttachmentsRequestCompleted;
				controller.CallGetAttachments( requestUuid, userAccount, solrivikMail, this );
			}
			else
				this.Close();
		}

		private void ShowDownloadDisclaimerAcceptance( Disclaimer downloadDisclaimer )
		{
			// A missing disclaimer leaves the passed get-mail result in place, so the flow
			// continues straight to the attachments.
			if ( downloadDisclaimer != null )
			{
				var accepted = controller.DisplayDisclaimerAcceptance( userAccount, mailUuid, downloadDisclaimer, this );
				// if it has not passed, we do not need to handle anything - only if it has passed,
				// because first(!) function call came from gui thread as well
				if ( !accepted.Passed )
					solrivikClientResult = accepted;
			}
		}


		#region --- events ---

		private void AttachmentsRequestForm_Shown( object sender, EventArgs e )
		{
			// The whole chain starts only once the dialog is visible, so every later message box
			// has a shown owner.
			GetMail();
		}

		/// <summary>
		/// 		We need to check two cases: If user is unauthorised and has selected to ask for password, we need to forward the email
		///			to the user in order to get the password. If user is unauthorised and has selected not to ask for password, we need to ask the
		///			user to login, but we do not need to ask the user to enter the password separately.
		/// </summary>
		private void Controller_GetMailRequestCompleted( object sender, string requestUuid, SolrivikMail mail, bool isUnauthorised,
				SolrivikClientResult solrivikClientResult )
		{
			// The controller's events are shared, so a completion belongs to this form only if it
			// carries the Guid created in the constructor; others are ignored.
			if ( requestUuid.Equals( this.requestUuid, StringComparison.InvariantCultureIgnoreCase ) )
			{
				// Unsubscribed on the matching completion so the next GetMail call, for example
				// after a forward, attaches the handler exactly once.
				controller.GetMailRequestCompleted -= Controller_GetMailRequestCompleted;
				this.solrivikClientResult = solrivikClientResult;
				// any control which was created on different thread has to display result on same thread as it was created
				Action showResult = new Action( () => { CheckGetMailRequestCompletedResult( mail, isUnauthorised ); } );
				// Invoke runs synchronously on the thread that created the form, so the result is
				// processed before the handler returns.
				if ( InvokeRequired )
					Invoke( (MethodInvoker)delegate { showResult(); } );
				else
					showResult();
			}
		}

		/// <summary>
		/// 		We need to check two cases: If user is unauthorised and has selected to ask for password, we need to forward the email
		///			to the user in order to get the password. If user is unauthorised and has selected not to ask for password, we need to ask the
		///			user to login, but we do not need to ask the user to enter the password separately.
		/// </summary>
		private void CheckGetMailRequestCompletedResult( SolrivikMail mail, bool isUnauthorised )
		{
			// this will also be called if security level is unauthorised and user has selected not to ask for password. In this
			// case we will not send the email to the user.
			if ( isUnauthorised && securityLevel == 1 )
				ForwardMail();
			else
				ProcessGetMailRequestCompletedResult( mail );
		}

		/// <summary>
		/// 		No!!! We cannot ask a user for his credentials in a multithread enviroment! Please be aware that in
		///			x-case that we will fail.
		/// </summary>
		private void ProcessGetMailRequestCompletedResult( SolrivikMail mail )
		{
			try
			{
				// Reaching here means the result was not replaced by a forward, so it is the
				// get-mail result itself; a passed result may carry a Disclaimer in Object that
				// must be accepted first.
				if ( solrivikClientResult.Passed )
				{
					solrivikMail = mail;

					ShowDownloadDisclaimerAcceptance( solrivikClientResult.Object as Disclaimer );

					// Checked again because a rejected disclaimer replaces solrivikClientResult
					// with its non-passed result, which stops the attachments request.
					if ( solrivikClientResult.Passed == true )
						GetAttachments();
					else
						this.Close();
				}
				else
				{
					// A 401 is only marked as shown and no error box is displayed for it; the form
					// then closes without DialogResult.OK.
					if ( solrivikClientResult.Code == 401 )
						solrivikClientResult.HasBeenShown = true;
					else
						MessageBoxUtils.ShowError( this, solrivikClientResult );
					this.Close();
				}
			}
			catch ( Exception e )
			{
				// The exception is shown modally over this form and the form is closed afterwards,
				// so a failure never leaves the progress dialog open.
				var dialog = new ExceptionDialog( e );
				dialog.ShowDialog( this );
				dialog.Dispose();
				this.Close();
			}
		}

		private void Controller_ForwardMailRequestCompleted( object sender, string requestUuid, SolrivikMail mail, SolrivikClientResult solrivikClientResult )
		{
			if ( requestUuid.Equals( this.requestUuid, StringComparison.InvariantCultureIgnoreCase ) )
			{
				controller.ForwardMailRequestCompleted -= Controller_ForwardMailRequestCompleted;
				this.solrivikClientResult = solrivikClientResult;
				// any control which was created on different thread has to display result on same thread as it was created
				Action showResult = new Action( () => { ProcessForwardMailRequestCompletedResult( mail ); } );
				if ( InvokeRequired )
					Invoke( (MethodInvoker)delegate { showResult(); } );
				else
					showResult();
			}
		}

		private void ProcessForwardMailRequestCompletedResult( SolrivikMail mail )
		{
			try
			{
				if ( solrivikClientResult.Passed )
				{
					solrivikMail = mail;
					// After the message has been sent to the user's own address, the get-mail
					// request is repeated with the same requestUuid.
					GetMail();
				}
				else
				{
					if ( solrivikClientResult.Code == 401 )
						solrivikClientResult.HasBeenShown = true;
					else
						MessageBoxUtils.ShowError( this, solrivikClientResult );
					this.Close();
				}
			}
			catch ( Exception e )
			{
				var dialog = new ExceptionDialog( e );
				dialog.ShowDialog( this );
				dialog.Dispose();
				this.Close();
			}
		}

		private void Controller_AttachmentsRequestCompleted( object sender, string requestUuid, SolrivikMail mail, SolrivikFile[] attachments,
				SolrivikClientResult solrivikClientResult )
		{
			if ( requestUuid.Equals( this.requestUuid, StringComparison.InvariantCultureIgnoreCase ) )
			{
				controller.AttachmentsRequestCompleted -= Controller_AttachmentsRequestCompleted;
				this.solrivikClientResult = solrivikClientResult;
				// any control which was created on different thread has to display result on same thread as it was created
				Action showResult = new Action( () => { ProcessAttachmentsRequestCompletedResult( attachments ); } );
				if ( InvokeRequired )
					Invoke( (MethodInvoker)delegate { showResult(); } );
				else
					showResult();
			}
		}

		private void ProcessAttachmentsRequestCompletedResult( SolrivikFile[] attachments )
		{
			try
			{
				// Enabled is set back before any error box so this form can act as its owner.
				this.Enabled = true;
				if ( solrivikClientResult.Passed != true )
				{
					if ( solrivikClientResult.Code == 401 )
						solrivikClientResult.HasBeenShown = true;
					else
						MessageBoxUtils.ShowError( this, solrivikClientResult );
				}
				else
				{
					this.attachments = attachments;
					// DialogResult.OK is set only here, so callers can rely on Attachments and
					// SolrivikMail only when the dialog returns OK.
					this.DialogResult = DialogResult.OK;
				}
				this.Close();
			}
			catch ( Exception e )
			{
				var dialog = new ExceptionDialog( e );
				dialog.ShowDialog( this );
				dialog.Dispose();
				this.Close();
			}
		}

		private void AttachmentsRequestForm_FormClosed( object sender, FormClosedEventArgs e )
		{
			// The form's own event handlers are removed on close so the instance holds no
			// subscriptions to itself.
			this.Shown -= AttachmentsRequestForm_Shown;
			this.FormClosed -= AttachmentsRequestForm_FormClosed;
		}

		#endregion

	}
}
