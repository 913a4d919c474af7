namespace QuadaRio.Models.Security
{
    /// <summary>
    /// Credentials a connection signs in with.
    /// </summary>
    public interface ICredentials
    {
    }
}
