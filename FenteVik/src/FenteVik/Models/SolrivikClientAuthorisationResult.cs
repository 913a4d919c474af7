/*
 * Extends the client result with a link text, a link URL, a button text and a metadata map, and
 * its constructors pass the outcome, message and title straight to the base.
 */
using System.Collections.Generic;

namespace FenteVik.Models
{
        public class SolrivikClientAuthorisationResult : SolrivikClientResult
        {
                public string LinkText { get; set; } = string.Empty;

                public string LinkUrl { get; set; } = string.Empty;

                public string ButtonText { get; set; } = string.Empty;

                /// <summary>
                /// Unlike the string properties, this starts as null, so it must be checked before
                /// it is read.
                /// </summary>
                public Dictionary<string, string> Metadata { get; set; }

                public SolrivikClientAuthorisationResult() { }

                public SolrivikClientAuthorisationResult(Outcome result) : base(result) { }

                /// <summary>
                /// In the base constructor true maps to Success and false maps to Fail.
                /// </summary>
                public SolrivikClientAuthorisationResult(bool result) : base(result) { }

                public SolrivikClientAuthorisationResult(Outcome result, string message, string title) : base(result, message, title) { }
        }
}
