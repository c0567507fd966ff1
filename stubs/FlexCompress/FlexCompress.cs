// Stand-in for the ComponentAce FlexCompress archiver (namespace ComponentAce.Compression.FlexCompress):
// a single-file archive, password-protected with AES, written and read with SharpZipLib.
// Only the members that Briradex.Tools.General and Briradex.DynamicRetail.FileSystem call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using ComponentAce.Compression.Archiver;
using ICSharpCode.SharpZipLib.Checksum;
using ICSharpCode.SharpZipLib.Zip;

namespace ComponentAce.Compression.FlexCompress
{
    /// <summary>AES key length of encrypted entries (Rijndael is the 256-bit key).</summary>
    public enum CryptoAlgorithm
    {
        Rijndael = 256,
        Rijndael_128 = 128
    }

    /// <summary>Both are written as deflate, the method SharpZipLib's zip writer has.</summary>
    public enum CompressionAlgorithm
    {
        Optimal,
        BZIP
    }

    public class FlexCompress : IDisposable
    {
        private ZipOutputStream output;
        private ZipFile input;
        private readonly List<ArchiveItem> items = new List<ArchiveItem>();

        public string FileName { get; set; }
        public string BaseDir { get; set; }
        public string Password { get; set; }
        public ArchiverOptions Options { get; set; } = new ArchiverOptions();
        public CryptoAlgorithm CryptoAlgorithm { get; set; } = CryptoAlgorithm.Rijndael;
        public CompressionAlgorithm CompressionAlgorithm { get; set; }
        public CompressionLevel CompressionLevel { get; set; } = CompressionLevel.Max;

        /// <summary>Opens FileName: an empty or new file is written, an existing archive is read.</summary>
        public void OpenArchive(FileMode mode, FileAccess access, FileShare share)
        {
            if (output != null || input != null) throw new ArchiverException("The archive is already open.");
            if (String.IsNullOrEmpty(FileName)) throw new ArchiverException("No archive file name is set.");

            FileStream stream = new FileStream(FileName, mode, access, share);
            items.Clear();
            // An existing non-empty file is opened only for reading in this stub, so AddFiles and
            // AddFromBuffer then throw "not open for writing"; FlexCompress itself can add entries
            // to an archive it opened from an existing file.
            if (stream.Length == 0 && stream.CanWrite)
            {
                output = new ZipOutputStream(stream);
                return;
            }
            try
            {
                input = new ZipFile(stream);
            }
            catch (ZipException e)
            {
                stream.Dispose();
                throw new ArchiverException("The file is not a valid archive: " + e.Message, e);
            }
            foreach (ZipEntry entry in input)
            {
                if (entry.IsFile) items.Add(new ArchiveItem { FileName = entry.Name, UncompressedSize = entry.Size, CompressedSize = entry.CompressedSize, CRC = entry.Crc });
            }
        }

        /// <summary>Adds the files that fileMask (a path, wildcards allowed in the name) names, under their bare names.</summary>
        public void AddFiles(string fileMask)
        {
            if (String.IsNullOrEmpty(fileMask)) throw new ArgumentNullException("fileMask");
            string path = Path.Combine(String.IsNullOrEmpty(BaseDir) ? Directory.GetCurrentDirectory() : BaseDir, fileMask);
            string name = Path.GetFileName(path);
            if (name.IndexOfAny(new[] { '*', '?' }) < 0)
            {
                AddFromBuffer(name, File.ReadAllBytes(path));
                return;
            }
            foreach (string file in Directory.GetFiles(Path.GetDirectoryName(path), name))
                AddFromBuffer(Path.GetFileName(file), File.ReadAllBytes(file));
        }

        public void AddFromBuffer(string fileName, byte[] buffer, int count)
        {
            if (buffer == null) throw new ArgumentNullException("buffer");
            if (count < 0 || count > buffer.Length) throw new ArgumentOutOfRangeException("count");
            byte[] data = new byte[count];
            Array.Copy(buffer, data, count);
            AddFromBuffer(fileName, data);
        }

        private void AddFromBuffer(string fileName, byte[] data)
        {
            if (output == null) throw new ArchiverException("The archive is not open for writing.");
            if (String.IsNullOrEmpty(fileName)) throw new ArgumentNullException("fileName");

            ZipEntry entry = new ZipEntry(fileName.Replace('\\', '/')) { DateTime = DateTime.Now, Size = data.Length };
            if (String.IsNullOrEmpty(Password))
            {
                output.Password = null;
            }
            else
            {
                output.Password = Password;
                entry.AESKeySize = (int)CryptoAlgorithm;
            }
            output.SetLevel((int)CompressionLevel);
            output.PutNextEntry(entry);
            output.Write(data, 0, data.Length);
            output.CloseEntry();

            Crc32 crc = new Crc32();
            crc.Update(data);
            items.Add(new ArchiveItem { FileName = entry.Name, UncompressedSize = data.Length, CompressedSize = entry.CompressedSize, CRC = crc.Value });
        }

        /// <summary>Fills item with the first entry whose name matches fileMask; false if there is none.</summary>
        public bool FindFirst(string fileMask, ref ArchiveItem item)
        {
            foreach (ArchiveItem found in items)
            {
                if (!Matches(fileMask, found.FileName)) continue;
                if (item == null) item = new ArchiveItem();
                item.FileName = found.FileName;
                item.UncompressedSize = found.UncompressedSize;
                item.CompressedSize = found.CompressedSize;
                item.CRC = found.CRC;
                return true;
            }
            return false;
        }

        /// <summary>Writes the entries matching fileMask into BaseDir, replacing files there; encrypted ones need Password.</summary>
        public void ExtractFiles(string fileMask)
        {
            if (input == null) throw new ArchiverException("The archive is not open for reading.");
            string folder = String.IsNullOrEmpty(BaseDir) ? Directory.GetCurrentDirectory() : BaseDir;

            input.Password = String.IsNullOrEmpty(Password) ? null : Password;
            foreach (ZipEntry entry in input)
            {
                if (!entry.IsFile || !Matches(fileMask, entry.Name)) continue;
                if (entry.IsCrypted && String.IsNullOrEmpty(Password)) throw new ArchiverException("The archive entry " + entry.Name + " is encrypted: a password is needed.");

                MemoryStream data = new MemoryStream();
                try
                {
                    using (Stream stream = input.GetInputStream(entry))
                        stream.CopyTo(data);
                }
                catch (ZipException e)
                {
                    throw new ArchiverException("The archive entry " + entry.Name + " cannot be read (wrong password or damaged archive): " + e.Message, e);
                }
                string target = Path.Combine(folder, entry.Name);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.WriteAllBytes(target, data.ToArray());
            }
        }

        public void CloseArchive()
        {
            if (output != null)
            {
                output.Finish();
                output.Dispose();
                output = null;
            }
            if (input != null)
            {
                input.Close();
                input = null;
            }
        }

        public void Dispose()
        {
            CloseArchive();
        }

        // "*.*" and "*" match every name, as in Windows file masks.
        private static bool Matches(string fileMask, string name)
        {
            if (String.IsNullOrEmpty(fileMask) || fileMask == "*.*" || fileMask == "*") return true;
            string pattern = "^" + Regex.Escape(fileMask).Replace("\\*", ".*").Replace("\\?", ".") + "$";
            return Regex.IsMatch(name, pattern, RegexOptions.IgnoreCase);
        }
    }
}
