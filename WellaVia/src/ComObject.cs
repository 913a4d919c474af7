/*
 * Keeps a record of wrapped COM objects so that each one that needs a release can be matched with
 * its release. Every ComObject takes the next sequential Id and registers itself through Reserve,
 * which stores the current stack trace under that Id unless release is disabled or the COM object
 * is null. ComObject.Release passes the object to ComUtils.Release, which drops the entry and
 * calls Marshal.ReleaseComObject. Dump logs every entry still left, with the trace of where it was
 * created. Records are kept whether or not a logger is set, but messages are written only after
 * Log is assigned.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace WellaVia
{
	public static class ComUtils
	{
		private static NLog.Logger log = null;
		/// <summary>
		/// Maps wrapper Id to the stack trace taken at Reserve. Dictionary.Add throws if the same
		/// Id is reserved twice, for example two wrappers that are not ComObject and both map to
		/// -1.
		/// </summary>
		private static Dictionary<int, string> inventory = new Dictionary<int, string>();

		public static NLog.Logger Log { set { log = value; } }

		public static void Reserve(object comObj, object wrapper, bool noRelease)
		{
			if (!noRelease && comObj != null)
			{
				inventory.Add(GetWrapperId(wrapper), new System.Diagnostics.StackTrace().ToString());
			}

			if (log != null)
			{
				log.Debug("#COM#(" + GetWrapperId(wrapper) + ") Reserve COM object: " + (wrapper.GetType()) + "@" + GetKey(comObj, wrapper)
			               + "; " + inventory.Count + " objects in inventory. noRelease:" + noRelease);
				if (comObj == null)
				{
					log.Info("#COM#(" + GetWrapperId(wrapper) + ") Skip as the COM is null.");
				}
			}
		}

		public static void Release(object comObj, object wrapper)
		{
			if (log != null)
			{
				log.Debug("#COM#(" + GetWrapperId(wrapper) + ") Release COM object: " + (wrapper.GetType()) + "@" + GetKey(comObj, wrapper) +
				               "; " + inventory.Count + " objects in inventory.");
			}

			if (!inventory.ContainsKey(GetWrapperId(wrapper)))
			{
				if (log != null)
				{
					log.Info("#COM#(" + GetWrapperId(wrapper) + ") COM object of address " + GetKey(comObj, wrapper)
					              + " is not tracked in inventory.");
				}
			}
			else
			{

				inventory.Remove(GetWrapperId(wrapper));
			}
			// Only runtime-callable COM wrappers are released; a value that is not COM is skipped
			// without error.
			if (comObj != null)
			{
				if (Marshal.IsComObject(comObj)) Marshal.ReleaseComObject(comObj);
			}
			else if (log != null)
			{
				log.Debug("#COM#(" + GetWrapperId(wrapper) + ") do not release NULL-COM-object.");
			}
		}

		public static void Dump()
		{
			if (log != null)
			{
				log.Info("#COM# " + inventory.Count + " COM objects not released.");
				foreach (var p in inventory)
				{
					log.Info("#COM# COM object of address " + p.Key + " was not released: " + p.Value);
				}
			}
		}

		static string GetKey(object comObj, object wrapper)
		{
			return AddressHelper.GetAddress(comObj) + ":" + AddressHelper.GetAddress(wrapper);
		}

		static int GetWrapperId(object wrapper)
		{
			// A wrapper that is not a ComObject always gets -1, so all such wrappers share one
			// key.
			int wrapperId = -1;
			var co = wrapper as ComObject;
			if (co != null) wrapperId = co.Id;
			return wrapperId;
		}
	}


	// ReSharper disable once InconsistentNaming
	public class ComObject
	{
		private object obj;
		private bool noRelease;
		static int nextId;
		public int Id;

		public ComObject(object obj, bool noRelease)
		{
			this.obj = obj;
			this.noRelease = noRelease;
			Id = nextId;
			nextId++;
			ComUtils.Reserve(obj, this, noRelease);
		}

		public object GetRaw()
		{
			return obj;
		}

		public void Release()
		{
			if (!noRelease)
			{
				ComUtils.Release(obj, this);
			}
		}
	}
}
