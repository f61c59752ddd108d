/*
 * Thin wrappers over System.IO.Path that return a file name, an extension without its dot, or a
 * base name taken from a path or an escaped URL.
 */
using System;
using System.IO;

public class PathUtils
{
    public static string getNameByPath(string path) {
        return Path.GetFileName(path);
    }

    public static string getExtensionByPath(string path) {
        // Path.GetExtension returns the extension with its leading dot, such as ".png".
        return StringUtils.replaceFirst(Path.GetExtension(path), ".", string.Empty);
    }

    public static string getNameWithoutExtensionByPath(string path) {
        return Path.GetFileNameWithoutExtension(path);
    }

    public static string getNameWithoutExtensionByUrl(string url) {
        // The URL is unescaped and its slashes are turned into backslashes before the name is
        // taken.
        return Path.GetFileNameWithoutExtension(Uri.UnescapeDataString(url).Replace("/", "\\"));
    }
}
