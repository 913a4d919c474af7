/*
 * Wraps an Exchange user to read its primary SMTP address. The parameterless constructor leaves
 * obj null and registers nothing for release.
 */
namespace WellaVia.Outlook
{
	public class ExchangeUser : ComObject
	{
		private Microsoft.Office.Interop.Outlook.ExchangeUser obj;

        public virtual Microsoft.Office.Interop.Outlook.ExchangeUser Raw => obj;

		public virtual string PrimarySmtpAddress => obj.PrimarySmtpAddress;

		public ExchangeUser() : base("", true)
		{
			obj = null;
		}

		public ExchangeUser(Microsoft.Office.Interop.Outlook.ExchangeUser obj, bool noRelease = false) : base(obj, noRelease)
        {
			this.obj = obj;
		}
	}
}
