using System;

namespace Dazzle.AppMonitor.CLSync
{
    /// <summary>
    /// Tells whether a cached entry is a file or a folder; a file is zero.
    /// </summary>
    enum ObjectType
    {
        FILE = 0,
        FOLDER
    };


    /// <summary>
    /// Cache interface.
    /// </summary>
    public interface IFileStorage
    {
        /// Gets or sets cache disk root.
        string RootFolder { get; set; }

        /// <summary>
        /// Gets file path .
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="storeId">The store id.</param>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        string GetFile(string userId, string storeId, string key);

        /// <summary>
        /// Gets all files.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="storeId">The store id.</param>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        string[] GetAllFiles(string userId, string storeId, string key);

        /// <summary>
        /// Saves the file.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="storeId">The key store id.</param>
        /// <param name="key">The key.</param>
        /// <param name="file">The file name with path.</param>
        bool SaveFile(string userId, string storeId, string key, String file);

        /// <summary>
        /// Deletes the file.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="storeId">The store id.</param>
        /// <param name="key">The key.</param>
        bool DeleteFile(string userId, string storeId, string key);

        /// <summary>
        /// Deletes the folder.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="storeId">The store id.</param>
        /// <param name="key">The key.</param>
        bool DeleteFolder(string userId, string storeId, string key);
        /// <summary>
        /// Saves the metadata.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="storeId">The store id.</param>
        /// <param name="key">The key.</param>
        /// <param name="metadata">The Metadata.</param>
        bool SaveMetadata(string userId, string storeId, string key, GetMetadataReplyV1 metadata);

        /// <summary>
        /// Gets metadata.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="storeId">The store id.</param>
        /// <param name="key">The key.</param>
        GetMetadataReplyV1 GetMetadata(string userId, string storeId, string key);

        /// <summary>
        /// Deletes the metadata.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="storeId">The store id.</param>
        /// <param name="key">The key.</param>
        bool DeleteMetadata(string userId, string storeId, string key);

        /// <summary>
        /// Clear the cache.
        /// </summary>
        bool ClearAllFiles(string storeId, string userId);

        /// <summary>
        /// Dump metadata to console 
        /// </summary>
        bool DumpMetadata(string userId, string storeId);
    }
}
