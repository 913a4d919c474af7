/*
 * Callback type that passes a sender and a success flag when a login finishes.
 */
namespace FenteVik.Forms
{
    public delegate void LoginCompleteDelegate(object sender, bool success);
}
