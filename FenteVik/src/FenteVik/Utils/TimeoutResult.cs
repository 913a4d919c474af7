/*
 * Three outcomes, with Default as the zero value, separating cancellation from timeout.
 */
namespace FenteVik.Utils
{
    public enum TimeoutResult
    {
        Default,
        Cancel,
        Timeout
    }
}
