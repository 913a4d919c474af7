/*
 * Progress callback carrying the current index, the total and a message.
 */
namespace QuadaRio.Controllers
{
    public delegate void AccessDescriptorCreationProgressEventHandler(int accessDescriptorsIndex, int accessDescriptorsTotal, string message);
}
