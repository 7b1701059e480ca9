/*
 * Images downloaded from the web (special offers, promotions), kept in memory and on disk for the
 * given number of minutes so they are not fetched again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

namespace Core.Utils
{
    public class WebImage
    {
        public class ServerImage
        {
            public string url;
            public Texture2D texture;
        }

        private static readonly Dictionary<string, ServerImage> s_images = new Dictionary<string, ServerImage>();

        /// <summary>
        /// The cache file is named by the MD5 of the URL, 32 hex digits, so any URL gives a valid
        /// file name.
        /// </summary>
        private static string CachePath(string url)
        {
            return Path.Combine(UnityEngine.Application.persistentDataPath, "WebImages", url.CalculateMD5Hash());
        }

        /// <summary>
        /// Records the URL in the memory table, so later requests for it return this same object
        /// without touching disk.
        /// </summary>
        private static ServerImage Loaded(string url)
        {
            ServerImage image = new ServerImage { url = url, texture = new Texture2D(0, 0) { name = url } };
            s_images[url] = image;
            return image;
        }

        public static void Request(string url, Action<ServerImage> onLoaded, Action<string> onFailed, Action<float> onProgress, string requesterId, int cacheMinutes)
        {
            string path = CachePath(url);
            // The memory table is checked before the disk, and its entries do not expire; only
            // ClearCache empties it.
            if (s_images.TryGetValue(url, out ServerImage image))
            {
                onLoaded(image);
                return;
            }
            // The disk copy counts as fresh until its last write time plus cacheMinutes. A file
            // written at 10:00 with 30 minutes is reused until 10:30, and with 0 it is always
            // fetched again.
            if (File.Exists(path) && File.GetLastWriteTimeUtc(path).AddMinutes(cacheMinutes) > DateTime.UtcNow)
            {
                // In both cached paths onLoaded runs synchronously, before Request returns; after
                // a download it runs later, from the completed callback.
                onLoaded(Loaded(url));
                return;
            }
            UnityWebRequest web = UnityWebRequest.Get(url);
            web.SendWebRequest().completed += operation =>
            {
                if (web.result == UnityWebRequest.Result.Success)
                {
                    // The WebImages folder is created on first use; the call does nothing if the
                    // folder already exists.
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.WriteAllBytes(path, web.downloadHandler.data);
                    onLoaded(Loaded(url));
                }
                else if (onFailed != null)
                {
                    onFailed(web.error);
                }
            };
        }

        /// <summary>
        /// Only the memory table is emptied. Files on disk stay, so a later request can still be
        /// served from disk while they are fresh.
        /// </summary>
        public static void ClearCache()
        {
            s_images.Clear();
        }
    }
}
