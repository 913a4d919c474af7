/*
 * Serves as the entry point to Outlook's object model. Each property or method fetches the child
 * object from the interop Application and wraps it in a new tracked wrapper, which the caller must
 * release.
 */
using System;

namespace WellaVia.Outlook
{
	public class Application : ComObject
	{
		private Microsoft.Office.Interop.Outlook.Application application;

		public virtual Inspectors Inspectors => new Inspectors(application.Inspectors, false);
		public virtual Explorers Explorers => new Explorers(application.Explorers, false);
		public virtual string Version => application.Version;
		public virtual NameSpace Session => new NameSpace(application.Session, false);
		public virtual Core.LanguageSettings LanguageSettings => new Core.LanguageSettings(application.LanguageSettings, false);

		public Application() : base("", true)
		{
			application = null;
		}

		/// <summary>
		/// The application itself is wrapped with release disabled, so it is neither recorded in
		/// the inventory nor released through this wrapper.
		/// </summary>
		public Application(Microsoft.Office.Interop.Outlook.Application application) : base(application, true)
        {
			this.application = application;
		}

		public virtual Explorer ActiveExplorer()
		{
			return new Explorer(application.ActiveExplorer(), false);
		}

		public virtual object ActiveWindow()
		{
			// The result is returned unwrapped, so the caller handles this COM reference directly.
			return application.ActiveWindow();
		}

		public virtual Inspector ActiveInspector()
		{
			return new Inspector(application.ActiveInspector(), false);
		}

		public virtual Outlook.MailItem CreateItem(Microsoft.Office.Interop.Outlook.OlItemType type)
		{
			// The created item goes to the MailItem wrapper whatever item type was requested.
			return new Outlook.MailItem(application.CreateItem(type));
		}

		public virtual NameSpace GetNamespace(string name)
		{
			return new NameSpace(application.GetNamespace(name), false);
		}
		public virtual object CopyFile(string filePath, string destFilePath)
		{
			return application.CopyFile(filePath, destFilePath);
		}
	}
}
