/*
 * Holds a server's base address and optional credentials. The constructor normalises the address
 * once, so every later caller gets the same absolute URL ending in a slash.
 */
using QuadaRio.Models.Security;
using System;

namespace QuadaRio.Models
{
    public class ConnectionDefinition : IConnectionDefinition
    {
        private readonly Uri baseURL;
        private readonly ICredentials credentials;

        /// <summary>
        /// server is the absolute server address; the base URL always ends with '/'.
        /// </summary>
        public ConnectionDefinition(string server, ICredentials credentials = null)
        {
            // A blank or whitespace-only server is rejected here too, with ArgumentNullException
            // rather than ArgumentException.
            if (string.IsNullOrWhiteSpace(server))
            {
                throw new ArgumentNullException("server");
            }
            server = server.Trim();
            baseURL = new Uri(server.EndsWith("/") ? server : server + "/");
            this.credentials = credentials;
        }

        public Uri GetBaseURL()
        {
            return baseURL;
        }

        public string GetBaseURLString()
        {
            return baseURL.ToString();
        }

        public ICredentials GetCredentials()
        {
            return credentials;
        }
    }
}
