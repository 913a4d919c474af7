/*
 * Carries the outcome of a client operation together with a numeric code, a title, a message, an
 * arbitrary payload object and a flag for whether it has been shown. Passed turns the six outcomes
 * into a yes or no, and GetIcon maps the outcome to a Windows Forms message-box icon, so a caller
 * can display the result directly.
 */
using System.Windows.Forms;

namespace FenteVik.Models
{
    public class SolrivikClientResult
    {
        public enum Outcome { Unknown, Success, Information, Warning, Fail, Error }

        public Outcome Result { get; set; } = Outcome.Unknown;

        public int Code { get; set; } = 0;

        public string Title { get; set; } = string.Empty;

        public string Message { get; set; } = string.Empty;

        public object Object { get; set; } = null;

        /// <summary>
        /// Starts false, and nothing in this class sets it, so any code that displays the result
        /// has to set it.
        /// </summary>
        public bool HasBeenShown { get; set; } = false;

        public SolrivikClientResult() { }

        public SolrivikClientResult(Outcome result)
        {
            this.Result = result;
        }

        public SolrivikClientResult(bool result)
        {
            this.Result = (result ? Outcome.Success : Outcome.Fail);
        }

        public SolrivikClientResult(Outcome result, string message, string title)
        {
            this.Result = result;
            this.Message = message;
            this.Title = title;
        }

        /// <summary>
        /// Has the Result been interpreted as a Pass (Success) or not (Fail, Error or Unknown)
        /// </summary>
        public bool Passed
        {
            get
            {
                // Information and Warning count as passed along with Success; only Error, Fail and
                // Unknown do not.
                if (this.Result == Outcome.Error || this.Result == Outcome.Fail || this.Result == Outcome.Unknown)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        public MessageBoxIcon GetIcon()
        {
            // Unknown has no case in the switch, so it keeps this Information default.
            MessageBoxIcon icon = MessageBoxIcon.Information;
            switch (this.Result)
            {
                case Outcome.Success:
                case Outcome.Information:
                    icon = MessageBoxIcon.Information;
                    break;
                case Outcome.Warning:
                    icon = MessageBoxIcon.Warning;
                    break;
                // Fail gets the same warning icon as Warning; only Error gets the error icon.
                case Outcome.Fail:
                    icon = MessageBoxIcon.Warning;
                    break;
                case Outcome.Error:
                    icon = MessageBoxIcon.Error;
                    break;
            }
            return icon;
        }
    }
}
