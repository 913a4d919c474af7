using FenteVik.Logging;
using NLog;
using QuadaRio.Models.DataTypes;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace FenteVik.Utils
{
    public static class FileUtils
    {
        private static readonly Logger log = NLogFactory.GetLogger(typeof(FileUtils));

        private const string DEFAULT_ZIP_NAME = "SOLRIVIK";

        /// <summary>
        /// Returns the path itself if neither a file of that name exists nor the name is among
        /// namesToAvoid; otherwise the first free "name (n).ext" in the same folder.
        /// </summary>
        public static string AutoRenameFile(string path, string[] namesToAvoid = null)
        {
            string folder = Path.GetDirectoryName(path) ?? string.Empty;
            string name = Path.GetFileNameWithoutExtension(path);
            string extension = Path.GetExtension(path);
            string candidate = path;
            for (int i = 1; File.Exists(candidate) || Directory.Exists(candidate)
                || (namesToAvoid != null && namesToAvoid.Contains(Path.GetFileName(candidate), StringComparer.OrdinalIgnoreCase)); i++)
            {
                candidate = Path.Combine(folder, $"{name} ({i}){extension}");
            }
            return candidate;
        }

        /// <summary>
        /// Whether a file can be created in the directory.
        /// </summary>
        public static bool CheckDirectoryAccess(string path)
        {
            try
            {
                string probe = Path.Combine(path, Guid.NewGuid().ToString("N") + ".tmp");
                File.WriteAllBytes(probe, new byte[0]);
                File.Delete(probe);
                return true;
            }
            catch (Exception e)
            {
                log.Warn("No write access to " + path + ": " + e.Message);
                return false;
            }
        }

        public static bool CreateFolder(string path)
        {
            try
            {
                Directory.CreateDirectory(path);
                return true;
            }
            catch (Exception e)
            {
                log.Error(e, "Unable to create folder " + path + ": " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Creates a new, uniquely named subfolder of path and returns it, or an empty string on
        /// failure.
        /// </summary>
        public static string CreateTemporaryFolderOnPath(string path)
        {
            string folder = Path.Combine(path, Guid.NewGuid().ToString("N"));
            return CreateFolder(folder) ? folder : string.Empty;
        }

        public static void DeleteFolder(string path)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(path) && Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }
            }
            catch (Exception e)
            {
                log.Error(e, "Unable to delete folder " + path + ": " + e.Message);
            }
        }

        /// <summary>
        /// The name of the zip holding several attachments of a mail: its subject, else its uuid,
        /// made safe as a file name.
        /// </summary>
        public static string CreateZipFileName(SolrivikMail mail)
        {
            string name = !string.IsNullOrWhiteSpace(mail?.Subject) ? mail.Subject : mail?.Uuid;
            if (!string.IsNullOrWhiteSpace(name))
            {
                char[] invalid = Path.GetInvalidFileNameChars().Concat("\\/:*?\"<>|").ToArray();
                name = new string(name.Select(c => invalid.Contains(c) || char.IsControl(c) ? '_' : c).ToArray()).Trim().TrimEnd('.');
                if (name.Length > 100)
                {
                    name = name.Substring(0, 100).Trim();
                }
            }
            return (string.IsNullOrWhiteSpace(name) ? DEFAULT_ZIP_NAME : name) + ".zip";
        }

        /// <summary>
        /// Extracts the files of the zip flat into targetFolder (renaming duplicates) and returns
        /// their paths; on failure the files extracted so far.
        /// </summary>
        public static string[] ExtractZipFiles(string targetFolder, string zipPath)
        {
            List<string> extracted = new List<string>();
            try
            {
                using (ZipArchive archive = ZipFile.OpenRead(zipPath))
                {
                    foreach (ZipArchiveEntry entry in archive.Entries)
                    {
                        string fileName = entry.FullName.Replace('\\', '/').Split('/').Last();
                        if (fileName.Trim('.').Length == 0)
                        {
                            continue;
                        }
                        string filePath = AutoRenameFile(Path.Combine(targetFolder, fileName));
                        entry.ExtractToFile(filePath);
                        extracted.Add(filePath);
                    }
                }
            }
            catch (Exception e)
            {
                log.Error(e, "Unable to extract " + zipPath + ": " + e.Message);
            }
            return extracted.ToArray();
        }

        /// <summary>
        /// The user's Downloads folder, or the documents folder if there is none.
        /// </summary>
        public static string GetDownloadFolder()
        {
            string downloads = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");
            return Directory.Exists(downloads) ? downloads : Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        }

        /// <summary>
        /// The summed size of the existing files among the paths.
        /// </summary>
        public static long GetTotalSizeForFilesBytes(string[] paths)
        {
            return paths == null ? 0 : paths.Where(File.Exists).Sum(p => new FileInfo(p).Length);
        }
    }
}
