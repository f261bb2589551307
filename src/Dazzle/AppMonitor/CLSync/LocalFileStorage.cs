/*
 * Stores text files for each user and store, plus a JSON metadata index, under a root folder, with
 * all existence checks, reads, writes and deletes going through an IFileSystem. Each operation
 * builds its path with GetCLFolderPath as root/storeId/username/key and checks that it stays under
 * the root before touching disk. The storage operations catch any exception, log it and return
 * false, null or an empty array instead. Keys whose first path segment is the keys folder are
 * encrypted with Windows DPAPI for the current user on save and decrypted on read. Metadata for
 * every key of one user in one store lives in a single file named by MetaDataKey, and each change
 * rewrites that file whole.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Dazzle.BaseClassLibrary.IO;
using Dazzle.Logger;
using Newtonsoft.Json;

namespace Dazzle.AppMonitor.CLSync
{
    public class LocalFileStorage : CLSync.IFileStorage
    {
        public string RootFolder { get; set; }

        /// <summary>
        /// Top-level folder name, compared case-insensitively, that marks a key for DPAPI
        /// protection; e.g. "keys/token" is protected, but "keys" alone or "other/keys/x" is not.
        /// </summary>
        public string KeyFolderName = "keys";
        /// <summary>
        /// File name of the metadata index inside root/storeId/username; GetAllFiles hides any
        /// entry with exactly this name.
        /// </summary>
        public string MetaDataKey = "metadata";
        /// <summary>
        /// Existence checks, reads, writes, deletes and GetFullPath go through this, while the
        /// other path strings are built with the static Path class.
        /// </summary>
        private IFileSystem fileSystem;

        public LocalFileStorage(string rootFolder)
        {
            RootFolder = rootFolder;
            fileSystem = new System.IO.Abstractions.FileSystem();
        }

        /// <summary>
        /// Accepts any IFileSystem, so the class can run against an in-memory file system instead
        /// of the disk.
        /// </summary>
        public LocalFileStorage(string rootFolder, IFileSystem fs)
        {
            RootFolder = rootFolder;
            fileSystem = fs;
        }

        public bool SaveFile(string username, string storeId, string key, string file)
        {
            // Decided from the key alone, before the path is built; e.g. key "keys/a" is
            // encrypted, while key "a" is written as given.
            bool isProtected = ShouldProtectFile(key);
            string storeUrlFilePath = GetCLFolderPath(username, storeId, key);
            try
            {
                // Both checks run before any directory is created or anything is written; a
                // failure is logged and the save returns false.
                ValidateFilePath(storeUrlFilePath);
                EnsureWithinRootFolder(storeUrlFilePath);
                if (isProtected)
                {
                    // Replaces the text with a Base64 DPAPI blob, so a later GetFile must use a
                    // key with the same prefix to decrypt it.
                    file = ProtectData(file);
                }
                // Creates the file's parent folder chain, because WriteAllText does not create
                // folders.
                CreateDirectoryIfNotExist(storeUrlFilePath);
                fileSystem.File.WriteAllText(storeUrlFilePath, file);
                return true;
            }
            catch (Exception e)
            {
                Tracer.ConnectionLeasing.Error(e, "LocalFileStorage::SaveFile failed", storeUrlFilePath);
            }
            return false;
        }

        public string GetFile(string username, string storeId, string key)
        {
            bool isProtected = ShouldProtectFile(key);
            string storeUrlFilePath = GetCLFolderPath(username, storeId, key);
            try
            {
                ValidateFilePath(storeUrlFilePath);
                EnsureWithinRootFolder(storeUrlFilePath);
                // A missing file returns null, the same value a caught failure gives, so callers
                // cannot tell the two apart.
                if (!fileSystem.File.Exists(storeUrlFilePath))
                {
                    return null;
                }
                string contents = fileSystem.File.ReadAllText(storeUrlFilePath);
                if (isProtected)
                {
                    // Throws if the text is not Base64 or was protected under another Windows
                    // account; the catch turns that into null.
                    contents = UnprotectData(contents);
                }
                return contents;
            }
            catch (Exception e)
            {
                Tracer.ConnectionLeasing.Error(e, "LocalFileStorage::GetFile failed");
            }
            return null;
        }

        public string[] GetAllFiles(string username, string storeId, string key)
        {
            string storeUrlDirectoryPath = GetCLFolderPath(username, storeId, key);
            try
            {
                ValidateFilePath(storeUrlDirectoryPath);
                EnsureWithinRootFolder(storeUrlDirectoryPath);
                // A missing folder falls through to the empty array.
                if (fileSystem.Directory.Exists(storeUrlDirectoryPath))
                {
                    IEnumerable<string> objects = fileSystem.Directory.EnumerateFileSystemEntries(storeUrlDirectoryPath);
                    // Returns the bare names of the files and subfolders one level down, without
                    // recursing, and drops the metadata index; e.g. entries a.txt, sub and
                    // metadata give [a.txt, sub].
                    return objects
                        .Select(f => Path.GetFileName(f) ?? Path.GetDirectoryName(f))
                        .Where(f => !f.Equals(MetaDataKey))
                        .ToArray();
                }
            }
            catch (Exception e)
            {
                Tracer.ConnectionLeasing.Error(e, "LocalFileStorage::GetAllFiles failed");
            }
            return new string[] { };
        }

        public bool DeleteFile(string username, string storeId, string key)
        {
            string storeUrlFilePath = GetCLFolderPath(username, storeId, key);
            try
            {
                // Deleting a file that does not exist still counts as success.
                EnsureWithinRootFolder(storeUrlFilePath);
                if (fileSystem.File.Exists(storeUrlFilePath))
                {
                    fileSystem.File.Delete(storeUrlFilePath);
                }
                return true;
            }
            catch (Exception e)
            {
                Tracer.ConnectionLeasing.Error(e, "LocalFileStorage::DeleteFile failed");
            }
            return false;
        }

        public bool DeleteFolder(string username, string storeId, string key)
        {
            string storeUrlDirectoryPath = GetCLFolderPath(username, storeId, key);
            try
            {
                EnsureWithinRootFolder(storeUrlDirectoryPath);
                if (fileSystem.Directory.Exists(storeUrlDirectoryPath))
                {
                    // Recursive, so everything under root/storeId/username/key is removed.
                    fileSystem.Directory.Delete(storeUrlDirectoryPath, true);
                }
                return true;
            }
            catch (Exception e)
            {
                Tracer.ConnectionLeasing.Error(e, "LocalFileStorage::DeleteFolder failed");
            }
            return false;
        }

        public GetMetadataReplyV1 GetMetadata(string username, string storeId, string key)
        {
            // The key is not part of the path: every key of this user and store shares one JSON
            // file that maps each key to its metadata.
            string metaDataPath = GetCLFolderPath(username, storeId, MetaDataKey);
            try
            {
                ValidateFilePath(metaDataPath);
                EnsureWithinRootFolder(metaDataPath);
                // Creates the user folder even though this call only reads.
                CreateDirectoryIfNotExist(metaDataPath);
                if (!fileSystem.File.Exists(metaDataPath))
                {
                    return null;
                }
                var contents = fileSystem.File.ReadAllText(metaDataPath);
                var metaData = JsonConvert.DeserializeObject<Dictionary<string, GetMetadataReplyV1>>(contents);
                // An index without this key gives null, just like a missing index.
                if (!metaData.ContainsKey(key))
                {
                    return null;
                }
                return metaData[key];
            }
            catch (Exception e)
            {
                Tracer.ConnectionLeasing.Error(e, "LocalFileStorage::GetMetadata failed");
            }
            return null;
        }

        public bool DeleteMetadata(string username, string storeId, string key)
        {
            string metaDataPath = GetCLFolderPath(username, storeId, MetaDataKey);
            try
            {
                ValidateFilePath(metaDataPath);
                EnsureWithinRootFolder(metaDataPath);
                if (fileSystem.File.Exists(metaDataPath))
                {
                    var contents = fileSystem.File.ReadAllText(metaDataPath);
                    var metaData = JsonConvert.DeserializeObject<Dictionary<string, GetMetadataReplyV1>>(contents);
                    if (metaData.ContainsKey(key))
                    {
                        metaData.Remove(key);
                    }
                    // The whole index is written back even when the key was absent.
                    fileSystem.File.WriteAllText(metaDataPath, JsonConvert.SerializeObject(metaData));
                }
                return true;
            }
            catch (Exception e)
            {
                Tracer.ConnectionLeasing.Error(e, "LocalFileStorage::DeleteMetadata failed");
            }
            return false;
        }

        public bool SaveMetadata(string username, string storeId, string key, GetMetadataReplyV1 value)
        {
            string metaDataPath = GetCLFolderPath(username, storeId, MetaDataKey);
            try
            {
                ValidateFilePath(metaDataPath);
                EnsureWithinRootFolder(metaDataPath);
                CreateDirectoryIfNotExist(metaDataPath);
                Dictionary<string, GetMetadataReplyV1> metaData;
                // Starts an empty index when none exists yet.
                if (!fileSystem.File.Exists(metaDataPath))
                {
                    metaData = new Dictionary<string, GetMetadataReplyV1>();
                }
                else
                {
                    var contents = fileSystem.File.ReadAllText(metaDataPath);
                    metaData = JsonConvert.DeserializeObject<Dictionary<string, GetMetadataReplyV1>>(contents);
                }
                // Adds or overwrites the entry for this key, then serializes the whole dictionary
                // back over the file.
                metaData[key] = value;
                fileSystem.File.WriteAllText(metaDataPath, JsonConvert.SerializeObject(metaData));
                return true;
            }
            catch (Exception e)
            {
                Tracer.ConnectionLeasing.Error(e, "LocalFileStorage::SaveMetadata failed");
            }
            return false;
        }
        public bool ClearAllFiles(string storeId)
        {
            // Path.Combine skips the empty username, so this targets root/storeId and removes the
            // data of every user in the store.
            string storeUrlDirectoryPath = GetCLFolderPath("", storeId);
            try
            {
                Tracer.ConnectionLeasing.Trace("LocalFileStorage::ClearAllFiles - Attempting to delete leases for {0} path {1}", storeId, storeUrlDirectoryPath);
                EnsureWithinRootFolder(storeUrlDirectoryPath);
                if (fileSystem.Directory.Exists(storeUrlDirectoryPath))
                {
                    fileSystem.Directory.Delete(storeUrlDirectoryPath, true);
                }
                return true;
            }
            catch (Exception e)
            {
                Tracer.ConnectionLeasing.Error(e, "LocalFileStorage::ClearAllFiles failed");
            }
            return false;
        }
        public string GetCLFolderPath(string username = "", string storeId = "", string relativePath = "")
        {
            // The order is root, storeId, username, key; e.g. "C:\data", "s1", "bob", "keys/a"
            // gives "C:\data\s1\bob\keys/a". A rooted later argument makes Path.Combine drop the
            // earlier ones, and EnsureWithinRootFolder then rejects any result that lies outside
            // the root.
            return Path.Combine(RootFolder, storeId, username, relativePath);
        }

        public virtual string ProtectData(string content)
        {
            byte[] contentBytes = Encoding.ASCII.GetBytes(content);
            // CurrentUser scope ties the blob to the Windows account running the process; no extra
            // entropy is added, and the content passes through ASCII encoding in both directions.
            byte[] protectedBytes = ProtectedData.Protect(contentBytes, null, DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(protectedBytes);
        }

        public virtual string UnprotectData(string content)
        {
            byte[] contentBytes = Convert.FromBase64String(content);
            byte[] unprotectedBytes = ProtectedData.Unprotect(contentBytes, null, DataProtectionScope.CurrentUser);
            return Encoding.ASCII.GetString(unprotectedBytes);
        }

        /// <summary>
        /// GetFullPath resolves ".." segments and makes both paths absolute, and trailing
        /// separators are trimmed so "C:\data\" equals "C:\data". The root itself or anything below
        /// it passes, compared case-insensitively; e.g. with root C:\data, C:\data\s1\x passes but
        /// C:\database\x fails, because a separator is required after the root. An empty RootFolder
        /// means the current directory.
        /// </summary>
        private void EnsureWithinRootFolder(string path)
        {
            char[] separators = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            string root = fileSystem.Path.GetFullPath(string.IsNullOrEmpty(RootFolder) ? "." : RootFolder).TrimEnd(separators);
            string full = fileSystem.Path.GetFullPath(path).TrimEnd(separators);
            if (!string.Equals(full, root, StringComparison.OrdinalIgnoreCase) &&
                !full.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("Path is outside the root folder");
            }
        }

        public void CreateDirectoryIfNotExist(string fullPath)
        {
            // GetDirectoryName strips the file name, and CreateDirectory does nothing when the
            // folder already exists.
            fileSystem.Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
        }

        public virtual void ValidateFilePath(string path)
        {
            // Throws ArgumentException when PathEx reports bad characters in the whole path or in
            // its last segment, or when that segment is empty, e.g. for a path ending in a
            // separator.
            if (PathEx.ContainsInvalidPathChars(path)) throw new ArgumentException("Invalid path name");
            string file = Path.GetFileName(path);
            if (string.IsNullOrEmpty(file) || PathEx.ContainsInvalidFileNameChars(file)) throw new ArgumentException("Invalid file name");
        }

        public virtual bool ShouldProtectFile(string path)
        {
           // Virtual, so a subclass can change which keys are encrypted.
           return IsPublicKey(path);
        }

        public bool IsPublicKey(string path)
        {
            return string.Equals(GetTopLevelFolder(path), KeyFolderName, StringComparison.OrdinalIgnoreCase);
        }

        public string GetTopLevelFolder(string path)
        {
            char[] separators = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            // A key with no separator has no folder, so the result is empty.
            if (path.IndexOfAny(separators) == -1) return "";
            // Leading, doubled or trailing separators leave empty segments that are dropped; e.g.
            // "/keys/a" gives keys, while "keys/" leaves one segment and gives empty.
            string[] folders = path.Split(separators, StringSplitOptions.RemoveEmptyEntries);
            if (folders.Length <= 1) return "";
            return folders[0];
        }
    }
}
