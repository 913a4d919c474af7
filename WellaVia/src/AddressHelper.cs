using System.Runtime.CompilerServices;

namespace WellaVia
{
	/// <summary>
	/// Identity string for log lines: the runtime's identity hash of the object, "null" for none.
	/// </summary>
	public static class AddressHelper
	{
		public static string GetAddress(object obj)
		{
			return obj == null ? "null" : RuntimeHelpers.GetHashCode(obj).ToString("x8");
		}
	}
}
