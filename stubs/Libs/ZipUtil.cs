// Replacement for the ZipUtil plugin's Unzip the game's scripts call, over System.IO.Compression.
using System.IO.Compression;

public static class ZipUtil
{
    // Extracts every entry under the destination folder, replacing files already there.
    public static void Unzip(string zipFilePath, string location) =>
        ZipFile.ExtractToDirectory(zipFilePath, location, true);
}
