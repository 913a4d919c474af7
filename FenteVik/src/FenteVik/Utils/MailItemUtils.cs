/*
 * Builds the add-in's markup inside an Outlook mail body and reads it back: buttons, links, an
 * attachments table, a summary attribute on the download button, and custom internet headers.
 * Buttons start with a placeholder href. They are written either as HTML strings through InsertAt
 * and BuildButton, or as a Word table at the cursor through CreateButtonInWord.
 * UpdateDownloadButtonInBody and UpdateSubmitboxButtonInBody later swap the placeholder for the
 * real URL. AddSOLRIVIKComposeEndAndSignatureTags plants anchors in the body so that Middle
 * insertions land before the signature or quoted mail. Each method that obtains a COM object from
 * Outlook or Word releases it itself, mostly in finally blocks.
 */
using FenteVik.Helper;
using FenteVik.Logging;
using FenteVik.Models;
using FenteVik.ViewModels;
using NLog;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using WellaVia.Outlook;
using Word = WellaVia.Word;
using OlAttachmentType = Microsoft.Office.Interop.Outlook.OlAttachmentType;
using OlAddressEntryUserType = Microsoft.Office.Interop.Outlook.OlAddressEntryUserType;
using WdColor = Microsoft.Office.Interop.Word.WdColor;
using WdUnderline = Microsoft.Office.Interop.Word.WdUnderline;

namespace FenteVik.Utils
{
    /// <summary>
    /// Builds and reads the add-in's parts of a mail: download and submitbox buttons, links, the
    /// attachments table, the button summary and the X-SOLRIVIK custom headers. Every parser here
    /// reads exactly what the builders write, so markers and URL formats must change together.
    /// </summary>
    public static class MailItemUtils
    {
        /// <summary>
        /// Stored by name in the settings (DefaultDownloadButtonLocation).
        /// </summary>
        public enum ButtonLocation
        {
            /// <summary>
            /// Top: the fragment goes right after the opening body tag, or at offset 0 when the
            /// HTML has no body tag.
            /// </summary>
            Top,
            /// <summary>
            /// Middle: before the first signature or compose-end marker after the body start;
            /// without one InsertAt falls back to the Bottom position.
            /// </summary>
            Middle,
            /// <summary>
            /// Bottom: before the last closing body tag, or at the very end of the string when
            /// there is none.
            /// </summary>
            Bottom
        }

        private static readonly Logger log = NLogFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// href of a button whose URL is only known at send time. Submitbox buttons append
        /// RECIPIENT_PARAMETER and the escaped recipient address.
        /// </summary>
        private const string URL_PLACEHOLDER = "SOLRIVIK_URL_PLACEHOLDER";
        /// <summary>
        /// SUBMITBOX_PLACEHOLDER_HREF spells this parameter out as a literal, so a change here must
        /// be made in that pattern too.
        /// </summary>
        private const string RECIPIENT_PARAMETER = "?recipient=";
        /// <summary>
        /// Also used as the Word table ID in CreateButtonInWord, which is why the table patterns
        /// accept class= or id=.
        /// </summary>
        private const string DOWNLOAD_BUTTON_CLASS = "SOLRIVIK_DOWNLOAD_BUTTON";
        private const string SUBMITBOX_BUTTON_CLASS = "SOLRIVIK_SUBMITBOX_BUTTON";
        /// <summary>
        /// GetMessageBodyFromHTML strips every table whose class or id starts with SOLRIVIK_
        /// followed by capitals and underscores, which covers this class and both button classes.
        /// </summary>
        private const string ATTACHMENTS_TABLE_CLASS = "SOLRIVIK_ATTACHMENTS";
        /// <summary>
        /// Both anchors are empty, so they do not show. The COMPOSE_END and SIGNATURE_START
        /// patterns list them as alternatives, so InsertAt finds them once
        /// AddSOLRIVIKComposeEndAndSignatureTags has placed them.
        /// </summary>
        private const string COMPOSE_END_TAG = "<a name=\"SOLRIVIK_COMPOSE_END\"></a>";
        private const string SIGNATURE_TAG = "<a name=\"SOLRIVIK_SIGNATURE\"></a>";

        /// <summary>
        /// The MAPI named-property namespace for internet headers; appending a header name
        /// addresses that header as a named string property.
        /// </summary>
        private const string PS_INTERNET_HEADERS = "http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/";
        /// <summary>
        /// The whole transport header block of a received message as one Unicode string;
        /// GetTransportHeader picks single headers out of it.
        /// </summary>
        private const string PR_TRANSPORT_MESSAGE_HEADERS = "http://schemas.microsoft.com/mapi/proptag/0x007D001F";
        /// <summary>
        /// The SMTP address property of an address entry, read when an Exchange entry yields no
        /// ExchangeUser.
        /// </summary>
        private const string PR_SMTP_ADDRESS = "http://schemas.microsoft.com/mapi/proptag/0x39FE001F";

        private const RegexOptions IC = RegexOptions.IgnoreCase;
        /// <summary>
        /// Bounds the time a match may take with the user-supplied subject and file name patterns.
        /// </summary>
        private static readonly TimeSpan RegexTimeout = TimeSpan.FromSeconds(30);
        /// <summary>
        /// Three quoting forms of the placeholder href. The quoted forms need the closing quote
        /// right after the placeholder, and the unquoted form needs white space, '/' or '&gt;'
        /// next. So a submitbox href "SOLRIVIK_URL_PLACEHOLDER?recipient=…" never counts as a
        /// download button.
        /// </summary>
        private const string DOWNLOAD_PLACEHOLDER_HREF = @"href=(?:""" + URL_PLACEHOLDER + @"""|'" + URL_PLACEHOLDER + @"'|" + URL_PLACEHOLDER + @"(?=[\s/>]))";
        /// <summary>
        /// One capture group per quoting form; only the group of the form that matched is
        /// non-empty, so callers concatenate groups 1 to 3. The captured recipient is still
        /// URL-escaped and HTML-encoded as it was written.
        /// </summary>
        private const string SUBMITBOX_PLACEHOLDER_HREF = @"href=(?:""" + URL_PLACEHOLDER + @"\?recipient=([^""]*)""|'" + URL_PLACEHOLDER +
                                                          @"\?recipient=([^']*)'|" + URL_PLACEHOLDER + @"\?recipient=([^\s>]*))";
        /// <summary>
        /// The opening tag of a download button table. The \b after the class name stops longer
        /// names that start with it, such as SOLRIVIK_DOWNLOAD_BUTTON_X, from matching, because '_'
        /// is a word character.
        /// </summary>
        private const string DOWNLOAD_TABLE_TAG = @"<table\b[^>]*\b(?:class|id)=[""']?" + DOWNLOAD_BUTTON_CLASS + @"\b[^>]*>";
        /// <summary>
        /// The leading \s is part of the match, so removing the attribute also removes its
        /// separating space. As with the hrefs, only one of the three groups is non-empty.
        /// </summary>
        private const string SUMMARY_ATTRIBUTE = @"\ssummary=(?:""([^""]*)""|'([^']*)'|([^\s>]*))";
        /// <summary>
        /// [\w-]+ stops at '?', '/' or '&amp;', so "…/delivery/ab-12?level=3" yields "ab-12".
        /// </summary>
        private const string DELIVERY_PATH = @"/delivery/([\w-]+)";
        /// <summary>
        /// The start of a signature: the add-in's own anchor, the _MailAutoSig anchor, or a div
        /// with id Signature.
        /// </summary>
        private const string SIGNATURE_START = @"<a\s+name=[""']?(?:SOLRIVIK_SIGNATURE|_MailAutoSig)\b|<div\b[^>]*\bid=[""']?Signature\b";
        /// <summary>
        /// The end of the composed text: the add-in's own anchor, or a div with id divRplyFwdMsg or
        /// appendonsend, which start the quoted part.
        /// </summary>
        private const string COMPOSE_END = @"<a\s+name=[""']?SOLRIVIK_COMPOSE_END\b|<div\b[^>]*\bid=[""']?(?:divRplyFwdMsg|appendonsend)\b";

        #region custom headers

        public static void AddCustomHeader(OutlookMailItem mailItem, string name, string value)
        {
            PropertyAccessor accessor = mailItem?.PropertyAccessor;
            if (accessor?.GetRaw() != null)
            {
                // A null value is stored as an empty string; GetCustomHeaderValue treats empty or
                // white space as absent and then looks in the transport headers.
                ExecutionUtils.RetryCOMAction(() => accessor.SetProperty(PS_INTERNET_HEADERS + name, value ?? string.Empty),
                    "Error setting custom header " + name);
            }
            OutlookUtils.SafelyReleaseObject(accessor);
        }

        /// <summary>
        /// Reads the header's named property (set by AddCustomHeader or promoted by Outlook), then
        /// the transport headers of a received mail. Null when neither has it.
        /// </summary>
        public static string GetCustomHeaderValue(OutlookMailItem mailItem, string name)
        {
            PropertyAccessor accessor = mailItem?.PropertyAccessor;
            // Without an accessor there is nothing to read; it is still handed to
            // SafelyReleaseObject before returning.
            if (accessor?.GetRaw() == null)
            {
                OutlookUtils.SafelyReleaseObject(accessor);
                return null;
            }
            try
            {
                string value = ReadProperty(accessor, PS_INTERNET_HEADERS + name) as string;
                // A blank named property counts as missing, so a received mail whose header only
                // sits in the transport block is still found.
                if (string.IsNullOrWhiteSpace(value))
                {
                    value = GetTransportHeader(ReadProperty(accessor, PR_TRANSPORT_MESSAGE_HEADERS) as string, name);
                }
                return value;
            }
            finally
            {
                OutlookUtils.SafelyReleaseObject(accessor);
            }
        }

        /// <summary>
        /// Turns the COMException of a missing property into null, so each lookup in
        /// GetCustomHeaderValue and GetSmtpAddress can simply fall through to the next source.
        /// </summary>
        private static object ReadProperty(PropertyAccessor accessor, string schemaName)
        {
            try
            {
                return accessor.GetProperty(schemaName);
            }
            catch (COMException)
            {
                // Outlook throws when the property does not exist.
                return null;
            }
        }

        private static string GetTransportHeader(string headers, string name)
        {
            if (string.IsNullOrEmpty(headers))
            {
                return null;
            }
            // A header value may be folded onto continuation lines starting with white space.
            Match match = Regex.Match(headers, "^" + Regex.Escape(name) + @":[ \t]*(.*(?:\r?\n[ \t].*)*)", RegexOptions.Multiline | IC);
            // The match is anchored at a line start and ignores case. Folded lines are joined with
            // one space: "X-A: one\r\n two" captures "one\r\n two" and returns "one two".
            return match.Success ? Regex.Replace(match.Groups[1].Value, @"\r?\n[ \t]+", " ").Trim() : null;
        }

        #endregion custom headers

        #region download button summary

        /// <summary>
        /// "key=value" pairs joined by ';' with URL-encoded values. The keys are the header names,
        /// so GetDownloadButtonSummaryValue is asked with the same names as GetCustomHeaderValue.
        /// </summary>
        public static string CreateDownloadButtonSummary(string agent, string mailUuid, int securityLevel, string baseUrl,
            int fileCount, long contentLength, string notificationType)
        {
            // Numbers are formatted with the invariant culture, so the summary reads the same
            // whatever the user's locale.
            var pairs = new[]
            {
                new KeyValuePair<string, string>("X-SOLRIVIK-Agent", agent),
                new KeyValuePair<string, string>("X-SOLRIVIK-MailUuid", mailUuid),
                new KeyValuePair<string, string>("X-SOLRIVIK-MailSecLevel", securityLevel.ToString(CultureInfo.InvariantCulture)),
                new KeyValuePair<string, string>("X-SOLRIVIK-BaseUrl", baseUrl),
                new KeyValuePair<string, string>("X-SOLRIVIK-FileCount", fileCount.ToString(CultureInfo.InvariantCulture)),
                new KeyValuePair<string, string>("X-SOLRIVIK-ContentLength", contentLength.ToString(CultureInfo.InvariantCulture)),
                new KeyValuePair<string, string>("X-SOLRIVIK-Type", notificationType)
            };
            // Values are URL-encoded so ';' and '=' inside them cannot break the split in
            // GetDownloadButtonSummaryValue. For example, agent "A B;C" becomes
            // "X-SOLRIVIK-Agent=A+B%3BC".
            return string.Join(";", pairs.Select(p => p.Key + "=" + WebUtility.UrlEncode(p.Value ?? string.Empty)));
        }

        /// <summary>
        /// Writes the summary into the summary attribute of every download button table of the body.
        /// </summary>
        public static void AddSummaryToDownloadButtons(MailItem mailItem, string summary)
        {
            if (mailItem?.GetRaw() == null)
            {
                return;
            }
            ExecutionUtils.RetryCOMAction(() =>
            {
                string html = mailItem.HTMLBody ?? string.Empty;
                // For each download table tag, any old summary attribute is removed and the new
                // one is inserted right after the six characters "<table", so repeated calls leave
                // exactly one summary. Enc HTML-encodes the value for the double-quoted attribute.
                string updated = Regex.Replace(html, DOWNLOAD_TABLE_TAG, m =>
                    Regex.Replace(m.Value, SUMMARY_ATTRIBUTE, string.Empty, IC).Insert("<table".Length, " summary=\"" + Enc(summary) + "\""), IC);
                // HTMLBody is only written back when a button was found, so a body without buttons
                // is not reassigned.
                if (updated != html)
                {
                    mailItem.HTMLBody = updated;
                }
            }, "Error adding summary to download buttons");
        }

        /// <summary>
        /// The value stored under key in the first download button summary, still URL-encoded;
        /// null when there is none.
        /// </summary>
        public static string GetDownloadButtonSummaryValue(string html, string key)
        {
            // Tables without a summary attribute are skipped, and the first one that has a summary
            // decides, even if it lacks the key.
            foreach (Match table in Regex.Matches(html ?? string.Empty, DOWNLOAD_TABLE_TAG, IC))
            {
                Match attribute = Regex.Match(table.Value, SUMMARY_ATTRIBUTE, IC);
                if (!attribute.Success)
                {
                    continue;
                }
                // HtmlDecode undoes the Enc applied when the attribute was written, leaving the
                // URL-encoded pairs that CreateDownloadButtonSummary built.
                string summary = WebUtility.HtmlDecode(attribute.Groups[1].Value + attribute.Groups[2].Value + attribute.Groups[3].Value);
                foreach (string pair in summary.Split(';'))
                {
                    int separator = pair.IndexOf('=');
                    // separator > 0 skips pieces with no key before '='. Keys are trimmed and
                    // compared ignoring case.
                    if (separator > 0 && string.Equals(pair.Substring(0, separator).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    {
                        // Not URL-decoded here: for "X-SOLRIVIK-Agent=A+B%3BC" the caller gets
                        // "A+B%3BC" and has to decode it itself.
                        return pair.Substring(separator + 1).Trim();
                    }
                }
            }
            return null;
        }

        #endregion download button summary

        #region body building

        public static bool CreateLinkInBody(OutlookWindowInspector inspector, string url, string linkText)
        {
            // False when there is no inspector, when the item is not edited in Word, or when
            // AddLinkAtCursorPosition reports failure.
            return inspector != null && inspector.IsWordMail() && inspector.AddLinkAtCursorPosition(url, linkText);
        }

        /// <summary>
        /// Without a cursor the link goes to the end of the composed text (before signature and
        /// quoted mail).
        /// </summary>
        public static string CreateLinkInBody(string html, string url, string linkText)
        {
            // Both the URL and the link text are HTML-encoded before they go into the paragraph.
            return InsertAt(html, "<p><a href=\"" + Enc(url) + "\">" + Enc(linkText) + "</a></p>", ButtonLocation.Middle);
        }

        public static bool CreateEditableDownloadButtonInBody(OutlookWindowInspector inspector, string linkText, string linkCaption,
            string textColorHex, string faceColorHex, string urlPlaceholder)
        {
            // The Word path uses urlPlaceholder as the href as given, with no recipient parameter.
            return CreateButtonInWord(inspector, DOWNLOAD_BUTTON_CLASS, urlPlaceholder, linkText, linkCaption, textColorHex, faceColorHex);
        }

        /// <summary>
        /// Inserts a download button linking to urlPlaceholder; UpdateDownloadButtonInBody puts the
        /// delivery URL in at send. addLineBreak adds an empty paragraph after it to type on.
        /// </summary>
        public static string CreateEditableDownloadButtonInBody(string html, string linkText, string linkCaption, ButtonLocation location,
            string textColorHex, string faceColorHex, bool addLineBreak, string urlPlaceholder)
        {
            string button = BuildButton(DOWNLOAD_BUTTON_CLASS, urlPlaceholder, linkText, linkCaption, textColorHex, faceColorHex);
            // The empty paragraph follows the button, so the user's typing lands below the table
            // rather than inside it.
            return InsertAt(html, addLineBreak ? button + "<p>&nbsp;</p>" : button, location);
        }

        public static bool CreateEditableSubmitboxButtonInBody(OutlookWindowInspector inspector, string linkText, string linkCaption,
            string recipientEmail, string textColorHex, string faceColorHex)
        {
            // The Word path always uses the constant URL_PLACEHOLDER, escaped recipient appended,
            // so UpdateSubmitboxButtonInBody can find it.
            return CreateButtonInWord(inspector, SUBMITBOX_BUTTON_CLASS, GetSubmitboxPlaceholder(URL_PLACEHOLDER, recipientEmail),
                linkText, linkCaption, textColorHex, faceColorHex);
        }

        public static string CreateEditableSubmitboxButtonInBody(string html, string linkText, string linkCaption, string recipientEmail,
            string textColorHex, string faceColorHex, string urlPlaceholder)
        {
            // Submitbox buttons always go to the top, each followed by an empty paragraph.
            return InsertAt(html, BuildButton(SUBMITBOX_BUTTON_CLASS, GetSubmitboxPlaceholder(urlPlaceholder, recipientEmail),
                linkText, linkCaption, textColorHex, faceColorHex) + "<p>&nbsp;</p>", ButtonLocation.Top);
        }

        /// <summary>
        /// Points every placeholder download button (also ones the user edited) to downloadUrl;
        /// without one a new button is inserted at location.
        /// </summary>
        public static string UpdateDownloadButtonInBody(string html, string linkText, string linkCaption, ButtonLocation location,
            string textColorHex, string faceColorHex, string downloadUrl)
        {
            if (IsDownloadButtonPresent(html))
            {
                // The replacement is a Regex substitution string, so '$' is doubled to keep a URL
                // such as "…$1…" literal. Enc also turns '&' in the query into &amp; inside the
                // attribute.
                return Regex.Replace(html, DOWNLOAD_PLACEHOLDER_HREF, "href=\"" + Enc(downloadUrl).Replace("$", "$$") + "\"", IC);
            }
            // With no placeholder left, a finished button with the real URL is inserted at
            // location instead.
            return InsertAt(html, BuildButton(DOWNLOAD_BUTTON_CLASS, downloadUrl, linkText, linkCaption, textColorHex, faceColorHex), location);
        }

        public static string UpdateSubmitboxButtonInBody(string html, string recipientEmail, string submitTicketUrl)
        {
            // Only placeholders whose decoded recipient equals recipientEmail, ignoring case, get
            // the ticket URL; the others are returned unchanged (m.Value). Calling this once per
            // recipient therefore fills each recipient's button in turn.
            return Regex.Replace(html ?? string.Empty, SUBMITBOX_PLACEHOLDER_HREF, m =>
                string.Equals(GetPlaceholderRecipient(m), recipientEmail?.Trim(), StringComparison.OrdinalIgnoreCase)
                    ? "href=\"" + Enc(submitTicketUrl) + "\""
                    : m.Value, IC);
        }

        /// <summary>
        /// Renders the uploaded files (or, with HideFileNames, only their count) with sizes, each
        /// linking to the delivery, and the expiry line, right after the download button.
        /// </summary>
        public static string AddAttachmentsTableInBody(string html, AttachmentsDetail attachmentsDetail)
        {
            if (attachmentsDetail == null || !attachmentsDetail.HasAttachments)
            {
                return html;
            }
            CultureInfo culture = GetCulture(attachmentsDetail.Language);
            // culture chooses the resource strings and may be null; format falls back to the
            // current culture for numbers and dates.
            CultureInfo format = culture ?? CultureInfo.CurrentCulture;
            string icon = string.Empty;
            if (!string.IsNullOrWhiteSpace(attachmentsDetail.EmbeddedSecurityIconImageCid))
            {
                // The resource key is built from the converted level, e.g. "Ribbon_SecurityLevel"
                // + level + "DisplayText", and serves as the image's alt text.
                string level = GetString("Ribbon_SecurityLevel" +
                    UnitConversionUtils.SOLRIVIKMailSecurityLevelToSelectedSecurityLevel(attachmentsDetail.SecurityLevel) + "DisplayText", culture);
                icon = "<img src=\"cid:" + Enc(attachmentsDetail.EmbeddedSecurityIconImageCid) + "\" alt=\"" + Enc(level) +
                       "\" style=\"vertical-align:middle;border:0\">&nbsp;";
            }
            // With hidden names a single row is shown. Its text is the resource string with {0} as
            // the file count, and its size is the total; if the resource is missing, "{0}" shows
            // just the count.
            var files = attachmentsDetail.HideFileNames
                ? new List<KeyValuePair<string, long>>
                {
                    new KeyValuePair<string, long>(string.Format(GetString("MailMessage_HiddenFileNamesReplacementText", culture) ?? "{0}",
                        attachmentsDetail.FileNameWithSize.Count), attachmentsDetail.TotalSizeBytes)
                }
                : attachmentsDetail.FileNameWithSize;

            var table = new StringBuilder("<table class=\"" + ATTACHMENTS_TABLE_CLASS + "\" border=\"0\" cellspacing=\"0\" cellpadding=\"4\" " +
                "style=\"margin:8px 0;border:1px solid #dddddd;border-collapse:collapse;font-family:Arial,sans-serif;font-size:9pt\">");
            foreach (var file in files)
            {
                // Every row links to the same DownloadUrl and shows its size through FormatSize,
                // right-aligned in the second cell.
                table.Append("<tr><td>").Append(icon).Append("<a href=\"").Append(Enc(attachmentsDetail.DownloadUrl))
                    .Append("\" style=\"color:#333333;text-decoration:none\">").Append(Enc(file.Key)).Append("</a></td>")
                    .Append("<td style=\"text-align:right;white-space:nowrap\">").Append(FormatSize(file.Value, format)).Append("</td></tr>");
            }
            // An expiry date is shown only when cleanup is on and the date is not
            // DateTime.MaxValue, the value GetExpiryDate returns for "never". Otherwise the
            // never-expires text is used.
            string expiry = attachmentsDetail.CleanupEnabled && attachmentsDetail.ExpiryDate < DateTime.MaxValue
                ? string.Format(GetString("MailMessage_Expiry", culture) ?? "{0}",
                    attachmentsDetail.ExpiryDate.ToString(GetString("DateTimeFormat", culture), format))
                : GetString("MailMessage_NeverExpires", culture);
            table.Append("<tr><td colspan=\"2\" style=\"color:#666666;border-top:1px solid #dddddd\">").Append(Enc(expiry)).Append("</td></tr></table>");

            html = html ?? string.Empty;
            // After the button of this delivery, not one quoted from an earlier mail.
            var buttons = Regex.Matches(html, DOWNLOAD_TABLE_TAG + @"[\s\S]*?</table>", IC).Cast<Match>().ToList();
            // The href was written HTML-encoded, so the URL is encoded the same way before the
            // search. A quoted older button with another URL is only used when no button of this
            // delivery exists.
            Match button = buttons.FirstOrDefault(m => m.Value.Contains(Enc(attachmentsDetail.DownloadUrl))) ?? buttons.FirstOrDefault();
            // The lazy "[\s\S]*?</table>" ends at the first closing tag, which is the button's
            // own, because button tables hold no nested table.
            return html.Insert(button != null ? button.Index + button.Length : BodyEnd(html), table.ToString());
        }

        /// <summary>
        /// Attaches the image hidden, under content id cid, so the body can show it as
        /// "cid:&lt;cid&gt;". An attachment of the same file name already there is reused.
        /// </summary>
        public static void EmbedImageInEmail(OutlookMailItem mailItem, string imagePath, string cid)
        {
            Attachments attachments = mailItem?.Attachments;
            if (attachments?.GetRaw() == null)
            {
                OutlookUtils.SafelyReleaseObject(attachments);
                return;
            }
            string fileName = Path.GetFileName(imagePath);
            Attachment attachment = null;
            PropertyAccessor accessor = null;
            try
            {
                // Each enumerated attachment is released right after its name is compared,
                // including the one that causes the early return.
                foreach (Attachment existing in attachments)
                {
                    bool same = string.Equals(existing.FileName, fileName, StringComparison.OrdinalIgnoreCase);
                    OutlookUtils.SafelyReleaseObject(existing);
                    if (same)
                    {
                        // The existing attachment is left as it is; the finally block still
                        // releases the collection.
                        return;
                    }
                }
                // Position 0, with the file name as the display name.
                attachment = attachments.Add(imagePath, OlAttachmentType.olByValue, 0, fileName);
                accessor = attachment.PropertyAccessor;
                // The content id lets the body refer to the image as "cid:" + cid, and the hidden
                // flag keeps it out of the visible attachment list.
                accessor.SetProperty(AttachmentUtils.PR_ATTACH_CONTENT_ID, cid);
                accessor.SetProperty(AttachmentUtils.PR_ATTACHMENT_HIDDEN, true);
            }
            finally
            {
                OutlookUtils.SafelyReleaseObject(accessor);
                OutlookUtils.SafelyReleaseObject(attachment);
                OutlookUtils.SafelyReleaseObject(attachments);
            }
        }

        /// <summary>
        /// Marks where the composed text ends (before the quoted mail) and where the signature
        /// starts; ButtonLocation.Middle inserts there. Runs once per body.
        /// </summary>
        public static void AddSOLRIVIKComposeEndAndSignatureTags(MailItem mailItem)
        {
            if (mailItem?.GetRaw() == null)
            {
                return;
            }
            ExecutionUtils.RetryCOMAction(() =>
            {
                string html = mailItem.HTMLBody;
                // The substring check makes repeated calls no-ops once the compose-end anchor is
                // in the body.
                if (string.IsNullOrEmpty(html) || html.Contains("SOLRIVIK_COMPOSE_END"))
                {
                    return;
                }
                int bodyStart = BodyStart(html);
                // The search starts after the body tag so that nothing in the head can match; a
                // body without a quoted part ends its composed text at the closing body tag.
                Match quoted = Regex.Match(html.Substring(bodyStart), COMPOSE_END, IC);
                int composeEnd = quoted.Success ? bodyStart + quoted.Index : BodyEnd(html);
                // The signature is only searched before composeEnd, so a signature inside the
                // quoted mail is never tagged.
                Match signature = Regex.Match(html.Substring(bodyStart, composeEnd - bodyStart), SIGNATURE_START, IC);
                // The compose-end tag is inserted first because it lies after the signature;
                // inserting at the later offset leaves the signature offset valid.
                html = html.Insert(composeEnd, COMPOSE_END_TAG);
                if (signature.Success)
                {
                    html = html.Insert(bodyStart + signature.Index, SIGNATURE_TAG);
                }
                mailItem.HTMLBody = html;
            }, "Error adding compose end and signature tags");
        }

        public static string ReplaceBodyContentWithPlainText(string html, string text)
        {
            // The text is HTML-encoded line by line with <br> between lines, and it replaces
            // everything between the body tags.
            return ReplaceBodyContent(html, "<div style=\"font-family:Arial,sans-serif;font-size:11pt\">" + TextToHtml(text) + "</div>");
        }

        /// <summary>
        /// Replaces the body content by text, an optional embedded image (content id imageCid) and
        /// a link to the delivery.
        /// </summary>
        public static string GetEncryptedMailPlaceHolderHTML(string text, string imageCid, string downloadUrl, string html)
        {
            var content = new StringBuilder("<div style=\"font-family:Arial,sans-serif;font-size:11pt\">");
            if (!string.IsNullOrWhiteSpace(imageCid))
            {
                // The image refers to the attachment added under imageCid by EmbedImageInEmail.
                content.Append("<p><img src=\"cid:").Append(Enc(imageCid)).Append("\" alt=\"\" style=\"border:0\"></p>");
            }
            content.Append("<p>").Append(TextToHtml(text)).Append("</p>");
            if (!string.IsNullOrWhiteSpace(downloadUrl))
            {
                // The download URL is also the visible link text, so it stays readable in clients
                // that do not render links.
                content.Append("<p><a href=\"").Append(Enc(downloadUrl)).Append("\">").Append(Enc(downloadUrl)).Append("</a></p>");
            }
            return ReplaceBodyContent(html, content.Append("</div>").ToString());
        }

        /// <summary>
        /// The text replacing the body of a level-4 mail; {0} is left for the button text.
        /// </summary>
        public static string GetEncryptedContentReplacmentText(string language, bool hasRealAttachmentsAtSend)
        {
            CultureInfo culture = GetCulture(language);
            // When the second resource is missing, Trim drops the trailing space left by the
            // concatenation.
            return ((GetString("MailMessage_EncryptedContentReplacmentText", culture) ?? string.Empty) + " " +
                    GetString(hasRealAttachmentsAtSend ? "TextWithFiles" : "TextWithoutFiles", culture)).Trim();
        }

        /// <summary>
        /// Download button text and caption for the language and selected level (1..4); texts from
        /// defaultbuttontext.xml win over the built-in ones.
        /// </summary>
        public static void GetLinkText(string language, int securityLevel, bool hasAttachments, ref string linkText, ref string linkCaption)
        {
            // Levels of 4 or more without attachments get their own text set; every other case
            // asks the provider for the level, with values below 1 raised to 1.
            bool level4WithoutFiles = securityLevel >= 4 && !hasAttachments;
            TextDescription custom = level4WithoutFiles
                ? DefaultButtonTextProvider.GetLevel4NoAttachmentsTextDescription(language)
                : DefaultButtonTextProvider.GetTextDescription(language, (uint)Math.Max(securityLevel, 1));
            CultureInfo culture = GetCulture(language);
            linkText = NonBlank(custom?.Text) ?? GetString(hasAttachments ? "InsertLink_ButtonText" : "InsertLink_DeliveryButtonText", culture);
            // Fallback chain for the caption: custom description, then the level resource, then
            // the generic caption. The level key uses securityLevel unclamped, so level 0 looks up
            // "InsertLink_Caption_Level0" before the generic one.
            linkCaption = NonBlank(custom?.Description)
                          ?? GetString(level4WithoutFiles ? "InsertLink_Caption_Level4NoAttachments" : "InsertLink_Caption_Level" + securityLevel, culture)
                          ?? GetString("InsertLink_Caption", culture);
        }

        /// <summary>
        /// Submitbox button text and caption; {0} in the caption is the recipient.
        /// </summary>
        public static void GetSubmitboxText(string language, string recipientEmail, ref string linkText, ref string linkCaption)
        {
            TextDescription custom = DefaultButtonTextProvider.GetSubmitBoxTextDescription(language);
            CultureInfo culture = GetCulture(language);
            linkText = NonBlank(custom?.Text) ?? GetString("InsertSubmitboxLink_ButtonText", culture);
            // With neither a custom description nor a resource, the caption is empty; otherwise
            // {0} is replaced by recipientEmail.
            linkCaption = string.Format(NonBlank(custom?.Description) ?? GetString("InsertSubmitboxLink_Caption", culture) ?? string.Empty, recipientEmail);
        }

        /// <summary>
        /// Normalises line ends of a plain-text body to CRLF and drops the "[cid:…]" references of
        /// inline images unless keepCidReferences.
        /// </summary>
        public static string PreparePlainText(string body, bool keepCidReferences)
        {
            if (string.IsNullOrEmpty(body))
            {
                return string.Empty;
            }
            // CRLF, a lone CR and a lone LF all become CRLF, so "a\rb\nc" turns into
            // "a\r\nb\r\nc".
            string text = Regex.Replace(body, @"\r\n?|\n", "\r\n");
            if (!keepCidReferences)
            {
                // A reference ends at the first ']' and never spans a line break.
                text = Regex.Replace(text, @"\[cid:[^\]\r\n]*\]", string.Empty);
            }
            // Only trailing white space is removed; leading indentation stays.
            return text.TrimEnd();
        }

        /// <summary>
        /// For a match of HYPERLINK "url"file: keeps the URL and drops the field keyword and the
        /// associated file name.
        /// </summary>
        public static string ReplaceHyperlinkMatch(Match match)
        {
            // Group 1 of the caller's pattern holds the URL; the rest of the match is dropped.
            return match.Groups[1].Value;
        }

        #endregion body building

        #region parsing

        /// <summary>
        /// True when the body holds a download button still waiting for its delivery URL.
        /// </summary>
        public static bool IsDownloadButtonPresent(string html)
        {
            // Only the constant URL_PLACEHOLDER is recognised, in the three quoting forms of
            // DOWNLOAD_PLACEHOLDER_HREF.
            return !string.IsNullOrEmpty(html) && Regex.IsMatch(html, DOWNLOAD_PLACEHOLDER_HREF, IC);
        }

        /// <summary>
        /// The body as plain text (CRLF lines), without style, comments and the add-in's buttons
        /// and attachments table.
        /// </summary>
        public static string GetMessageBodyFromHTML(string html)
        {
            if (string.IsNullOrWhiteSpace(html))
            {
                return string.Empty;
            }
            // A missing closing body tag is tolerated through the "$" alternative; without a body
            // tag the whole string is used.
            Match body = Regex.Match(html, @"<body\b[^>]*>([\s\S]*?)(?:</body>|$)", IC);
            string text = body.Success ? body.Groups[1].Value : html;
            // The add-in's own tables go first so that their text does not reach the result.
            text = Regex.Replace(text, @"<table\b[^>]*\b(?:class|id)=[""']?SOLRIVIK_[A-Z_]+\b[\s\S]*?</table>", string.Empty, IC);
            text = Regex.Replace(text, @"<!--[\s\S]*?-->|<!\[[^\]]*\]>|<(style|script|head|title)\b[^>]*>[\s\S]*?</\1>", string.Empty, IC);
            // White space is collapsed before markup is turned into line breaks, so the line
            // breaks in the result come only from markup, not from source formatting.
            text = Regex.Replace(text, @"\s+", " ");
            // A run of closing block tags gives one line break, so "</td></tr></table>" does not
            // produce several empty lines.
            text = Regex.Replace(text, @"<br\b[^>]*>|(?:</(?:p|div|tr|li|h[1-6]|table|blockquote)>\s*)+", "\n", IC);
            text = Regex.Replace(text, @"</t[dh]>", " ", IC);
            // Tags are stripped before entities are decoded, so an encoded "&lt;b&gt;" survives as
            // literal text. Non-breaking spaces become plain spaces.
            text = WebUtility.HtmlDecode(Regex.Replace(text, @"<[^>]*>", string.Empty)).Replace('\u00A0', ' ');
            text = string.Join("\r\n", text.Split('\n').Select(line => line.Trim()));
            // Three or more line breaks shrink to two, which leaves at most one empty line between
            // paragraphs.
            return Regex.Replace(text, @"(\r\n){3,}", "\r\n\r\n").Trim();
        }

        /// <summary>
        /// The mail uuid from the delivery link of the download button or attachments table.
        /// </summary>
        public static string GetSOLRIVIKFileUuidFromHTML(string html)
        {
            // The tempered "(?!</table>)" part keeps the search inside the same table, so a
            // delivery link after the table does not count.
            return MatchGroup(html, @"\b(?:class|id)=[""']?SOLRIVIK_(?:DOWNLOAD_BUTTON|ATTACHMENTS)\b(?:(?!</table>)[\s\S])*?href=[""']?[^""'\s>]*?" + DELIVERY_PATH);
        }

        /// <summary>
        /// The mail uuid from the first link to a delivery anywhere in the body.
        /// </summary>
        public static string GetMailIdFromBody(string html)
        {
            // Only links in href attributes count, and the first one in document order wins.
            return MatchGroup(html, @"href=[""']?[^""'\s>]*?" + DELIVERY_PATH);
        }

        /// <summary>
        /// Like GetMailIdFromBody, but also finds delivery URLs in text or wrapped URL-encoded into
        /// other links (e.g. by link-scanning gateways).
        /// </summary>
        public static string GetMailIdFromBodyLazy(string html)
        {
            // HTML-decoding and then URL-decoding turns "%2Fdelivery%2Fab-12" inside another
            // link's query into "/delivery/ab-12", which DELIVERY_PATH can find.
            return string.IsNullOrEmpty(html) ? null : MatchGroup(WebUtility.UrlDecode(WebUtility.HtmlDecode(html)), DELIVERY_PATH);
        }

        public static List<string> GetUnResolvedSubmitboxRecipientsInBody(string html)
        {
            var recipients = new List<string>();
            // Recipients are collected in body order, without duplicates that differ only in case;
            // the first spelling is kept.
            foreach (Match match in Regex.Matches(html ?? string.Empty, SUBMITBOX_PLACEHOLDER_HREF, IC))
            {
                string recipient = GetPlaceholderRecipient(match);
                if (!string.IsNullOrWhiteSpace(recipient) && !recipients.Contains(recipient, StringComparer.OrdinalIgnoreCase))
                {
                    recipients.Add(recipient);
                }
            }
            return recipients;
        }

        #endregion parsing

        #region URLs and dates

        /// <summary>
        /// {server}/delivery/{mailUuid}?level={securityLevel}[&amp;owner={ownerDeliveryUuid}]; the
        /// parsers find the mail uuid by the "/delivery/" segment.
        /// </summary>
        public static string GetDeliveryUrl(string server, string mailUuid, int securityLevel, string ownerDeliveryUuid)
        {
            // The server is trimmed of white space and trailing slashes, so "srv/" with uuid "u1"
            // and level 2 gives "srv/delivery/u1?level=2".
            string url = TrimServer(server) + "/delivery/" + Uri.EscapeDataString(mailUuid ?? string.Empty) + "?level=" + securityLevel;
            return string.IsNullOrWhiteSpace(ownerDeliveryUuid) ? url : url + "&owner=" + Uri.EscapeDataString(ownerDeliveryUuid);
        }

        public static string GetSubmitboxUrl(string server, string boxName, string randomPart)
        {
            string url = TrimServer(server) + "/submit/" + Uri.EscapeDataString(boxName ?? string.Empty);
            // randomPart becomes an extra escaped path segment only when it is not blank.
            return string.IsNullOrWhiteSpace(randomPart) ? url : url + "/" + Uri.EscapeDataString(randomPart);
        }

        public static string GetSubmitTicketUrl(string server, string processUuid)
        {
            // A null processUuid yields a URL ending in "/submit-ticket/".
            return TrimServer(server) + "/submit-ticket/" + Uri.EscapeDataString(processUuid ?? string.Empty);
        }

        /// <summary>
        /// Creation time (epoch ms; now when unknown) plus the expiration period in ms. A period of
        /// 0 or less never expires: DateTime.MaxValue.
        /// </summary>
        public static DateTime GetExpiryDate(long? expirationPeriod, long? createdDate)
        {
            // A null or non-positive period means no expiry; AddAttachmentsTableInBody tests for
            // DateTime.MaxValue.
            if (expirationPeriod == null || expirationPeriod <= 0)
            {
                return DateTime.MaxValue;
            }
            // A null or non-positive creation time compares false with 0, so the current time is
            // used instead.
            DateTime created = createdDate > 0 ? UnitConversionUtils.MillisecondsToDateTime(createdDate) : DateTime.Now;
            // For example, a period of 86,400,000 ms is exactly one day after the creation time.
            return created.AddMilliseconds(expirationPeriod.Value);
        }

        #endregion URLs and dates

        #region recipients, attachments and subject

        public static string GetSmtpAddress(AddressEntry addressEntry)
        {
            if (addressEntry?.GetRaw() == null)
            {
                return null;
            }
            // Only Exchange entries need resolving; any other type returns Address directly.
            if (addressEntry.Type == "EX")
            {
                ExchangeUser user = addressEntry.GetExchangeUser();
                try
                {
                    if (user?.GetRaw() != null)
                    {
                        // The finally block releases the ExchangeUser before this value is
                        // returned.
                        return user.PrimarySmtpAddress;
                    }
                }
                finally
                {
                    OutlookUtils.SafelyReleaseObject(user);
                }
                // Exchange entries that are no user (e.g. distribution lists) carry the address as property.
                PropertyAccessor accessor = addressEntry.PropertyAccessor;
                string smtpAddress = accessor?.GetRaw() != null ? ReadProperty(accessor, PR_SMTP_ADDRESS) as string : null;
                OutlookUtils.SafelyReleaseObject(accessor);
                if (!string.IsNullOrWhiteSpace(smtpAddress))
                {
                    return smtpAddress;
                }
            }
            // Also the fallback when an Exchange entry has neither a user nor a non-blank SMTP
            // property.
            return addressEntry.Address;
        }

        /// <summary>
        /// The SMTP addresses of all recipients, distribution lists expanded, without duplicates.
        /// Throws ArgumentException (message: the recipient) for a recipient that does not resolve
        /// and MemberAccessException (message: the list) for a list whose members can't be read;
        /// with onUnresolved given, that recipient is skipped and handed to it instead.
        /// </summary>
        public static List<string> GetMailRecipientList(OutlookMailItem mailItem, Action<Exception> onUnresolved = null)
        {
            var addresses = new List<string>();
            Recipients recipients = mailItem?.Recipients;
            if (recipients?.GetRaw() == null)
            {
                OutlookUtils.SafelyReleaseObject(recipients);
                return addresses;
            }
            try
            {
                foreach (Recipient recipient in recipients)
                {
                    try
                    {
                        // An unresolved recipient becomes an ArgumentException carrying its name.
                        // It either reaches the caller or, with onUnresolved set, is passed to it
                        // while the loop goes on.
                        if (!recipient.Resolve())
                        {
                            throw new ArgumentException(recipient.Name);
                        }
                        AddAddresses(addresses, recipient.AddressEntry, recipient.Address);
                    }
                    catch (Exception e) when (onUnresolved != null && (e is ArgumentException || e is MemberAccessException))
                    {
                        onUnresolved(e);
                    }
                    finally
                    {
                        // Each Recipient is released in this finally block; its AddressEntry is
                        // released inside AddAddresses.
                        OutlookUtils.SafelyReleaseObject(recipient);
                    }
                }
            }
            finally
            {
                OutlookUtils.SafelyReleaseObject(recipients);
            }
            return addresses;
        }

        /// <summary>
        /// Takes ownership of entry and releases it in the finally block; the recursive calls
        /// release each member entry in the same way.
        /// </summary>
        private static void AddAddresses(List<string> addresses, AddressEntry entry, string fallbackAddress)
        {
            try
            {
                string address = fallbackAddress;
                if (entry?.GetRaw() != null)
                {
                    OlAddressEntryUserType type = entry.AddressEntryUserType;
                    if (type == OlAddressEntryUserType.olExchangeDistributionListAddressEntry ||
                        type == OlAddressEntryUserType.olOutlookDistributionListAddressEntry)
                    {
                        AddressEntries members = entry.Members;
                        try
                        {
                            int count = members?.GetRaw() != null ? members.Count : 0;
                            if (count == 0)
                            {
                                // A list with no readable members throws. Addresses already added
                                // from earlier members of the same recipient stay in the list, and
                                // the exception leaves through all levels of recursion.
                                throw new MemberAccessException(entry.Name);
                            }
                            // AddressEntries is indexed from 1, so the loop runs 1..count.
                            for (int i = 1; i <= count; i++)
                            {
                                AddAddresses(addresses, members[i], null);
                            }
                        }
                        finally
                        {
                            OutlookUtils.SafelyReleaseObject(members);
                        }
                        return;
                    }
                    // A blank SMTP result falls back to the recipient's Address; list members pass
                    // null, so a blank result adds nothing.
                    address = NonBlank(GetSmtpAddress(entry)) ?? fallbackAddress;
                }
                if (!string.IsNullOrWhiteSpace(address) && !addresses.Contains(address.Trim(), StringComparer.OrdinalIgnoreCase))
                {
                    addresses.Add(address.Trim());
                }
            }
            finally
            {
                OutlookUtils.SafelyReleaseObject(entry);
            }
        }

        public static bool AreRecipientsInDomains(OutlookMailItem mailItem, string[] domains)
        {
            // True as soon as one recipient matches; the all-matched flag is ignored here.
            return GetRecipientsInDomains(mailItem, domains, out _).Count > 0;
        }

        /// <summary>
        /// The recipients matching an entry of domains: an entry with '@' is a whole address,
        /// otherwise a domain that also covers its subdomains. allRecipientsMatched is true when
        /// every recipient matched. Recipients that can't be resolved count as no match.
        /// </summary>
        public static List<string> GetRecipientsInDomains(OutlookMailItem mailItem, string[] domains, out bool allRecipientsMatched)
        {
            bool unresolved = false;
            List<string> recipients = GetMailRecipientList(mailItem, e =>
            {
                log.Warn("Recipient could not be resolved for the domain check: " + e.Message);
                // Recording the failure is what makes allRecipientsMatched false even when every
                // resolved address matched.
                unresolved = true;
            });
            List<string> matched = recipients.Where(recipient => IsInDomains(recipient, domains)).ToList();
            // An empty recipient list never counts as all matched.
            allRecipientsMatched = !unresolved && recipients.Count > 0 && matched.Count == recipients.Count;
            return matched;
        }

        private static bool IsInDomains(string address, string[] domains)
        {
            address = address.Trim().ToLowerInvariant();
            // Without '@', LastIndexOf gives -1 and the whole address is taken as the domain.
            string domain = address.Substring(address.LastIndexOf('@') + 1);
            foreach (string item in domains ?? new string[0])
            {
                // Leading '*', '.' and '@' are dropped, so "*.corp.test" and "@corp.test" both
                // become "corp.test".
                string entry = (item ?? string.Empty).Trim().ToLowerInvariant().TrimStart('*', '.', '@');
                if (entry.Length > 0 && (entry.Contains("@") ? address == entry : domain == entry || domain.EndsWith("." + entry)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The attachment names the user sees (placeholders under their original names) that
        /// match regEx, ignoring case. An invalid pattern matches nothing.
        /// </summary>
        public static List<string> AreAnyFileNamesRegExMatch(OutlookMailItem mailItem, string regEx)
        {
            var matches = new List<string>();
            if (mailItem != null && !string.IsNullOrWhiteSpace(regEx))
            {
                try
                {
                    // The Regex constructor throws ArgumentException for an invalid pattern, which
                    // is caught below and leaves the list empty.
                    var regex = new Regex(regEx, IC, RegexTimeout);
                    matches.AddRange(AttachmentUtils.GetAttachmentFileNames(mailItem).Where(name => regex.IsMatch(name)));
                }
                catch (ArgumentException e)
                {
                    log.Error("Invalid file name pattern " + regEx + ": " + e.Message);
                }
            }
            return matches;
        }

        public static bool IsSubjectsRegExMatch(OutlookMailItem mailItem, string regEx)
        {
            if (mailItem == null || string.IsNullOrWhiteSpace(regEx))
            {
                return false;
            }
            try
            {
                // A null subject is matched as an empty string, so a pattern such as "^$" matches
                // a mail without a subject.
                return Regex.IsMatch(mailItem.Subject ?? string.Empty, regEx, IC, RegexTimeout);
            }
            catch (ArgumentException e)
            {
                log.Error("Invalid subject pattern " + regEx + ": " + e.Message);
                return false;
            }
        }

        #endregion recipients, attachments and subject

        #region helpers

        private static string Enc(string value)
        {
            // A null value becomes an empty string, so every builder can pass nullable values
            // straight through.
            return WebUtility.HtmlEncode(value ?? string.Empty);
        }

        private static string NonBlank(string value)
        {
            return string.IsNullOrWhiteSpace(value) ? null : value;
        }

        private static string TrimServer(string server)
        {
            return (server ?? string.Empty).Trim().TrimEnd('/');
        }

        private static CultureInfo GetCulture(string language)
        {
            try
            {
                // A blank language uses the resource class's culture, as does an unknown name such
                // as "xx-invalid", through the catch below.
                return string.IsNullOrWhiteSpace(language) ? SOLRIVIKStrings.Culture : CultureInfo.GetCultureInfo(language);
            }
            catch (CultureNotFoundException)
            {
                return SOLRIVIKStrings.Culture;
            }
        }

        private static string GetString(string name, CultureInfo culture)
        {
            // Returns null when a name is missing for the culture and its fallbacks; callers guard
            // with ?? where a format string is needed.
            return SOLRIVIKStrings.ResourceManager.GetString(name, culture);
        }

        private static string TextToHtml(string text)
        {
            // Each line is HTML-encoded separately and the lines are joined with <br>, so
            // "a<b\r\nc" gives "a&lt;b<br>c".
            return string.Join("<br>", Regex.Split(text ?? string.Empty, @"\r\n?|\n").Select(WebUtility.HtmlEncode));
        }

        private static string FormatSize(long bytes, CultureInfo culture)
        {
            string[] units = { "B", "KB", "MB", "GB", "TB" };
            double size = bytes;
            int unit = 0;
            // Divides by 1024 until the value is below 1024 or the unit is TB: 1536 gives "1.5
            // KB", 500 gives "500 B" with no decimals, and 1,048,576 gives "1 MB".
            for (; size >= 1024 && unit < units.Length - 1; unit++)
            {
                size /= 1024;
            }
            return size.ToString(unit == 0 ? "0" : "0.#", culture) + " " + units[unit];
        }

        private static string MatchGroup(string text, string pattern)
        {
            Match match = Regex.Match(text ?? string.Empty, pattern, IC);
            // Returns the last group, which for every pattern passed here is the uuid group of
            // DELIVERY_PATH.
            return match.Success ? match.Groups[match.Groups.Count - 1].Value : null;
        }

        private static string GetSubmitboxPlaceholder(string urlPlaceholder, string recipientEmail)
        {
            return urlPlaceholder + RECIPIENT_PARAMETER + Uri.EscapeDataString(recipientEmail?.Trim() ?? string.Empty);
        }

        private static string GetPlaceholderRecipient(Match match)
        {
            // HtmlDecode first undoes the Enc used when the href was written, then the URL
            // escaping of GetSubmitboxPlaceholder is undone.
            return Uri.UnescapeDataString(WebUtility.HtmlDecode(match.Groups[1].Value + match.Groups[2].Value + match.Groups[3].Value));
        }

        /// <summary>
        /// One row: the button cell (face colour, link in text colour) and the caption beside it;
        /// the same 1x2 layout the Word editor path builds.
        /// </summary>
        private static string BuildButton(string cssClass, string url, string text, string caption, string textColorHex, string faceColorHex)
        {
            // The caption appears twice: as the link's title and as text in the second cell.
            // CreateButtonInWord sets it as the ScreenTip and the second cell's text.
            return "<table class=\"" + cssClass + "\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\" style=\"margin:8px 0;border-collapse:collapse\"><tr>" +
                   "<td style=\"background-color:" + Enc(faceColorHex) + ";padding:8px 18px\"><a href=\"" + Enc(url) + "\" title=\"" + Enc(caption) +
                   "\" style=\"color:" + Enc(textColorHex) + ";font-family:Arial,sans-serif;font-size:11pt;font-weight:bold;text-decoration:none\">" +
                   Enc(text) + "</a></td><td style=\"padding:0 10px;font-family:Arial,sans-serif;font-size:9pt;color:#666666\">" + Enc(caption) +
                   "</td></tr></table>";
        }

        private static string InsertAt(string html, string fragment, ButtonLocation location)
        {
            html = html ?? string.Empty;
            int index = BodyEnd(html);
            if (location == ButtonLocation.Top)
            {
                index = BodyStart(html);
            }
            else if (location == ButtonLocation.Middle)
            {
                int bodyStart = BodyStart(html);
                // Whichever marker comes first after the body start decides, so a signature placed
                // before the quoted mail wins over the compose end.
                Match middle = Regex.Match(html.Substring(bodyStart), SIGNATURE_START + "|" + COMPOSE_END, IC);
                if (middle.Success)
                {
                    index = bodyStart + middle.Index;
                }
            }
            return html.Insert(index, fragment);
        }

        private static int BodyStart(string html)
        {
            Match body = Regex.Match(html, @"<body\b[^>]*>", IC);
            // Returns 0 without a body tag, which ReplaceBodyContent takes as "no body".
            return body.Success ? body.Index + body.Length : 0;
        }

        private static int BodyEnd(string html)
        {
            int end = html.LastIndexOf("</body>", StringComparison.OrdinalIgnoreCase);
            // The last closing tag is used, so a "</body>" string in quoted text earlier in the
            // body is not taken as the end.
            return end >= 0 ? end : html.Length;
        }

        private static string ReplaceBodyContent(string html, string content)
        {
            html = html ?? string.Empty;
            int start = BodyStart(html);
            int end = html.LastIndexOf("</body>", StringComparison.OrdinalIgnoreCase);
            // Without a usable body, content is wrapped in a new UTF-8 document and the old HTML
            // is dropped.
            if (start == 0 || end < start)
            {
                return "<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\"></head><body>" + content + "</body></html>";
            }
            // Head and body attributes are kept; only the content between the tags is replaced.
            return html.Substring(0, start) + content + html.Substring(end);
        }

        private static bool CreateButtonInWord(OutlookWindowInspector inspector, string tableId, string url, string text, string caption,
            string textColorHex, string faceColorHex)
        {
            // A false result here means no table could be added at the cursor.
            Word.Table table = inspector?.AddTableAtCursorPosition();
            if (table?.GetRaw() == null)
            {
                return false;
            }
            var used = new List<object> { table };
            // Records every COM object obtained, intermediates included, such as the Shading and
            // Hyperlinks collection, so the finally block can release them.
            T Keep<T>(T item)
            {
                used.Add(item);
                return item;
            }
            try
            {
                table.ID = tableId;
                Word.Cell buttonCell = Keep(table.Cell(1, 1));
                Keep(buttonCell.Shading).BackgroundPatternColor = ToWdColor(faceColorHex);
                Word.Range buttonRange = Keep(buttonCell.Range);
                // Anchor is the cell range, Address is url, ScreenTip is caption and TextToDisplay
                // is text, which matches the HTML layout of BuildButton.
                Word.Hyperlink link = Keep(Keep(buttonRange.Hyperlinks).Add(buttonRange.GetRaw(), url, null, caption, text, null));
                Word.Font font = Keep(Keep(link.Range).Font);
                font.Color = ToWdColor(textColorHex);
                font.Bold = 1;
                // Underline value 0 means none, so the link shows as a plain coloured button
                // label.
                font.Underline = (WdUnderline)0;
                Keep(Keep(table.Cell(1, 2)).Range).Text = caption;
                // The cursor moves past the table and a line break follows, so typing continues
                // below the button.
                inspector.MoveCursorToNextLineAfterButton(Keep(table.Range));
                inspector.AddLineBreakAtCursorPosition();
                return true;
            }
            catch (Exception e)
            {
                // Any failure while the button is being filled in is logged and reported as false;
                // the objects are still released by the finally block.
                log.Error("Error inserting button via Word editor: " + e.Message, e);
                return false;
            }
            finally
            {
                // Objects are released in reverse order of acquisition, so each derived object
                // goes before the one it came from, and the table goes last.
                for (int i = used.Count - 1; i >= 0; i--)
                {
                    OutlookUtils.SafelyReleaseObject(used[i]);
                }
            }
        }

        /// <summary>
        /// "#RRGGBB" to Word's BGR colour value.
        /// </summary>
        private static WdColor ToWdColor(string hex)
        {
            // When the parse fails, rgb stays 0, so an empty or malformed value gives black.
            int.TryParse((hex ?? string.Empty).TrimStart('#'), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int rgb);
            // Red and blue swap places: "#FF8000" (R=FF, G=80, B=00) becomes 0x0080FF.
            return (WdColor)(((rgb & 0xFF) << 16) | (rgb & 0xFF00) | ((rgb >> 16) & 0xFF));
        }

        #endregion helpers
    }
}
