// Stands in for the native 7-Zip/LZMA plug-in class `lzma` (ZipManager): 7z and zip extraction and LZMA file compression over SharpCompress; 1 = success, negative = failure, never 0.
using System;
using System.IO;
using SharpCompress.Archives;
using SharpCompress.Common;
using SharpCompress.Compressors.LZMA;
using SharpCompress.Readers;

public static class lzma
{
    /// <summary>Number of files (not folders) in the archive last read by get7zInfo.</summary>
    public static int trueTotalFiles;

    /// <summary>Reads the archive's header: sets trueTotalFiles and returns the total uncompressed size, or -1 when the archive can't be read.</summary>
    public static long get7zInfo(string archivePath, string tempPath = null, byte[] fileBuffer = null)
    {
        try
        {
            using var archive = ArchiveFactory.Open(archivePath, new ReaderOptions());
            int files = 0; long size = 0;
            foreach (var e in archive.Entries) if (!e.IsDirectory) { files++; size += e.Size; }
            trueTotalFiles = files;
            return size;
        }
        catch (Exception) { trueTotalFiles = 0; return -1; }
    }

    /// <summary>Extracts every entry to outDir (keeping folders when fullPaths); progress[0] counts files written. Returns 1, or -1 (unreadable archive / bad entry path) or -2 (write error).</summary>
    public static int doDecompress7zip(string archivePath, string outDir, int[] progress, bool largeFiles = false, bool fullPaths = true)
    {
        if (progress != null && progress.Length > 0) progress[0] = 0;
        IArchive archive;
        try { archive = ArchiveFactory.Open(archivePath, new ReaderOptions()); }
        catch (Exception) { return -1; }
        try
        {
            using (archive)
            {
                string root = Path.GetFullPath(outDir);
                Directory.CreateDirectory(root);
                // 7z (solid) archives are read front to back in one pass; others entry by entry.
                if (archive.IsSolid || archive.Type == ArchiveType.SevenZip)
                {
                    using var reader = archive.ExtractAllEntries();
                    while (reader.MoveToNextEntry())
                        if (!Write(root, reader.Entry, fullPaths, progress, reader.WriteEntryTo)) return -1;
                }
                else
                    foreach (var entry in archive.Entries)
                        if (!Write(root, entry, fullPaths, progress, fs => { using var s = entry.OpenEntryStream(); s.CopyTo(fs); })) return -1;
            }
            return 1;
        }
        catch (IOException) { return -2; }
        catch (UnauthorizedAccessException) { return -2; }
        catch (Exception) { return -1; }
    }

    /// <summary>Compresses one file into an LZMA stream file (the 5 property bytes, the 8-byte length, the data). Returns 1, or -2 (read or write error).</summary>
    public static int LzmaUtilEncode(string inFile, string outFile)
    {
        try
        {
            using var input = File.OpenRead(inFile);
            using var output = File.Create(outFile);
            using var encoder = new LzmaStream(new LzmaEncoderProperties(), false, output);
            output.Write(encoder.Properties, 0, encoder.Properties.Length);
            output.Write(BitConverter.GetBytes(input.Length), 0, 8);
            input.CopyTo(encoder);
            return 1;
        }
        catch (IOException) { return -2; }
        catch (UnauthorizedAccessException) { return -2; }
    }

    /// <summary>Writes one entry under root; false when its path would leave root.</summary>
    static bool Write(string root, IEntry entry, bool fullPaths, int[] progress, Action<Stream> copy)
    {
        string name = (entry.Key ?? "").Replace('\\', '/').TrimStart('/');
        if (!fullPaths) name = Path.GetFileName(name);
        string target = Path.GetFullPath(Path.Combine(root, name));
        if (target != root && !target.StartsWith(root.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.Ordinal)) return false;
        if (entry.IsDirectory) { if (fullPaths) Directory.CreateDirectory(target); return true; }
        if (name.Length == 0) return true;
        Directory.CreateDirectory(Path.GetDirectoryName(target));
        using (var fs = File.Create(target)) copy(fs);
        if (progress != null && progress.Length > 0) progress[0]++;
        return true;
    }
}
