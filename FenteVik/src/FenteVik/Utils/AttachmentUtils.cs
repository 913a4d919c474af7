/*
 * Turns attachments on Outlook mail items into small UTF-8 text placeholder attachments and reads
 * them back, so that a mail can carry a record of a file instead of the file itself. A placeholder
 * holds the original path, last-write time and byte length, each between opening and closing
 * markers built from resource strings. The writing side builds that text in
 * GenerateAttachmentMetadataContent, writes it to a free name in a temporary folder, adds the file
 * to the item and deletes it. The reading side gets the text through ReadAttachmentContent and
 * pulls values out with FindMetadataTagInFile. The filter helpers sort attachments into by-value,
 * embedded-item and inline-image groups; every Attachment they return belongs to the caller, who
 * must release it through OutlookUtils.SafelyReleaseObject.
 */
using WellaVia;
using WellaVia.Outlook;
using FenteVik.Logging;
using FenteVik.Models;
using FenteVik.Properties;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using OlAttachmentType = Microsoft.Office.Interop.Outlook.OlAttachmentType;

namespace FenteVik.Utils
{
    /// <summary>
    /// Static and holds no instance state; the state its methods share is the add-in's temporary
    /// attachment folder and the files written into it.
    /// </summary>
    static public class AttachmentUtils
    {
        /// <summary>
        /// The logger is looked up by the declaring type through reflection, so every entry from
        /// these helpers is filed under this class.
        /// </summary>
        private static readonly NLog.Logger log = NLogFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Placeholder text is encoded and decoded only through this field: when it is written to
        /// disk, when it is set on the data property and when it is read back. Changing it changes
        /// every side at once.
        /// </summary>
        public static readonly Encoding METADATA_FILE_ENCODING = Encoding.UTF8;

        /// <summary>
        /// MAPI property tags in the schema form that PropertyAccessor.GetProperty and SetProperty
        /// accept. The hidden, method, flags, content-location and content-ID tags feed the
        /// embedded and inline checks, and the data tag is read and written for placeholder text.
        /// </summary>
        public const string PR_ATTACHMENT_HIDDEN = "http://schemas.microsoft.com/mapi/proptag/0x7FFE000B";
        public const string PR_ATTACH_METHOD = "http://schemas.microsoft.com/mapi/proptag/0x37050003";
        public const string PR_ATTACH_FLAGS = "http://schemas.microsoft.com/mapi/proptag/0x37140003";
        public const string PR_ATTACH_DATA_BIN = "http://schemas.microsoft.com/mapi/proptag/0x37010102";
        public const string PR_ATTACH_CONTENT_LOCATION = "http://schemas.microsoft.com/mapi/proptag/0x3713001E";
        public const string PR_ATTACH_CONTENT_ID = "http://schemas.microsoft.com/mapi/proptag/0x3712001F";
        /// <summary>
        /// The writer formats the last-write time with this pattern and
        /// FindLastWriteWithSOLRIVIKFile parses it with ParseExact, so a value such as 2021-03-04
        /// 17:06:07 must match it exactly or parsing throws FormatException.
        /// </summary>
        public const string TIME_FORMAT = "yyyy-MM-dd HH:mm:ss";
        /// <summary>
        /// A name that ends with this, in any letter case, is treated as a placeholder; for example
        /// report.pdf gets the placeholder name report.pdf.solrivik.
        /// </summary>
        public const string SOLRIVIK_EXTENSION = ".solrivik";

        /// <summary>
        /// Consulted only by IsFileAnImage, which lowercases the extension before looking it up, so
        /// entries must stay lowercase and keep their leading dot.
        /// </summary>
        public static readonly List<String> ImageExtensions = new List<string>()
        {
            ".emf",
            ".wmf",
            ".jpg",
            ".jpng",
            ".jfif",
            ".jpe",
            ".png",
            ".bmp",
            ".dib",
            ".rle",
            ".gif",
            ".emz",
            ".wmz",
            ".pcz",
            ".tif",
            ".tiff",
            ".svg",
            ".pct",
            ".pict",
            ".wpg"
        };

        #region Main Logic
        /// <summary>
        /// Gets placeholder text in two stages. First the data property is read and decoded; text
        /// that lacks the marker, or a failing property read, sends control to the catch, which
        /// saves the attachment to a free temporary name, reads it from disk and deletes it. An
        /// attachment without a live COM object gives an empty string, and failures in the second
        /// stage are logged rather than thrown.
        /// </summary>
        public static string ReadAttachmentContent(Attachment attachment)
        {
            string content = string.Empty;
            // The as-cast gives null both for a null attachment and for a wrapper that is not a
            // ComObject, so in either case the method returns the empty string without touching
            // COM.
            if ((attachment as ComObject)?.GetRaw() != null)
            {
                try
                {
                    byte[] bytes = null;
                    PropertyAccessor propertyAccessor = attachment.PropertyAccessor;
                    if ((propertyAccessor as ComObject)?.GetRaw() != null)
                    {
                        log.Debug($"ReadAttachmentContent - Got Property Accessor");
                        bytes = propertyAccessor.GetProperty(PR_ATTACH_DATA_BIN);
                        log.Debug($"ReadAttachmentContent - Got Property Attachment bytes");
                        // The accessor is released once the bytes are in hand, before the marker
                        // check below can throw.
                        OutlookUtils.SafelyReleaseObject(propertyAccessor);

                        if (bytes != null)
                        {
                            log.Debug($"ReadAttachmentContent - Got Attachment Bytes: {bytes.Length}");
                            content = METADATA_FILE_ENCODING.GetString(bytes, 0, bytes.Length);
                            // Only the first 1000 characters go to the debug log, so a large body
                            // does not flood it.
                            log.Debug($"ReadAttachmentContent - Got Attachment Body:\n {((content.Length > 1000) ? content.Substring(0, 1000) : content)}");
                            // Text without the SOLRIVIK marker is treated as a read failure, so
                            // the catch below tries the file route instead of returning unrelated
                            // bytes. If the property returns null bytes, no exception is raised
                            // and the empty string is returned.
                            if (content == null || content.IndexOf("SOLRIVIK") < 0)
                            {
                                throw new Exception("unable to read attachment body.");
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    log.Debug($"Unable to get Byte Content from Property PR_ATTACH_DATA_BIN: {e.Message}. Directly accessing file instead...");
                    try
                    {
                        // If the attachment is not an Outlook Attachment (eg an image) it cannot be processed as normally, 
                        // so simply open the attachment directly to read its values
                        string fileName = FindEmptyFileNameInPath(Globals.ThisAddIn.TemporaryAttachmentPath, attachment.FileName);
                        // Builds the save path from the temporary folder and the free name found
                        // above.
                        string FullFilePath = $@"{Globals.ThisAddIn.TemporaryAttachmentPath}\{fileName}";
                        // Collapses the doubled separator that appears when the folder setting
                        // already ends with a backslash, for example C:\Temp\ and a.txt give
                        // C:\Temp\\a.txt, which becomes C:\Temp\a.txt.
                        FullFilePath = FullFilePath.Replace(@"\\", @"\");
                        // The saved copy is read back and then deleted, so nothing from this route
                        // stays in the temporary folder when the read succeeds; the text from disk
                        // is not checked for the marker.
                        attachment.SaveAsFile(FullFilePath);
                        content = ReadSolrivikFileAttachmentContent(FullFilePath);
                        File.Delete(FullFilePath);
                    }
                    catch (Exception e2)
                    {
                        log.Error($"Unable to get Byte Content directly from File: {e2.Message}", e2);
                    }
                }
            }

            return content;
        }

        /// <summary>
        /// Reads the whole file into one byte array and decodes it with the shared encoding. A
        /// blank path, a missing file or any I/O error gives an empty string, and errors are only
        /// logged, so callers cannot tell a failed read from an empty file.
        /// </summary>
        public static string ReadSolrivikFileAttachmentContent(string filePath)
        {
            string content = string.Empty;
            try
            {
                if (!string.IsNullOrWhiteSpace(filePath) && File.Exists(filePath))
                {
                    byte[] bytes = null;
                    FileStream fs = new FileStream(filePath, FileMode.Open);
                    bytes = new byte[fs.Length];
                    fs.Read(bytes, 0, (int)fs.Length);
                    fs.Close();

                    // A UTF-8 byte order mark written by File.WriteAllText survives GetString as a
                    // leading U+FEFF character; the tag search works by IndexOf, so it is not
                    // affected.
                    content = METADATA_FILE_ENCODING.GetString(bytes, 0, bytes.Length);
                }
            }
            catch (Exception e)
            {
                log.Error($"Unable to get Byte Content directly from File: {e.Message}", e);
            }

            return content;
        }

        /// <summary>
        /// FileInfo.Length throws FileNotFoundException when the file does not exist, so callers
        /// must check that first.
        /// </summary>
        internal static bool IsEmpty(string filePath)
        {
            return new FileInfo(filePath).Length == 0;
        }

        /// <summary>
        /// Writes the text as bytes into the same data property that ReadAttachmentContent reads
        /// first, using the shared encoding so that the two sides agree.
        /// </summary>
        internal static void SetAttachmentContent(Attachment attachment, string content)
        {
            attachment.PropertyAccessor.SetProperty(PR_ATTACH_DATA_BIN, METADATA_FILE_ENCODING.GetBytes(content));
        }

        /// <summary>
        /// Throws ArgumentException when the tag is missing, and FormatException when the text
        /// between the markers does not match TIME_FORMAT exactly.
        /// </summary>
        internal static DateTime FindLastWriteWithSOLRIVIKFile(string solrivikFileContent)
        {
            return DateTime.ParseExact(FindMetadataTagInFile(Resources.SOLRIVIK_Placeholder_Last_Write_Tag, solrivikFileContent), TIME_FORMAT, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The text between the length markers must be a whole number; for example a tag holding
        /// 1048576 gives 1048576, while text with letters throws FormatException.
        /// </summary>
        internal static long FindFileLengthWithSOLRIVIKFile(string solrivikFileContent)
        {
            return Convert.ToInt64(FindMetadataTagInFile(Resources.SOLRIVIK_Placeholder_Length_Tag, solrivikFileContent));
        }

        /// <summary>
        /// Splits the text on newline characters and searches each line, ignoring case, for the
        /// opening marker built as Tag_Start_Open + tag + Tag_End. The value starts just after that
        /// marker and runs up to the closing marker built as Tag_Start_Close + tag + Tag_End on the
        /// same line. The loop does not stop at the first match, so the last matching line wins.
        /// With a 10-character opening marker found at index 3 and the closing marker at index 20,
        /// StartIndexTag is 13 and LengthTag is 7.
        /// </summary>
        internal static string FindMetadataTagInFile(string tag, string solrivikFileContent)
        {
            string StartOpeningTagString = Resources.Tag_Start_Open;
            string StartClosingTagString = Resources.Tag_Start_Close;
            string EndTagString = Resources.Tag_End;

            string[] sLines = solrivikFileContent.Split('\n');

            string result = null;
            foreach (string sLine in sLines)
            {
                int tagStartIndex = sLine.IndexOf(StartOpeningTagString + tag + EndTagString, StringComparison.InvariantCultureIgnoreCase);
                if (tagStartIndex >= 0)
                {
                    int StartIndexTag = tagStartIndex + (StartOpeningTagString + tag + EndTagString).Length;
                    // When the closing marker is not on the same line, IndexOf gives -1 and the
                    // length turns negative, so the Substring call below throws
                    // ArgumentOutOfRangeException.
                    int LengthTag = sLine.IndexOf(StartClosingTagString + tag + EndTagString, StringComparison.InvariantCultureIgnoreCase) - StartIndexTag;
                    result = sLine.Substring(StartIndexTag, LengthTag);
                }
            }

            if (result == null)
            {
                // The message holds the whole placeholder text, which includes the original path,
                // to help trace which attachment failed.
                throw new ArgumentException("Missing " + tag + " for [" + solrivikFileContent + "]!");
            }

            return result;
        }

        /// <summary>
        /// Returns the path exactly as GenerateAttachmentMetadataContent recorded it, directories
        /// included; callers that need only the name apply Path.GetFileName.
        /// </summary>
        internal static string FindOriginalFileWithSOLRIVIKFile(string solrivikFileContent)
        {
            return FindMetadataTagInFile(Resources.SOLRIVIK_Placeholder_Original_File_Tag, solrivikFileContent);
        }

        /// <summary>
        /// True when any non-inline by-value attachment is a placeholder whose recorded original
        /// file name equals fileName, ignoring case. Only names are compared, so C:\a\x.pdf and
        /// D:\b\X.PDF count as the same file. Every attachment from the filtered array is released
        /// whether or not it was checked.
        /// </summary>
        internal static bool FileAlreadyAttachedWithSolrivik(OutlookMailItem item, string fileName)
        {
            bool alreadyAttached = false;

            Attachments attachments = null;
            Attachment[] attachmentsArray = null;

            if (item != null)
            {
                attachments = item.Attachments;
                if ((attachments as ComObject)?.GetRaw() != null)
                {
                    attachmentsArray = GetNonInLineAttachments(attachments, item);
                }
            }

            if (attachmentsArray != null && attachmentsArray.Length > 0)
            {
                for (int i = 0; i < attachmentsArray.Length; i++)
                {
                    Attachment attachment = attachmentsArray[i];
                    // Once a match is found, the attachments that remain are only released, not
                    // read.
                    if (!alreadyAttached)
                    {
                        string solrivikFileContent = ReadAttachmentContent(attachment);
                        // Both conditions must hold: a placeholder whose text could not be read,
                        // or non-blank text on a file without the extension, is passed over.
                        if (!string.IsNullOrWhiteSpace(solrivikFileContent) && IsSolrivikTempFile(attachment.FileName))
                        {
                            string originalFilePath = FindOriginalFileWithSOLRIVIKFile(solrivikFileContent);
                            log.Debug($"FileAlreadyAttachedWithSolrivik - Got Original File Path: {originalFilePath}");
                            if (Path.GetFileName(originalFilePath).Equals(fileName, StringComparison.InvariantCultureIgnoreCase))
                            {
                                alreadyAttached = true;
                            }
                        }
                    }
                    OutlookUtils.SafelyReleaseObject(attachment);
                }
            }

            OutlookUtils.SafelyReleaseObject(attachments);

            return alreadyAttached;
        }

        /// <summary>
        /// Adds the file by value with the given display name and returns true once Add has
        /// returned; the new Attachment is released straight away because only the side effect on
        /// the item is wanted.
        /// </summary>
        public static bool AttachFile(OutlookMailItem item, string displayName, string filePath)
        {
            bool result = false;

            Attachments attachments = null;

            if (item != null)
            {
                attachments = item.Attachments;
            }

            if ((attachments as ComObject).GetRaw() != null)
            {
                OutlookUtils.SafelyReleaseObject(attachments.Add(filePath, OlAttachmentType.olByValue, 1, displayName));
                result = true;

                OutlookUtils.SafelyReleaseObject(attachments);
            }

            return result;
        }

        /// <summary>
        /// Under .NET Framework 4 and later this attribute lets the catch below also receive
        /// corrupted-state exceptions, such as access violations raised during COM calls, so one
        /// failing file is recorded instead of ending the process.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public static void CreateTemporaryTextFilesToAttach(OutlookMailItem item, string[] filesToAdd, string tempAttachmentPath)
        {
            Attachments attachments = null;
            if (item != null)
            {
                attachments = item.Attachments;
            }

            // Nothing is done, and no message is shown, when the item has no live attachments
            // collection or the list of files is null or empty.
            if ((attachments as ComObject)?.GetRaw() != null && filesToAdd != null && filesToAdd.Length > 0)
            {
                List<string> alreadyAttachedFiles = new List<string>();
                List<string> failedFiles = new List<string>();

                // Files are handled one at a time, so a later file sees the placeholders added for
                // earlier ones; a path listed twice is attached once and then reported as already
                // attached.
                foreach (string originalPath in filesToAdd)
                {
                    string fileName = Path.GetFileName(originalPath);

                    try
                    {
                        // The check and the attach run together inside ExecutionUtils.RetryAction,
                        // called with the message and numbers shown; an exception that escapes it
                        // is turned into an entry in failedFiles.
                        ExecutionUtils.RetryAction(
                            () =>
                            {
                                if (FileAlreadyAttachedWithSolrivik(item, fileName))
                                {
                                    alreadyAttachedFiles.Add(originalPath);
                                }
                                else
                                {
                                    fileName = Path.GetFileName(originalPath);
                                    // Picks a free name in the temporary folder. For report.pdf
                                    // the name report.pdf.solrivik splits into report.pdf plus
                                    // .solrivik, and if that file exists the result is report.pdf
                                    // (1).solrivik, which still ends in the placeholder extension.
                                    string temporaryAttachFilePath = FindEmptyFilePath(tempAttachmentPath, $"{fileName}{SOLRIVIK_EXTENSION}");
                                    // FileInfo.Length throws FileNotFoundException for a missing
                                    // source file, so a path that no longer exists fails here and
                                    // is reported through failedFiles.
                                    string solrivikTempFileContent = GenerateAttachmentMetadataContent(originalPath);

                                    File.WriteAllText(temporaryAttachFilePath, solrivikTempFileContent, METADATA_FILE_ENCODING);
                                    Attachment attachment = attachments.Add(temporaryAttachFilePath);
                                    // The item is saved after each added placeholder, before the
                                    // temporary file is deleted.
                                    item.Save(true);

                                    // The temporary file can be deleted once it is attached,
                                    // because attaching by value stores its bytes in the item.
                                    File.Delete(temporaryAttachFilePath);

                                    OutlookUtils.SafelyReleaseObject(attachment);
                                }
                            },
                            "Error Attaching files.", 100, 3);
                    }
                    catch (Exception addException)
                    {
                        // Each entry keeps the path and the exception message, and both go into
                        // the message shown below.
                        failedFiles.Add($"{originalPath} ({addException.Message})");
                    }
                }

                if (alreadyAttachedFiles.Any())
                {
                    // Send an individual message about these files
                    string filesString = string.Join(Environment.NewLine, alreadyAttachedFiles.ToArray());
                    // string.Format gets the line break as argument 0 and the joined path list as
                    // argument 1, so the resource text decides where each appears.
                    MessageBox.Show(string.Format(SOLRIVIKStrings.Error_FilesAlreadyAttached, Environment.NewLine, filesString), SOLRIVIKStrings.Error_FilesAlreadyAttachedCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }

                if (failedFiles.Any())
                {
                    // Send an individual message about these files
                    string filesString = string.Join(Environment.NewLine, failedFiles.ToArray());
                    MessageBox.Show(string.Format(SOLRIVIKStrings.Error_FilesFailed, Environment.NewLine, filesString), SOLRIVIKStrings.Error_FilesFailedCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }

            // Runs on every path, including when nothing was attached.
            OutlookUtils.SafelyReleaseObject(attachments);
        }

        /// <summary>
        /// Builds placeholder text from the resource intro text followed by three lines, one per
        /// tag: original path, last-write time and length in bytes. Each tag sits on its own line,
        /// split by newline characters, because FindMetadataTagInFile looks for both markers of a
        /// tag within one line. A missing file makes FileInfo.Length throw FileNotFoundException.
        /// </summary>
        internal static string GenerateAttachmentMetadataContent(string originalPath)
        {
            FileInfo finfo = new FileInfo(originalPath);
            string AttachTextString = SOLRIVIKStrings.SolrivikAttachTextString;

            string StartOpeningTagString = Resources.Tag_Start_Open;
            string StartClosingTagString = Resources.Tag_Start_Close;
            string EndTagString = Resources.Tag_End;

            AttachTextString = AttachTextString + "\n\n\n" + StartOpeningTagString + Resources.SOLRIVIK_Placeholder_Original_File_Tag + EndTagString + originalPath + StartClosingTagString + Resources.SOLRIVIK_Placeholder_Original_File_Tag + EndTagString;
            // The time is written with TIME_FORMAT and the invariant culture so that
            // FindLastWriteWithSOLRIVIKFile can parse it with ParseExact whatever the user's
            // locale is. Seconds are the finest unit kept, for example 2021-03-04 05:06:07.
            AttachTextString = AttachTextString + "\n" + StartOpeningTagString + Resources.SOLRIVIK_Placeholder_Last_Write_Tag + EndTagString + finfo.LastWriteTime.ToString(TIME_FORMAT, System.Globalization.CultureInfo.InvariantCulture) + StartClosingTagString + Resources.SOLRIVIK_Placeholder_Last_Write_Tag + EndTagString;
            // The length is the byte count of the source at the moment of writing; readers use it
            // in place of the attachment's own size, which is only the size of this text.
            AttachTextString = AttachTextString + "\n" + StartOpeningTagString + Resources.SOLRIVIK_Placeholder_Length_Tag + EndTagString + finfo.Length.ToString() + StartClosingTagString + Resources.SOLRIVIK_Placeholder_Length_Tag + EndTagString;

            return AttachTextString;
        }

        /// <summary>
        /// True when at least one by-value attachment that is not inline exists; placeholders
        /// count, since IsInlineAttachment never treats them as inline. Each attachment in the
        /// filtered array is released before returning.
        /// </summary>
        public static bool HasAttachement(OutlookMailItem currentItem)
        {
            bool HasAtt = false;

            Attachments attachments = null;
            if (currentItem != null)
            {
                attachments = currentItem.Attachments;
            }

            if ((attachments as ComObject)?.GetRaw() != null)
            {
                Attachment[] attachmentsArray = attachments != null ? GetNonInLineAttachments(attachments, currentItem) : null;

                if (attachmentsArray != null && attachmentsArray.Length > 0)
                {
                    HasAtt = true;

                    for (int i = 0; i < attachmentsArray.Length; i++)
                    {
                        OutlookUtils.SafelyReleaseObject(attachmentsArray[i]);
                    }
                }

                OutlookUtils.SafelyReleaseObject(attachments);
            }

            return HasAtt;
        }

        /// <summary>
        /// True when any non-inline by-value attachment has the placeholder extension; the loop
        /// does not stop at a match, so every attachment in the array is released.
        /// </summary>
        public static bool HasSOLRIVIKAttachement(OutlookMailItem currentItem)
        {
            bool HasSolrivikAtt = false;

            Attachments attachments = null;
            if (currentItem != null)
            {
                attachments = currentItem.Attachments;
            }

            if ((attachments as ComObject)?.GetRaw() != null)
            {
                Attachment[] attachmentsArray = attachments != null ? GetNonInLineAttachments(attachments, currentItem) : null;

                if (attachmentsArray != null && attachmentsArray.Length > 0)
                {

                    for (int i = 0; i < attachmentsArray.Length; i++)
                    {
                        Attachment attachment = attachmentsArray[i];
                        if (IsSolrivikTempFile(attachment.FileName))
                        {
                            HasSolrivikAtt = true;
                        }
                        OutlookUtils.SafelyReleaseObject(attachment);
                    }
                }

                OutlookUtils.SafelyReleaseObject(attachments);
            }

            return HasSolrivikAtt;
        }

        /// <summary>
        /// Collects attachments that are Outlook items attached as embedded items and are not
        /// inline. Rejected ones are released here, and the ones returned belong to the caller.
        /// </summary>
        public static Attachment[] GetEmbeddedAttachments(Attachments attachments, OutlookMailItem mailItem)
        {
            log.Debug("GetEmbeddedAttachments - Getting Embedded Outlook Attachments...");
            List<Attachment> validattachments = new List<Attachment>();
            if ((attachments as ComObject)?.GetRaw() != null && attachments.Count > 0)
            {
                // The COM collection is indexed from 1, and Count is read again on each pass.
                for (int n = 1; n <= attachments.Count; n++)
                {
                    Attachment attachment = attachments[n];
                    if (attachment.Type == OlAttachmentType.olEmbeddeditem && !IsInlineAttachment(attachment, mailItem))
                    {
                        validattachments.Add(attachment);
                        log.Debug($"GetEmbeddedAttachments - Found Embedded Outlook Attachment: {attachment.DisplayName}");
                    }
                    else
                    {
                        log.Debug($"GetEmbeddedAttachments - Rejected Outlook Attachment: {attachment.DisplayName} as it is not Embedded or is Inline.");
                        OutlookUtils.SafelyReleaseObject(attachment);
                    }
                }
            }
            else
            {
                log.Debug($"GetEmbeddedAttachments - No Outlook Attachments found!");
            }

            return validattachments.ToArray();
        }

        /// <summary>
        /// Collects the attachments that IsInlineAttachment accepts, releasing the rest; the caller
        /// owns and must release what is returned.
        /// </summary>
        public static List<Attachment> GetInLineAttachments(Attachments attachments, OutlookMailItem mailItem)
        {
            List<Attachment> validattachments = new List<Attachment>();
            log.Debug("GetInLineAttachments - Getting In-line Attachments...");
            if ((attachments as ComObject)?.GetRaw() != null && attachments.Count > 0)
            {
                for (int n = 1; n <= attachments.Count; n++)
                {
                    Attachment attachment = attachments[n];
                    if (IsInlineAttachment(attachment, mailItem))
                    {
                        validattachments.Add(attachment);
                        log.Debug($"GetInLineAttachments - Found In-line Attachment: {attachment.DisplayName}");
                    }
                    else
                    {
                        log.Debug($"GetInLineAttachments - Rejected non In-line Attachment: {attachment.DisplayName} Attachment is not In-line");
                        OutlookUtils.SafelyReleaseObject(attachment);
                    }
                }
            }
            else
            {
                log.Debug($"GetInLineAttachments - No Attachments found!");
            }
            log.Debug("GetInLineAttachments - Getting In-line Attachments complete.");

            return validattachments;
        }

        /// <summary>
        /// Keeps attachments that IsValidAttachment accepts, that is by-value and not inline, and
        /// releases the rest; the returned attachments belong to the caller.
        /// </summary>
        public static Attachment[] GetNonInLineAttachments(Attachments attachments, OutlookMailItem mailItem)
        {
            List<Attachment> validattachments = new List<Attachment>();
            log.Debug("GetAttachments - Getting Outlook Attachments...");
            if ((attachments as ComObject)?.GetRaw() != null && attachments.Count > 0)
            {
                for (int n = 1; n <= attachments.Count; n++)
                {
                    Attachment attachment = attachments[n];
                    if (IsValidAttachment(attachment, mailItem))
                    {
                        validattachments.Add(attachment);
                        log.Debug($"GetAttachments - Found Non inline Outlook Attachment: {attachment.DisplayName}");
                    }
                    else
                    {
                        log.Debug($"GetAttachments - Rejected Invalid Outlook Attachment: {attachment.DisplayName} Attachment is wrong type, inline or too small");
                        OutlookUtils.SafelyReleaseObject(attachment);
                    }
                }
            }
            else
            {
                log.Debug($"GetAttachments - No Outlook Attachments found!");
            }
            log.Debug("GetAttachments - Getting Outlook Attachments complete.");

            return validattachments.ToArray();
        }

        /// <summary>
        /// Replaces each embedded Outlook item with a placeholder. The item is saved to the
        /// temporary folder under its file name, the placeholder text is built from that saved
        /// copy, the original is removed, and the placeholder is written, attached and deleted. The
        /// recorded path, time and length are those of the saved copy, which stays on disk. One try
        /// block covers the whole loop, so an exception stops the remaining conversions while the
        /// finished ones stay in place.
        /// </summary>
        public static void ConvertOlEmbeddedAttachmentsToSOLRIVIKAttachments(Attachments attachments, OutlookMailItem mailItem)
        {
            using(new ExecutionTimeLogger("", "ConvertOlEmbeddedAttachmentsToSOLRIVIKAttachments"))
            {
                try
                {
                    log.Debug("ConvertOlEmbeddedAttachmentsToSOLRIVIKAttachments - Converting OlEmbedded Attachments To SOLRIVIK Attachments...");
                    // Get Attachemnts
                    Attachment[] embeddedAttachments = GetEmbeddedAttachments(attachments, mailItem);
                    if (embeddedAttachments != null && embeddedAttachments.Length > 0)
                    {
                        for (int i = 0; i < embeddedAttachments.Length; i++)
                        {
                            Attachment attachment = embeddedAttachments[i];
                            // Save attachment to disk
                            string temporaryAttachFilePath = Path.Combine(Globals.ThisAddIn.TemporaryAttachmentPath, attachment.FileName);
                            attachment.SaveAsFile(temporaryAttachFilePath);
                            log.Debug($"ConvertOlEmbeddedAttachmentsToSOLRIVIKAttachments - Saved Embedded Attachment {attachment.DisplayName} as: {temporaryAttachFilePath}");

                            // Process attachment
                            string fileName = System.IO.Path.GetFileName(attachment.FileName);
                            string solrivikPath = FindEmptyFilePath(Globals.ThisAddIn.TemporaryAttachmentPath, $"{fileName}{SOLRIVIK_EXTENSION}");
                            // The metadata comes from the copy just saved, so the last-write time
                            // is when this method saved it, not a time taken from the original
                            // item.
                            string solrivikTempFileContent = GenerateAttachmentMetadataContent(temporaryAttachFilePath);

                            // Now delete the attachment first so that it does not find the original OL attachment by name when it
                            // looks for files beginning with the same name
                            attachments.Remove(attachment.Index);
                            log.Debug($"ConvertOlEmbeddedAttachmentsToSOLRIVIKAttachments - Removed Embedded Attachment {attachment.DisplayName}");

                            // Write the .SOLRIVIK
                            File.WriteAllText(solrivikPath, solrivikTempFileContent, METADATA_FILE_ENCODING);
                            log.Debug($"ConvertOlEmbeddedAttachmentsToSOLRIVIKAttachments - Wrote Temp SOLRIVIK File for Attachment {attachment.DisplayName} to path {solrivikPath}");

                            // Add the .SOLRIVIK        
                            // When adding the file, it must have the correct extension type
                            attachments.Add(solrivikPath);
                            log.Debug($"ConvertOlEmbeddedAttachmentsToSOLRIVIKAttachments - Add Attachment {solrivikPath} to Outlook Attachments");
                            // Delete the temporary .SOLRIVIK, will leave the OL Attachment with its correct name
                            File.Delete(solrivikPath);
                            log.Debug($"ConvertOlEmbeddedAttachmentsToSOLRIVIKAttachments - Deleted Temp SOLRIVIK File {solrivikPath}");

                            OutlookUtils.SafelyReleaseObject(attachment);
                        }
                    }
                }
                catch (Exception e)
                {
                    log.Error($"ConvertOlEmbeddedAttachmentsToSOLRIVIKAttachments - Error handling Embedded Attachments: '{e.Message}'", e);
                }
                log.Debug("ConvertOlEmbeddedAttachmentsToSOLRIVIKAttachments - ConvertOlEmbedded Attachments To SOLRIVIK Attachments Complete.");
            }
            
        }

        /// <summary>
        /// Does the same conversion as ConvertOlEmbeddedAttachmentsToSOLRIVIKAttachments for
        /// attachments that IsInlineAttachment treats as inline images. The saved copy stays in the
        /// temporary folder as the file the placeholder records, and an exception ends the loop,
        /// with earlier conversions kept.
        /// </summary>
        public static void ConvertInLineImagesToSOLRIVIKAttachments(Attachments attachments, OutlookMailItem mailItem)
        {
            using(new ExecutionTimeLogger("", "ConvertInLineImagesToSOLRIVIKAttachments"))
            {
                try
                {
                    log.Debug("ConvertInLineImagesToSOLRIVIKAttachments - Converting Inline images To SOLRIVIK Attachments...");
                    List<Attachment> inlineAttachments = GetInLineAttachments(attachments, mailItem);
                    if (inlineAttachments != null && inlineAttachments.Count > 0)
                    {
                        for (int i = 0; i < inlineAttachments.Count; i++)
                        {
                            Attachment attachment = inlineAttachments[i];
                            // Save attachment to disk
                            string temporaryAttachFilePath = Path.Combine(Globals.ThisAddIn.TemporaryAttachmentPath, attachment.FileName);
                            attachment.SaveAsFile(temporaryAttachFilePath);
                            log.Debug($"ConvertInLineImagesToSOLRIVIKAttachments - Saved inline Attachment {attachment.DisplayName} as: {temporaryAttachFilePath}");

                            // Process attachment
                            string fileName = System.IO.Path.GetFileName(attachment.FileName);
                            string solrivikPath = FindEmptyFilePath(Globals.ThisAddIn.TemporaryAttachmentPath, $"{fileName}{SOLRIVIK_EXTENSION}");
                            string solrivikTempFileContent = GenerateAttachmentMetadataContent(temporaryAttachFilePath);

                            // Now delete the attachment first so that it does not find the original OL attachment by name when it
                            // looks for files beginning with the same name
                            attachments.Remove(attachment.Index);
                            log.Debug($"ConvertInLineImagesToSOLRIVIKAttachments - Removed inline Attachment {attachment.DisplayName}");

                            // Write the .SOLRIVIK
                            File.WriteAllText(solrivikPath, solrivikTempFileContent, METADATA_FILE_ENCODING);
                            log.Debug($"ConvertInLineImagesToSOLRIVIKAttachments - Wrote Temp SOLRIVIK File for Attachment {attachment.DisplayName} to path {solrivikPath}");

                            // Add the .SOLRIVIK                
                            // When adding the file, it must have the correct extension type
                            OutlookUtils.SafelyReleaseObject(attachments.Add(solrivikPath));
                            log.Debug($"ConvertInLineImagesToSOLRIVIKAttachments - Add Attachment {solrivikPath} to Outlook Attachments");
                            // Delete the temporary .SOLRIVIK, will leave the OL Attachment with its correct name
                            File.Delete(solrivikPath);
                            log.Debug($"ConvertInLineImagesToSOLRIVIKAttachments - Deleted Temp SOLRIVIK File {solrivikPath}");

                            OutlookUtils.SafelyReleaseObject(attachment);
                        }
                    }
                }
                catch (Exception e)
                {
                    log.Error($"ConvertInLineImagesToSOLRIVIKAttachments - Error handling Inline Attachments: '{e.Message}'", e);
                }

                log.Debug("ConvertInLineImagesToSOLRIVIKAttachments - Converting Inline images To SOLRIVIK Attachments Complete.");
            }
        }

        /// <summary>
        /// Gives the same answer as IsSolrivikAttachment for every name, since a name ending with
        /// the extension is never blank; this version also writes a debug line on each call.
        /// </summary>
        public static bool IsSolrivikTempFile(string fileName)
        {
            bool isSolrivikFile = !string.IsNullOrWhiteSpace(fileName) && 
                (fileName.EndsWith(SOLRIVIK_EXTENSION, StringComparison.InvariantCultureIgnoreCase));

            log.Debug("IsSolrivikTempFile - File name: " + fileName + " is Solrivik File: " + isSolrivikFile.ToString());

            return isSolrivikFile;
        }

        /// <summary>
        /// An attachment is valid only when it is attached by value and is not inline; the inline
        /// check is skipped for other types, which saves its property reads.
        /// </summary>
        public static bool IsValidAttachment(Attachment attachment, OutlookMailItem mailItem)
        {
            bool IsValid = true;
            log.Debug($"IsValidAttachment - Attachment Type is: {Enum.GetName(typeof(OlAttachmentType), attachment.Type)}");
            if (attachment.Type != OlAttachmentType.olByValue)
            {
                log.Debug($"IsValidAttachment - Rejected Invalid Outlook Attachment: {attachment.DisplayName} Outlook Attachment is not olByValue!");
                IsValid = false;
            }

            if (IsValid && IsInlineAttachment(attachment, mailItem))
            {
                log.Debug($"IsValidAttachment - Rejected Invalid Outlook Attachment: {attachment.DisplayName} Outlook Attachment is Inline!");
                IsValid = false;
            }

            return IsValid;
        }

        /// <summary>
        /// Lowercases the extension before the lookup, so photo.JPG gives .jpg and counts as an
        /// image; a name without an extension gives an empty string, which is not in the list, and
        /// a null name throws on ToLowerInvariant.
        /// </summary>
        public static bool IsFileAnImage(string fileName)
        {
            bool isImage = false;

            if (ImageExtensions.Contains(Path.GetExtension(fileName).ToLowerInvariant()))
            {
                isImage = true;
            }

            return isImage;
        }

        /// <summary>
        /// A placeholder is never inline. Any other attachment is inline only when
        /// IsAttachmentEmbedded agrees, its name has an image extension, and its content ID is
        /// non-blank and appears in the HTML body. Any error while checking is logged and treated
        /// as not inline, and the property accessor is released in every case.
        /// </summary>
        public static bool IsInlineAttachment(Attachment attachment, OutlookMailItem mailItem)
        {
            bool IsInline = false;
            if ((attachment as ComObject)?.GetRaw() != null)
            {
                string fileName = attachment.FileName;

                // Check if its an SOLRIVIK
                if(IsSolrivikAttachment(fileName))
                {
                    // SOLRIVIK Attachments are not inline
                    return false;
                }

                // If it has content ID it is an Embedded Image
                PropertyAccessor propertyAccessor = attachment.PropertyAccessor;
                if ((propertyAccessor as ComObject)?.GetRaw() != null)
                {
                    try
                    {
                        // The content ID is read here as well because the HTML search below needs
                        // its value; if this read throws, the catch leaves the result false.
                        string content_id = propertyAccessor.GetProperty(PR_ATTACH_CONTENT_ID);
                        if (IsAttachmentEmbedded(propertyAccessor))
                        {
                            if(IsFileAnImage(fileName))
                            {
                                log.Debug($"IsInlineAttachment - File {fileName} is Image.");
                                // Contains is an ordinal, case-sensitive search for the whole
                                // content ID anywhere in the HTML; with no mail item the image is
                                // never inline.
                                if (!string.IsNullOrWhiteSpace(content_id) && mailItem != null && mailItem.HTMLBody.Contains(content_id))
                                {
                                    IsInline = true;
                                    log.Debug($"IsInlineAttachment - Image {fileName} is in HTML so is \'In line\'");
                                }
                                else
                                {
                                    log.Debug($"IsInlineAttachment - Image {fileName} is not in HTML so is NOT \'In line\'");
                                }
                            }
                            else
                            {
                                log.Debug($"IsInlineAttachment - File {fileName} is Hidden but NOT an Image, so is NOT \'In Line\'");
                            }
                        }
                    }
                    catch(Exception ex)
                    {
                        log.Error($"IsInlineAttachment - Error checking Attachment Properties: {ex.Message}", ex);
                    }
                    finally
                    {
                        // IsAttachmentEmbedded does not release the accessor it is given, so this
                        // single release covers both uses.
                        OutlookUtils.SafelyReleaseObject(propertyAccessor);
                    }
                }
            }

            return IsInline;
        }

        /// <summary>
        /// Treats an attachment as likely embedded when it has a non-blank content ID, and
        /// otherwise when its hidden property is true. The first try reads four properties only to
        /// log them; the content ID is read first, so a later failing read, such as a null
        /// location, still leaves its value for the decision. A failing content-ID read leaves it
        /// empty, and the hidden check decides.
        /// </summary>
        public static bool IsAttachmentEmbedded(PropertyAccessor propertyAccessor)
        {
            bool IsLikelyEmbedded = false;
            if ((propertyAccessor as ComObject)?.GetRaw() != null)
            {
                string contentId = string.Empty;
                try
                {
                    contentId = propertyAccessor.GetProperty(PR_ATTACH_CONTENT_ID);
                    string contentLocation = propertyAccessor.GetProperty(PR_ATTACH_CONTENT_LOCATION);
                    long    flags = propertyAccessor.GetProperty(PR_ATTACH_FLAGS);  //https://msdn.microsoft.com/EN-Us/library/office/cc815472.aspx
                    int method = propertyAccessor.GetProperty(PR_ATTACH_METHOD);    //https://msdn.microsoft.com/en-us/library/office/cc765899.aspx
                    log.Debug($"IsAttachmentEmbedded - Attachment Content ID: {contentId.ToString()}");
                    log.Debug($"IsAttachmentEmbedded - Attachment Content Location: {contentLocation.ToString()}");
                    log.Debug($"IsAttachmentEmbedded - Attachment Flags: {flags.ToString()}");
                    log.Debug($"IsAttachmentEmbedded - Attachment Method: {method.ToString()}");
                }
                catch (Exception ex)
                {
                    log.Error($"IsAttachmentEmbedded - Error during Attachment Property Loggging: {ex.Message}", ex);
                }

                if (!string.IsNullOrWhiteSpace(contentId))
                {
                    IsLikelyEmbedded = true;
                    log.Debug($"IsAttachmentEmbedded - Attachment has Content ID: {contentId} so MIGHT be Embedded");
                }
                else
                {
                    // Check if Attachment hidden
                    try
                    {
                        // The property value comes back untyped and is converted to bool on
                        // assignment; if the read fails with COMException the result stays false,
                        // while other exception types reach the caller.
                        IsLikelyEmbedded = propertyAccessor.GetProperty(PR_ATTACHMENT_HIDDEN);
                        log.Debug($"IsAttachmentEmbedded - Attachment is {(IsLikelyEmbedded ? "Hidden from list of Attachments, so MIGHT be Embedded" : "Visible in list of Attachments without Content ID, so is NOT Embedded")}");
                    }
                    catch (COMException e)
                    {
                        // Sometimes crashes out in Outlook 2013 if the hidden param is not there
                        log.Error("IsAttachmentEmbedded - Error during get of PR_ATTACHMENT_HIDDEN property, Assuming is Visible in list of Attachments without Content ID, so is NOT Embedded", e);
                    }
                }
            }
            return IsLikelyEmbedded;
        }

        /// <summary>
        /// Same test as IsSolrivikTempFile without the debug line; IsInlineAttachment uses it on
        /// every attachment.
        /// </summary>
        public static bool IsSolrivikAttachment(string fileName)
        {
            bool isSolrivikFile = false;
            if (!string.IsNullOrEmpty(fileName) && fileName.EndsWith(SOLRIVIK_EXTENSION, StringComparison.InvariantCultureIgnoreCase))
            {
                isSolrivikFile = true;
            }

            return isSolrivikFile;
        }

        /// <summary>
        /// Checks only existing files, with no names to avoid, and returns a full path built with a
        /// backslash separator.
        /// </summary>
        public static string FindEmptyFilePath(string path, string fileName)
        {
            return FindEmptyFilePath(path, fileName, null);
        }

        /// <summary>
        /// String.Replace is case-sensitive and removes every occurrence, so a.pdf.solrivik gives
        /// a.pdf.
        /// </summary>
        public static string RemoveSOLRIVIKFileExtension(string fileName)
        {
            return fileName.Replace(SOLRIVIK_EXTENSION, "");
        }

        /// <summary>
        /// Creates the folder, and any missing parent folders, when it is absent; an exception from
        /// CreateDirectory, for example on access denial, reaches the caller.
        /// </summary>
        public static bool CheckAttachmentPath(string temporaryAttachmentPath)
        {
            bool result = false;
            if (!Directory.Exists(temporaryAttachmentPath))
            {
                if (Directory.CreateDirectory(temporaryAttachmentPath) != null)
                {
                    result = true;
                }
            }
            else
            {
                result = true;
            }
            log.Debug("CheckAttachmentPath completed with result: " + result.ToString());
            return result;
        }

        /// <summary>
        /// Tries sources in a fixed order: for a placeholder, the recorded original length, because
        /// Size would only measure the placeholder text; then Size when positive; then the file at
        /// PathName; last, saving a copy to disk and measuring it. If no source applies, or there
        /// is no live COM object, the result is 0, and any failure is rethrown as
        /// ArgumentNullException naming the attachment.
        /// </summary>
        public static long GetAttachmentSizeBytes(Attachment attachment, string temporaryAttachmentPath)
        {
            long size = 0;

            if ((attachment as ComObject)?.GetRaw() != null)
            {
                try
                {
                    if(IsSolrivikTempFile(attachment.FileName))
                    {
                        size = GetOriginalAttachSizeFromSolrivikFile(attachment);
                        log.Debug("Got attachment size for " + attachment.DisplayName + " from .SOLRIVIK File.");
                    }
                    else if (attachment.Size > 0)
                    {
                        size = attachment.Size;
                        log.Debug("Got attachment size for " + attachment.DisplayName + " from Size Parameter.");
                    }
                    else if(!string.IsNullOrWhiteSpace(attachment.PathName) && File.Exists(attachment.PathName))
                    {
                        FileInfo finfo = new FileInfo(attachment.PathName);
                        size = finfo.Length;

                        log.Debug("Got attachment size for " + attachment.DisplayName + " from PathName Parameter.");
                    }
                    else if(!string.IsNullOrWhiteSpace(temporaryAttachmentPath) && CheckAttachmentPath(temporaryAttachmentPath))
                    {
                        log.Debug($"Getting attachment size for {attachment.DisplayName} from Saving File...");
                        // A random name with a .tmp ending cannot match an attachment name, and
                        // the copy is deleted right after FileInfo reads its length.
                        string tempFilePath = Path.Combine(Globals.ThisAddIn.TemporaryAttachmentPath, Path.GetRandomFileName() + ".tmp");
                        log.Debug($"Saving attachment {attachment.DisplayName} to disk to measure its size as {tempFilePath}");
                        attachment.SaveAsFile(tempFilePath);
                        FileInfo finfo = new FileInfo(tempFilePath);
                        size = finfo.Length;
                        log.Debug($"Deleting attachment {tempFilePath} from disk after size measure.");
                        File.Delete(tempFilePath);
                    }
                   
                    log.Debug("Attachment " + attachment.DisplayName + " is: " + size.ToString() + " bytes");
                }
                catch (Exception e)
                {
                    throw new ArgumentNullException(string.Format("Error getting attachment size for file: " + attachment.DisplayName, e.Message));
                }
            }

            return size;
        }

        /// <summary>
        /// Pairs each path's file name, without the placeholder extension, with its size, so
        /// C:\t\a.pdf.solrivik gives the key a.pdf with the recorded original length. Missing files
        /// give 0, and a list keeps duplicate names.
        /// </summary>
        public static List<KeyValuePair<string, long>> GetAttachmentSizesBytes(List<string> uploadedAttachmentPaths)
        {
            List<KeyValuePair<string, long>> attSizes = new List<KeyValuePair<string, long>>();

            if (uploadedAttachmentPaths != null && uploadedAttachmentPaths.Count > 0)
            {
                foreach (string attPath in uploadedAttachmentPaths)
                {
                    long size = GetAttachmentSizeBytes(attPath);

                    attSizes.Add(new KeyValuePair<string, long>(RemoveSOLRIVIKFileExtension(Path.GetFileName(attPath)), size));
                }
            }

            return attSizes;
        }

        /// <summary>
        /// Same order as the Attachment overload for files already on disk: a placeholder gives its
        /// recorded length, and any other file gives its size on disk. A blank or missing path
        /// gives 0.
        /// </summary>
        public static long GetAttachmentSizeBytes(string filePath)
        {
            long size = 0;

            try
            {
                if (!string.IsNullOrWhiteSpace(filePath) && File.Exists(filePath))
                {
                    if(IsSolrivikTempFile(filePath))
                    {
                        size = GetOriginalAttachSizeFromSolrivikFile(filePath);
                        log.Debug("Got attachment size for " + filePath + " from .SOLRIVIK File.");
                    }
                    else
                    {
                        FileInfo finfo = new FileInfo(filePath);
                        size = finfo.Length;

                        log.Debug("Got attachment size for " + filePath + " from Path.");
                    }

                    log.Debug("Attachment " + filePath + " is: " + size.ToString() + " bytes");
                }
            }
            catch (Exception e)
            {
                throw new ArgumentNullException(string.Format("Error getting attachment size for file: " + filePath, e.Message));
            }

            return size;
        }

        /// <summary>
        /// ReadAttachmentContent returns an empty string on failure, so a placeholder that cannot
        /// be read ends up as a missing-tag ArgumentException, which is wrapped here in a
        /// FileLoadException.
        /// </summary>
        public static long GetOriginalAttachSizeFromSolrivikFile(Attachment attachment)
        {
            try
            {
                return FindFileLengthWithSOLRIVIKFile(ReadAttachmentContent(attachment));
            }
            catch (Exception e)
            {
                throw new FileLoadException(string.Format("Error getting attachment size from solrivik file: '{0}'", e.Message));
            }
        }
        /// <summary>
        /// The disk version: a placeholder file that cannot be read gives empty text, the tag
        /// search throws, and this wraps the failure in a FileLoadException.
        /// </summary>
        public static long GetOriginalAttachSizeFromSolrivikFile(string filePath)
        {
            try
            {
                return FindFileLengthWithSOLRIVIKFile(ReadSolrivikFileAttachmentContent(filePath));
            }
            catch (Exception e)
            {
                throw new FileLoadException(string.Format("Error getting attachment size from solrivik file: '{0}'", e.Message));
            }
        }

        /// <summary>
        /// Opens the file for reading and hands the stream to SolrivikStream, which then owns it
        /// and must close it. Returns null if the file does not exist.
        /// </summary>
        public static QuadaRio.Models.DataTypes.SolrivikStream CreateSolrivikStream(string filePath, bool encrypted, int segmentSizeBytes)
        {
            QuadaRio.Models.DataTypes.SolrivikStream solrivikStream = null;

            if(File.Exists(filePath))
            {                
                FileInfo finfo = new FileInfo(filePath);
                FileStream attachStream = new FileStream(finfo.FullName, FileMode.Open, FileAccess.Read);
                solrivikStream = new QuadaRio.Models.DataTypes.SolrivikStream(finfo.Name, finfo.FullName, finfo.Length, finfo.LastWriteTime, encrypted, attachStream, segmentSizeBytes);                
            }

            return solrivikStream;
        }

        /// <summary>
        /// Paths whose file does not exist are skipped without notice, so the result can be shorter
        /// than the input and its positions need not match the input positions.
        /// </summary>
        public static QuadaRio.Models.DataTypes.SolrivikStream[] GetSolrivikStreams(string[] attachmentPaths, bool encrypted, int segmentSizeBytes)
        {
            List<QuadaRio.Models.DataTypes.SolrivikStream> attachStreams = new List<QuadaRio.Models.DataTypes.SolrivikStream>();
            if (attachmentPaths != null && attachmentPaths.Length > 0)
            {
                foreach (string attachPath in attachmentPaths)
                {
                    QuadaRio.Models.DataTypes.SolrivikStream attachStream = CreateSolrivikStream(attachPath, encrypted, segmentSizeBytes);
                    if(attachStream != null)
                    {
                        attachStreams.Add(attachStream);
                    }
                }
            }

            return attachStreams.ToArray();
        }

        /// <summary>
        /// Walks every attachment, not only by-value ones, and lists a name for each one that is
        /// not inline and has a non-blank name; placeholders are listed under the original file
        /// name they record. Each attachment and then the collection are released.
        /// </summary>
        public static List<string> GetAttachmentFileNames(OutlookMailItem mailItem)
        {
            Attachments attachments = null;
            List<string> attachmentFileNames = new List<string>();
            if (mailItem != null)
            {
                attachments = mailItem.Attachments;
            }

            if ((attachments as ComObject)?.GetRaw() != null)
            {
                for (int n = 1; n <= attachments.Count; n++)
                {
                    Attachment attachment = attachments[n];
                    string fileName = GetAttachmentFileName(mailItem, attachment);
                    if(!string.IsNullOrWhiteSpace(fileName))
                    {
                        attachmentFileNames.Add(fileName);
                    }
                    OutlookUtils.SafelyReleaseObject(attachment);
                }

                OutlookUtils.SafelyReleaseObject(attachments);
            }

            return attachmentFileNames;
        }

        /// <summary>
        /// Empty when there is no live attachment or mail item, or when the attachment is inline. A
        /// placeholder whose text lacks the original-file tag throws ArgumentException from the tag
        /// search, and that exception reaches the caller.
        /// </summary>
        public static string GetAttachmentFileName(OutlookMailItem mailItem, Attachment attachment)
        {
            string fileName = string.Empty;
            if ((attachment as ComObject)?.GetRaw() != null && mailItem != null && !IsInlineAttachment(attachment, mailItem))
            {
                if (IsSolrivikTempFile(attachment.FileName))
                {
                    fileName = Path.GetFileName(FindOriginalFileWithSOLRIVIKFile(ReadAttachmentContent(attachment)));
                }
                else
                {
                    fileName = attachment.FileName;
                }
            }

            return fileName;
        }

        /// <summary>
        /// Maps each placeholder's original file name to the full original path it records. A
        /// second placeholder with the same name is skipped, so the first one wins, and the default
        /// comparer is case-sensitive, so A.pdf and a.pdf are both kept. The attachments are not
        /// released here.
        /// </summary>
        public static Dictionary<string, string> GetSolrivikAttachmentPaths(Attachment[] attachments)
        {
            Dictionary<string, string> validSolrivikAttachments = new Dictionary<string, string>();

            if (attachments != null && attachments.Length > 0)
            {
                for (int i = 0; i < attachments.Length; i++)
                {
                    Attachment attachment = attachments[i];
                    // Only do for SOLRIVIK Files
                    if (IsSolrivikTempFile(attachment.FileName))
                    {
                        // Read the original File Path from the .SOLRIVIK File Contents
                        string originalFilePath = FindOriginalFileWithSOLRIVIKFile(ReadAttachmentContent(attachment));

                        string fileName = Path.GetFileName(originalFilePath);
                        if (!validSolrivikAttachments.ContainsKey(fileName))
                        {
                            validSolrivikAttachments.Add(fileName, originalFilePath);
                            log.Debug($"Found SOLRIVIK Temp File Attachment: {attachment.FileName} containing file {fileName}");
                        }
                    }
                }
            }

            return validSolrivikAttachments;
        }

        /// <summary>
        /// Saves each attachment that is not a placeholder into the temporary folder and maps its
        /// saved file name to the saved path. A dictionary that is passed in is filled in place and
        /// returned, and the names already in it go to FileUtils.AutoRenameFile when the save path
        /// is chosen.
        /// </summary>
        public static Dictionary<string, string> GetOutlookAttachmentPaths(Attachment[] attachments, string temporaryAttachmentPath, Dictionary<string, string> existingAttachmentPathsDic)
        {
            if(existingAttachmentPathsDic == null)
            {
                existingAttachmentPathsDic = new Dictionary<string, string>();
            }

            if (attachments != null && attachments.Length > 0)
            {
                for (int i = 0; i < attachments.Length; i++)
                {
                    Attachment attachment = attachments[i];
                    // Only do for non SOLRIVIK Files
                    if (!IsSolrivikTempFile(attachment.FileName))
                    {
                        log.Debug($"Found Outlook Attachment: {attachment.FileName}");
                        string attachmentPath = FileUtils.AutoRenameFile(Path.Combine(temporaryAttachmentPath, attachment.FileName), existingAttachmentPathsDic.Keys.ToArray());
                        attachment.SaveAsFile(attachmentPath);
                        // Dictionary.Add throws ArgumentException if the chosen name is already a
                        // key, which would end the loop with the earlier attachments already
                        // saved.
                        existingAttachmentPathsDic.Add(Path.GetFileName(attachmentPath), attachmentPath);
                        log.Debug($"Saved Outlook Attachment As: {attachmentPath}");
                    }
                }
            }

            return existingAttachmentPathsDic;
        }

        #endregion Main Logic

        #region Private Helper Methods
        /// <summary>
        /// Splits the name at dots, treats the last part as the extension and joins the rest again,
        /// then adds " (n)" before the extension until the name is neither in avoidFileNames nor an
        /// existing file. For a.b.txt the name is a.b with .txt, then a.b (1).txt, a.b (2).txt and
        /// so on; a name with no dot gets no extension, so README becomes README (1).
        /// </summary>
        private static string FindEmptyFilePath(string path, string fileName, List<string> avoidFileNames)
        {
            if(avoidFileNames == null)
            {
                avoidFileNames = new List<string>();
            }

            string[] fileNameParts = fileName.Split(new char[] { '.' });
            StringBuilder name = new StringBuilder();

            string extension = "";

            if (fileNameParts.Length > 1)
            {
                for (int i = 0; i < (fileNameParts.Length - 1); i++)
                {
                    name.Append(fileNameParts[i]);
                    if (i < (fileNameParts.Length - 2))
                    {
                        name.Append(".");
                    }
                }

                extension = "." + fileNameParts[fileNameParts.Length - 1];
            }
            else
            {
                name.Append(fileName);
            }

            string filePath = path + "\\" + name.ToString() + extension;

            int number = 0;

            // Checks only names in the list and files on disk at this moment; nothing is reserved,
            // so the name is free only until some other writer creates it.
            while (avoidFileNames.Contains(Path.GetFileName(filePath)) || File.Exists(filePath))
            {
                number++;
                filePath = path + "\\" + name.ToString() + " (" + number.ToString() + ")" + extension;
            }
            return filePath;
        }

        /// <summary>
        /// Returns only the last backslash-separated part of the free path, so the caller gets a
        /// name such as report (1).pdf rather than a full path.
        /// </summary>
        private static string FindEmptyFileNameInPath(string path, string fileName)
        {
            string[] paths = FindEmptyFilePath(path, fileName).Split(new char[] { '\\' });
            return paths[paths.Length - 1];
        }
        #endregion Private Helper Methods
    }
}
