/*
 * Callback type that passes one integer when the running tasks change.
 */
namespace FenteVik.Utils
{
    public delegate void RunningTasksChangeEventHandler(int number);
}
