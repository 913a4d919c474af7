/*
 * Callback reporting a status value together with the current index and total.
 */
using QuadaRio.Models.Enums;

namespace QuadaRio.Controllers
{
    public delegate void SecuPassChangeProgressEventHandler(SecuPassChangeStatus status, int accessDescriptorsIndex, int accessDescriptorsTotal);
}
