using System.Diagnostics;

namespace FenteVik.Tests.Host
{
    public sealed partial class HostFixture
    {
        /// <summary>Stops (true) or resumes the stand-in server process: a server that does not answer for a while.</summary>
        public void HoldServer(bool hold) => Process.Start(new ProcessStartInfo("kill", (hold ? "-STOP " : "-CONT ") + server.Id) { UseShellExecute = false }).WaitForExit();

        /// <summary>Runs a parameterless method of the add-in's own by name (a step of its start or quit).</summary>
        public static object Run(object target, string method) =>
            target.GetType().GetMethod(method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic,
                null, System.Type.EmptyTypes, null).Invoke(target, null);
    }
}
