/*
 * Stand-in for the native share sheet: each post is recorded with its text and image, and printed.
 */
using System.Collections.Generic;
using UnityEngine;

public static class NativeShare
{
    public static readonly List<KeyValuePair<string, Texture2D>> s_posts = new List<KeyValuePair<string, Texture2D>>();

    public static void PostImage(string text, Texture2D image)
    {
        s_posts.Add(new KeyValuePair<string, Texture2D>(text, image));
        Debug.Log("Shared: " + text + (image != null ? " with an image " + image.width + "x" + image.height : ""));
    }
}
