/*
 * Wraps a Word tables collection so that a table of a given size can be added at a range.
 */
using System;

namespace WellaVia.Word
{
	public class Tables : ComObject
	{
		private Microsoft.Office.Interop.Word.Tables obj;

		public Microsoft.Office.Interop.Word.Tables Raw => obj;

		public Tables(Microsoft.Office.Interop.Word.Tables obj, bool noRelease = false) : base(obj, noRelease) { this.obj = obj; }

		public Table Add(Range range, int numRows, int numColumns)
		{
			// range.Raw hands Word the interop range, and Type.Missing leaves the table behavior
			// options at their defaults.
			return new Table(obj.Add(range.Raw, numRows, numColumns, Type.Missing, Type.Missing), false);
		}
	}
}
