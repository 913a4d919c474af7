/*
 * Progress callback carrying transfer progress data and whether it is paused.
 */
using QuadaRio.Models;

namespace QuadaRio.Controllers
{
    public delegate void ProgressEventHandler(TransferProgress progressData, bool isPaused);
}
