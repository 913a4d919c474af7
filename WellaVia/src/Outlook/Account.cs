/*
 * Exposes an Outlook account's identity and Exchange details through virtual members that read
 * directly from the wrapped interop object.
 */
namespace WellaVia.Outlook
{
	public class Account : ComObject
	{
		private Microsoft.Office.Interop.Outlook.Account obj;

		public virtual Microsoft.Office.Interop.Outlook.Account Raw => obj;

		public virtual string DisplayName => obj.DisplayName;
		public virtual string SmtpAddress => obj.SmtpAddress;
		public virtual Microsoft.Office.Interop.Outlook.OlAccountType AccountType => obj.AccountType;
		public virtual string UserName => obj.UserName;
		public virtual string ExchangeMailboxServerName => obj.ExchangeMailboxServerName;
		public virtual string ExchangeMailboxServerVersion => obj.ExchangeMailboxServerVersion;
		/// <summary>
		/// Each read builds a new tracked Store wrapper, and each of those must be released
		/// separately.
		/// </summary>
		public virtual Store DeliveryStore => new Store(obj.DeliveryStore, false);

		/// <summary>
		/// Nothing is registered for release and obj stays null, so the forwarding members throw
		/// unless a subclass overrides them.
		/// </summary>
		public Account() : base("", true)
		{
			obj = null;
		}

		public Account(Microsoft.Office.Interop.Outlook.Account obj, bool noRelease = false) : base(obj, noRelease)
        {
			this.obj = obj;
		}
	}
}
