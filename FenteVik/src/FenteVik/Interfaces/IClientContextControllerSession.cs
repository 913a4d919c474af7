/*
 * Extends the client context controller contract with a password, a SecuPass value, API
 * information and a login state, and requires disposal. LoginState comes from
 * ClientContextControllerSession through the static using.
 */
using static FenteVik.Models.ClientContextControllerSession;
using QuadaRio.Interfaces;
using QuadaRio.Models.DataTypes;
using System;

namespace FenteVik.Interfaces
{
    public interface IClientContextControllerSession : IClientContextController, IDisposable
    {
        string Password { get; set; }
        string SecuPass { get; set; }
        SolrivikApiInformation ApiInformation { get; set; }
        LoginState LoginStatus { get; set; }

    }
}
