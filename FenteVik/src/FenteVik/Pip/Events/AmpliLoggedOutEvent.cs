/*
 * Defines the "Logged Out" analytics event, which carries no properties.
 */
namespace FenteVik.Pip.Events
{
    public class AmpliLoggedOutEvent : AmpliOtlEvent
    {
        public AmpliLoggedOutEvent() : base("Logged Out")
        {
        }
    }
}
