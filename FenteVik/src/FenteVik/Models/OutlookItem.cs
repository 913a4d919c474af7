using WellaVia;
using FenteVik.Logging;
using FenteVik.Utils;
using NLog;
using System;
using System.Reflection;

namespace FenteVik.Models
{
    /// <summary>
    /// Wrapper for some of MS Outlook's objects
    /// Just making things easier :)
    /// May not be COM-save in the sense, that when 'this' is disposed, the wrapped COM object may not be disposed. Check on the COM object to see if it still exists.
    /// </summary>
    public class OutlookItem : IDisposable
    {
        protected Logger logger;

        /// <summary>
        /// The outlook COM object that is wrapped.
        /// </summary>
        protected ComObject comItem;

        /// <summary>
        /// <c>true</c> if the wrapped object has already been disposed; otherwise, <c>false</c>.
        /// </summary>
        private bool disposed = false;

        /// <summary>
        /// Hashcode of the wrapped object, to be able to call GetHashCode on a disposed object
        /// </summary>
        protected int comHashCode = -1;

        /// <summary>
        /// Should we completely clean up, or should the object be usable again (e.g. for restoring explorers)
        /// </summary>
        protected bool comRecursiveDispose = true;

        public OutlookItem(ComObject comItem)
        {
            // A null wrapper is rejected, but a null raw object is allowed and leaves the hash
            // code at -1.
            if (comItem == null)
                throw new ArgumentNullException("item");

            object raw = comItem.GetRaw();

            this.comItem = comItem;
            // Stored now so GetCOMHashCode still answers after Dispose sets comItem to null.
            if(raw != null) comHashCode = raw.GetHashCode();
            logger = NLogFactory.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
            logger.Debug($"Created wrapper for COMObject {Microsoft.VisualBasic.Information.TypeName(raw)} {comHashCode}");
        }

        ~OutlookItem()
        {
            // The finalizer passes false, but the release below runs the same either way.
            Dispose(false);
        }

        /// <summary>
        /// Disposes the wrapper object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // The object is already released, so the finalizer is skipped.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the wrapper object.
        /// </summary>
        /// <param name="disposing"><c>true</c> if disposing was explicitly called; otherwise, <c>false</c>.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Repeated Dispose calls do nothing, so the release runs at most once.
            if (disposed)
                return;

            if (comItem != null)
            {
                if (comRecursiveDispose)
                {
                    int counter;
                    // Releases until the returned count is no longer positive, so none of the
                    // references stay held.
                    do
                    {
                        counter = OutlookUtils.SafelyReleaseObject(comItem);
                    } while (counter > 0);
                }
                else
                {
                    // A single release keeps the object usable again, e.g. for restoring
                    // explorers.
                    OutlookUtils.SafelyReleaseObject(comItem);
                }
                comItem = null;
            }

            disposed = true;
        }

        /// <summary>
        /// Returns the HashCode of the underlaying COM object. When it is called after the object was deleted, the OutlookItem still holds the old HashCode
        /// </summary>
        /// <returns>HashCode of the underlaying COM object</returns>
        public int GetCOMHashCode()
        {
            return comHashCode;
        }
    }
}
