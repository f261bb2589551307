using System;
using System.Collections.Generic;
using Dazzle.DB;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Dazzle.ResourceProvider
{
    /// <summary>
    /// Maps a cache key to a PNG or BMP file path under Config.ImageCacheDir. The map is built
    /// lazily from the directory the first time Get or Put needs it. Nothing here synchronises
    /// concurrent callers.
    /// </summary>
    public static class ImageFileCache
    {
        static readonly Bitmap noBitmap = new Bitmap(1,1);
        /// <summary>
        /// Sentinel that _Get returns for a missing key. The public Get methods turn it into null
        /// or false.
        /// </summary>
        const string flagNoSuchObject = ":::::flagNoSuchObject";

        /// <summary>
        /// Cache mapping keys to image file paths.
        /// </summary>
        static Dictionary<string, string> cache;

        /// <summary>
        /// Initializes cache dictionary.
        /// </summary>
        private static void PopulateCache()
        {
            cache = new Dictionary<string, string>();

            if (Config.ImageCacheDir != null)
            {
                if (!Directory.Exists(Config.ImageCacheDir))
                {
                    Directory.CreateDirectory(Config.ImageCacheDir);
                }

                foreach (string str in Directory.GetFiles(Config.ImageCacheDir))
                {
                    if (str.EndsWith(".bmp"))
                    {
                        string filename = Utils.FilenameFromPath(str);
                        // Strips the four-character extension, so "abc.png" is cached under key
                        // "abc". If both abc.bmp and abc.png exist, whichever file is listed last
                        // wins.
                        string name = filename.Substring(0, filename.Length - 4);
                        cache[name] = str;
                    }
                    else if (str.EndsWith(".png"))
                    {
                        string filename = Utils.FilenameFromPath(str);
                        string name = filename.Substring(0, filename.Length - 4);
                        cache[name] = str;
                    }
                }
            }
        }

        /// <summary>
        /// Derives a cache key from the given text.
        /// </summary>
        public static string GetKey(string text)
        {
            // Key length is 20 characters, derived from the text.
            return Utils.StrongIDFromName(text, 20);
        }
        public static bool Get(string key, out string data)
        {
            string resolved = _Get(key);
            if (resolved == flagNoSuchObject)
            {
                data = null;
                return false;
            }
            else
            {
                data = resolved;
                return true;
            }
        }

        public static string Get(string key)
        {
            string resolved = _Get(key);
            if (resolved == flagNoSuchObject)
            {
                return null;
            }
            else
            {
                return resolved;
            }
        }

        private static string _Get(string key)
        {
            if (cache == null)
            {
                PopulateCache();
            }
            string path;
            if (cache.TryGetValue(key, out path))
            {
                return path;
            }
            else
            {
                // Special signal to suppress logging failures here (that gets too chatty)
                return flagNoSuchObject;
            }
        }

        public static string Put(string key, Image data)
        {
            if (cache == null)
            {
                PopulateCache();
            }

            // If Config.ImageCacheDir is null, this forms a path relative to the working
            // directory, "\\key.png".
            string prefix = Config.ImageCacheDir + "\\" + key;
            string filenamePNG = prefix + ".png";

            try
            {
                // Cache a single pixel to represent missing images so we 
                //   don't waste time re-fetching every time.
                if (data == null)
                {
                    // A 1x1 placeholder is saved for a missing image, so later lookups hit the
                    // cache and the image is not fetched again.
                    data = noBitmap;
                }
                if (File.Exists(filenamePNG))
                {
                    // The old file is deleted before the save. If the save then fails, the key is
                    // dropped, so no missing file is handed out.
                    File.Delete(filenamePNG);
                }
                using (var file = File.Create(filenamePNG))
                    data.Save(file, ImageFormat.Png);
                cache[key] = filenamePNG;
                return filenamePNG;

            }
            catch (Exception e)
            {
                Tracer.Icon.UninterestingError(e, "Failed to overwrite bitmap");
            }
            // Nothing was saved and the old file may be gone, so the key is dropped and no path
            // is returned.
            cache.Remove(key);
            return null;
        }

        public static string Put(string key, byte[] pngData)
        {
            if (pngData == null)
            {
                return Put(key, (Image)null);
            }

            if (cache == null)
            {
                PopulateCache();
            }

            string prefix = Config.ImageCacheDir + "\\" + key;
            string filenamePNG = prefix + ".png";

            try
            {
                if (File.Exists(filenamePNG))
                {
                    File.Delete(filenamePNG);
                }
                File.WriteAllBytes(filenamePNG, pngData); 
                cache[key] = filenamePNG;
                return filenamePNG;
            }
            catch (Exception e)
            {
                Tracer.Icon.UninterestingError(e, "Failed to overwrite bitmap");
            }
            // Nothing was saved and the old file may be gone, so the key is dropped and no path
            // is returned.
            cache.Remove(key);
            return null;
        }

        /// <summary>
        /// Clears the in-memory map and deletes every file in the directory, not only image files.
        /// Files that cannot be deleted are skipped silently.
        /// </summary>
        public static void Flush()
        {
            cache = new Dictionary<string, string>();
            if (Config.ImageCacheDir != null && Directory.Exists(Config.ImageCacheDir))
            {
                foreach (string file in Directory.GetFiles(Config.ImageCacheDir))
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
    }


}
