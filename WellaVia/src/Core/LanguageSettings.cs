/*
 * Wraps Office language settings through the tracked ComObject base and forwards only
 * get_LanguageID to the interop object.
 */
namespace WellaVia.Core
{
	public class LanguageSettings : ComObject
	{
		protected Microsoft.Office.Core.LanguageSettings obj;

		public Microsoft.Office.Core.LanguageSettings Raw => obj;

		public LanguageSettings(Microsoft.Office.Core.LanguageSettings obj, bool noRelease = false) : base(obj, noRelease) { this.obj = obj; }

		public int get_LanguageID(Microsoft.Office.Core.MsoAppLanguageID id) => obj.get_LanguageID(id);
	}
}
