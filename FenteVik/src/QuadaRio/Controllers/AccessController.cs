using QuadaRio.Models;
using QuadaRio.Models.DataTypes;
using QuadaRio.Utils;
using System;
using System.Net.Http;
using System.Threading;

namespace QuadaRio.Controllers
{
    /// <summary>
    /// Reads the session user's access descriptors: the wrapped AES keys of mails and files.
    /// </summary>
    internal class AccessController
    {
        public static readonly string getAccessDescriptorURL = "api/2/access-descriptor/{0}";
        private readonly IConnectionDefinition connectionDefinition;

        public AccessController(IConnectionDefinition connection)
        {
            connectionDefinition = connection;
        }

        /// <summary>
        /// Blocks until the descriptor is read; a missing one is a NotFoundException.
        /// </summary>
        public SolrivikAccessDescriptorData GetSessionUsersAccessDescriptorSync(HttpClient httpClient, string accessibleUuid, CancellationToken cancellationToken)
        {
            HttpRequestUtils.ValidateAuthorisedHttpClient(httpClient);
            if (string.IsNullOrWhiteSpace(accessibleUuid))
            {
                throw new ArgumentNullException("accessibleUuid");
            }
            Uri url = new Uri(connectionDefinition.GetBaseURL(), string.Format(getAccessDescriptorURL, Uri.EscapeDataString(accessibleUuid)));
            return ClientContextController.Request<SolrivikAccessDescriptorData>(httpClient, HttpMethod.Get, url, null, cancellationToken);
        }
    }
}
