/*
 * Defines the "Download Button Added" analytics event, which carries no properties.
 */
namespace FenteVik.Pip.Events
{
    public class AmpliDownloadButtonAddedEvent : AmpliOtlEvent
    {
        public AmpliDownloadButtonAddedEvent() : base("Download Button Added")
        {
        }
    }
}
