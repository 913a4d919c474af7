using QuadaRio.Models.Security;
using System;

namespace QuadaRio.Models
{
    /// <summary>
    /// Provides an interface for Data Objects that hold the Information for SOLRIVIK Server Connection 
    /// </summary>
    public interface IConnectionDefinition
    {
        /// <summary>
        /// Base address of the server that all API requests are built from.
        /// </summary>
        Uri GetBaseURL();
        string GetBaseURLString();
        /// <summary>
        /// Credentials used to sign in to the server.
        /// </summary>
        ICredentials GetCredentials();
    }
}
