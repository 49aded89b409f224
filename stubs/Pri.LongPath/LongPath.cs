// Stand-in for Pri.LongPath (long-path versions of System.IO's Path, File, Directory, FileInfo and
// DirectoryInfo). It is not served here; each member hands the work on to System.IO, which takes long
// paths itself on .NET Framework 4.8 and under Mono. Only the members the parts call.
namespace Pri.LongPath
{
    using System.IO;

    /// <summary>
    /// Paths go to System.IO exactly as given, with none of the \\?\ prefixing that Pri.LongPath
    /// applies before its Win32 calls, so System.IO alone decides how long a path may be here.
    /// </summary>
    public static class Path
    {
        public static readonly char DirectorySeparatorChar = System.IO.Path.DirectorySeparatorChar;

        public static string Combine(string path1, string path2) => System.IO.Path.Combine(path1, path2);

        public static string GetDirectoryName(string path) => System.IO.Path.GetDirectoryName(path);

        public static string GetExtension(string path) => System.IO.Path.GetExtension(path);

        public static string GetFileName(string path) => System.IO.Path.GetFileName(path);

        public static string GetFileNameWithoutExtension(string path) => System.IO.Path.GetFileNameWithoutExtension(path);

        public static char[] GetInvalidFileNameChars() => System.IO.Path.GetInvalidFileNameChars();
    }

    public static class File
    {
        public static FileStream Create(string path) => System.IO.File.Create(path);

        public static bool Exists(string path) => System.IO.File.Exists(path);

        public static void Move(string sourceFileName, string destFileName) => System.IO.File.Move(sourceFileName, destFileName);

        public static FileStream Open(string path, FileMode mode) => System.IO.File.Open(path, mode);

        public static FileStream Open(string path, FileMode mode, FileAccess access) => System.IO.File.Open(path, mode, access);

        public static FileStream Open(string path, FileMode mode, FileAccess access, FileShare share) => System.IO.File.Open(path, mode, access, share);

        public static byte[] ReadAllBytes(string path) => System.IO.File.ReadAllBytes(path);
    }

    public static class Directory
    {
        public static DirectoryInfo CreateDirectory(string path) => new DirectoryInfo(System.IO.Directory.CreateDirectory(path).FullName);

        public static void Delete(string path, bool recursive) => System.IO.Directory.Delete(path, recursive);

        public static bool Exists(string path) => System.IO.Directory.Exists(path);

        public static string[] GetFiles(string path, string searchPattern, SearchOption searchOption) => System.IO.Directory.GetFiles(path, searchPattern, searchOption);
    }

    public class FileInfo
    {
        private readonly System.IO.FileInfo _info;

        public FileInfo(string fileName)
        {
            _info = new System.IO.FileInfo(fileName);
        }

        public DirectoryInfo Directory => new DirectoryInfo(_info.DirectoryName);

        public string DirectoryName => _info.DirectoryName;

        public bool Exists => _info.Exists;

        public string Extension => _info.Extension;

        public string FullName => _info.FullName;

        public long Length => _info.Length;

        public string Name => _info.Name;

        public FileInfo CopyTo(string destFileName, bool overwrite) => new FileInfo(_info.CopyTo(destFileName, overwrite).FullName);

        public void Delete() => _info.Delete();
    }

    public class DirectoryInfo
    {
        private readonly System.IO.DirectoryInfo _info;

        public DirectoryInfo(string path)
        {
            _info = new System.IO.DirectoryInfo(path);
        }

        public bool Exists => _info.Exists;

        public string FullName => _info.FullName;

        public string Name => _info.Name;

        public void Create() => _info.Create();

        public void Delete(bool recursive) => _info.Delete(recursive);

        public DirectoryInfo[] GetDirectories() => System.Array.ConvertAll(_info.GetDirectories(), d => new DirectoryInfo(d.FullName));

        public FileInfo[] GetFiles() => System.Array.ConvertAll(_info.GetFiles(), f => new FileInfo(f.FullName));
    }
}
