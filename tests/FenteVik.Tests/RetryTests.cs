using System;
using System.Runtime.InteropServices;
using FenteVik.Utils;
using Xunit;

namespace FenteVik.Tests
{
    // Every OutlookMailItem property goes through RetryCOMAction: a call Outlook rejects as busy is repeated, any
    // other failure is given up at once and leaves the caller's value at its default.
    [Collection("host")] // after the fixture has set %APPDATA%, where the add-in's log starts on first use
    public class RetryTests
    {
        [Theory]
        [InlineData(unchecked((int)0x80010001), 2, 3)] // RPC_E_CALL_REJECTED: succeeds on the third try
        [InlineData(unchecked((int)0x80010001), 5, 3)] // still busy after three tries: given up
        [InlineData(unchecked((int)0x80004005), 2, 1)] // E_FAIL: not retried
        public void BusyCallsAreRetried(int hresult, int failures, int expectedCalls)
        {
            int calls = 0;
            string value = null;
            ExecutionUtils.RetryCOMAction(() =>
            {
                if (++calls <= failures) throw new COMException("busy", hresult);
                value = "read";
            }, "reading", 1, 3);
            Assert.Equal(expectedCalls, calls);
            Assert.Equal(calls > failures ? "read" : null, value);
        }
    }
}
