/*
 * Helpers shared across the program: deep copies made by a DataContractSerializer round trip,
 * saving and loading objects as indented XML or as gzip-compressed binary XML, folders and a
 * registry key built from the static CurrentApplication, file copying, appending and gzip, and
 * reflection helpers that find element types and add or remove named collection items. Both save
 * methods write to a GUID-named file in GetTempFolder, then delete any existing target and move
 * the temp file into place. Both open methods leave VALRENOObject.EnableUndoRedo set to true when
 * they finish. Many methods catch exceptions, log them through Logger.Log.Debug or drop them, and
 * return false, null or default(T) instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Microsoft.Win32;
using Pri.LongPath;
using ThirdParty.Logger;
using File = Pri.LongPath.File;
using FileInfo = Pri.LongPath.FileInfo;
using Directory = Pri.LongPath.Directory;
using DirectoryInfo = Pri.LongPath.DirectoryInfo;
using Path = Pri.LongPath.Path;

namespace VALRENO
{
    public static class Functions
    {
        /// <summary>
        /// Deep copy made by serializing to memory and reading the result back. The check uses the
        /// declared type T and runs before the null test, so a null of a non-serializable T still
        /// throws. The fifth serializer argument preserves object references, so shared objects and
        /// cycles in the graph come out shared and cyclic in the copy.
        /// </summary>
        public static T XMLClone<T>(this T source)
        {
            if (!typeof(T).IsSerializable)
            {
                throw new ArgumentException("The type must be serializable.", "source");
            }

            // Don't serialize a null object, simply return the default for that object
            if (Object.ReferenceEquals(source, null))
            {
                return default(T);
            }

            // Built from the runtime type rather than T, so an instance of a derived class held in
            // a base-typed variable round-trips as its own type before being cast back to T.
            DataContractSerializer serializer = new DataContractSerializer(source.GetType(), null, Int32.MaxValue, false, true, null);
            Stream stream = new MemoryStream();
            using (stream)
            {
                serializer.WriteObject(stream, source);
                // Rewinds to the start; otherwise ReadObject would begin at the end of what was
                // just written.
                stream.Seek(0, SeekOrigin.Begin);
                return (T)serializer.ReadObject(stream);
            }
        }

        /// <summary>
        /// Serializes values under the contract of T through gzip into memory, with the optional
        /// known types and resolver; CompressedDeserialize must be given the same types and
        /// resolver to read the bytes back. Object references are preserved.
        /// </summary>
        public static Byte[] CompressedSerialize<T>(this T values, IEnumerable<Type> types = null, DataContractResolver resolver = null)
        {
            DataContractSerializer serializer = new DataContractSerializer(typeof(T), types, Int32.MaxValue, false, true, null, resolver);
            using (MemoryStream stream = new MemoryStream())
            {
                using (GZipStream compressedStream = new GZipStream(stream, CompressionMode.Compress))
                {
                    serializer.WriteObject(compressedStream, values);
                }
                // Taken after the GZipStream is disposed, because disposal writes the final
                // compressed block; MemoryStream.ToArray still works once the stream is closed.
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Reverses CompressedSerialize. Null or empty data gives default(T), and any exception
        /// while reading, such as corrupt data or an unknown type, is dropped and also gives
        /// default(T), so a caller cannot tell a failure from a stored default.
        /// </summary>
        public static T CompressedDeserialize<T>(this Byte[] data, IEnumerable<Type> types = null, DataContractResolver resolver = null)
        {
            T returnObject = default(T);
            try
            {
                if (data != null && data.Length > 0)
                {
                    DataContractSerializer serializer = new DataContractSerializer(typeof(T), types, Int32.MaxValue, false, true, null, resolver);
                    using (MemoryStream stream = new MemoryStream(data))
                    {
                        using (GZipStream decompressedStream = new GZipStream(stream, CompressionMode.Decompress))
                        {
                            returnObject = (T)serializer.ReadObject(decompressedStream);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return returnObject;
        }

        /// <summary>
        /// Serializes the Data into file in temp folder and moves it to final location atm to prevent corrupt files
        /// </summary>
        public static bool SaveObject<T>(string filePath, object value, IEnumerable<Type> types = null)
        {
            // True only when the temp file was written and moved onto filePath; any exception is
            // logged and leaves false.
            bool returnValue = false;
            // GetTempFolder ends with a separator, so the GUID becomes a file name with no
            // extension inside that folder.
            string tempFilePath = GetTempFolder() + Guid.NewGuid();
            FileInfo file = new FileInfo(filePath);
            try
            {
                // The root contract comes from T, not from the runtime type of value, so value
                // must be a T or a type covered by the known types. The fourth argument makes the
                // serializer skip any extension data held by value.
                DataContractSerializer serializer = new DataContractSerializer(typeof(T), types, Int32.MaxValue, true, true, null);
                XmlWriterSettings settings = new XmlWriterSettings();

                settings.Indent = true;
                using (XmlWriter write = XmlWriter.Create(tempFilePath, settings))
                {
                    serializer.WriteObject(write, value);
                }

                if (!file.Directory.Exists)
                {
                    file.Directory.Create();
                }

                // File.Move does not overwrite, so an existing target is deleted first; between
                // these two steps filePath does not exist.
                if (file.Exists)
                {
                    file.Delete();
                }

                File.Move(tempFilePath, filePath);
                returnValue = true;
            }
            catch (Exception e)
            {
                Logger.Log.Debug(e);
            }

            return returnValue;
        }

        /// <summary>
        /// Reads a file written by SaveObject. A missing file, bad XML or a type mismatch is logged
        /// and gives default(T).
        /// </summary>
        public static T OpenObject<T>(string filePath, IEnumerable<Type> types = null)
        {
            FileStream readStream = null;

            T retObj = default(T);

            try
            {
                // Open the file containing the data that you want to deserialize.
                readStream = File.Open(filePath, FileMode.Open, FileAccess.Read);
                DataContractSerializer deserializer = new DataContractSerializer(typeof(T), types, Int32.MaxValue, false, true, null);
                retObj = (T)deserializer.ReadObject(readStream);
            }
            catch (Exception e)
            {
                Logger.Log.Debug(e);
            }
            finally
            {
                if (readStream != null)
                {
                    readStream.Close();
                }
                // Set to true on every exit, whether or not the read succeeded.
                VALRENOObject.EnableUndoRedo = true;
            }

            return retObj;
        }

        /// <summary>
        /// Same temp-then-move steps as SaveObject, but the XML is written in the binary
        /// XmlDictionary format and gzip-compressed; OpenCompressedObject reads this format,
        /// OpenObject does not.
        /// </summary>
        public static bool SaveCompressedObject<T>(string filePath, object value, IEnumerable<Type> types = null)
        {
            // The GZIP already zips the file, no need to run additional zip process on the file (will corrupt the file)
            BinaryWriter writeBinary = null;
            
            bool returnValue = false;
            string tempFilePath = GetTempFolder() + Guid.NewGuid();
            FileInfo file = new FileInfo(filePath);

            try
            {
                // FileMode.Create makes the GUID-named file, or truncates it if it already exists.
                writeBinary = new BinaryWriter(File.Open(tempFilePath, FileMode.Create));

                DataContractSerializer serializer = new DataContractSerializer(typeof(T), types, Int32.MaxValue, false, true, null);
                using (XmlDictionaryWriter writer = XmlDictionaryWriter.CreateBinaryWriter(new GZipStream(writeBinary.BaseStream, CompressionMode.Compress)))
                {
                     serializer.WriteObject(writer, value);
                }

                if (!file.Directory.Exists)
                {
                    file.Directory.Create();
                }

                if (file.Exists)
                {
                    file.Delete();
                }

                File.Move(tempFilePath, filePath);
                returnValue = true;
            }
            catch (Exception e)
            {
                Logger.Log.Debug(e);
            }
            finally
            {
                if (writeBinary != null)
                {
                    // Closed in finally so the handle is released whether or not an exception
                    // occurred.
                    writeBinary.Close();
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Reads files written by SaveCompressedObject: gzip first, then binary XML, with the
        /// maximum reader quotas so large documents are not rejected by size limits. Failures are
        /// logged and give default(T).
        /// </summary>
        public static T OpenCompressedObject<T>(string filePath, IEnumerable<Type> types = null)
        {
            // The GZIP already zips the file, no need to run additional zip process on the file (will corrupt the file)
            BinaryReader readBinary = null;
            DataContractSerializer deserializer = new DataContractSerializer(typeof(T), types, Int32.MaxValue, false, true, null);

            T retObj = default(T);

            try
            {
                // Switched off before the file is read and back on in finally, so it is on again
                // after both success and failure.
                VALRENOObject.EnableUndoRedo = false;
                // FileShare.ReadWrite lets the file be opened while another handle has it open for
                // writing.
                readBinary = new BinaryReader(File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
                XmlDictionaryReader reader = XmlDictionaryReader.CreateBinaryReader(new GZipStream(readBinary.BaseStream, CompressionMode.Decompress), XmlDictionaryReaderQuotas.Max);

                retObj = (T)deserializer.ReadObject(reader);
            }
            catch (Exception e)
            {
                Logger.Log.Debug(e);
            }
            finally
            {
                if (readBinary != null)
                {
                    readBinary.Close();
                }
                VALRENOObject.EnableUndoRedo = true;
            }

            return retObj;
        }

        /// <summary>
        /// Makes a complete copy of any collection
        /// </summary>
        public static Object Clone(Object original)
        {
            // The runtime type is passed as a known type because the root contract is Object, and
            // the serializer rejects an instance whose type it does not know. A null original
            // throws at GetType, and a failed read gives null because CompressedDeserialize drops
            // the exception.
            Type[] types = new Type[] { original.GetType() };
            return Functions.CompressedDeserialize<Object>(Functions.CompressedSerialize<Object>(original, types), types);
        }

        /// <summary>
        /// Read at call time by GetAutoSave, GetRegistry, GetConfigFolder and GetTempFolder, so
        /// changing it redirects all of those paths and the registry key.
        /// </summary>
        public static string CurrentApplication = "VO";

        /// <summary>
        /// With CurrentApplication "VO" this gives
        /// &lt;LocalAppData&gt;\VO\Autosave\VO\Autosave.valreno, or AutosaveBackup.valreno when Backup is
        /// true. The folder is not created here.
        /// </summary>
        public static string GetAutoSave(bool Backup)
        {
            string path = String.Empty;

            if (Backup)
            {
                path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + Path.DirectorySeparatorChar + CurrentApplication + Path.DirectorySeparatorChar + "Autosave\\" + CurrentApplication + "\\AutosaveBackup.valreno";
            }
            else
            {
                path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + Path.DirectorySeparatorChar + CurrentApplication + Path.DirectorySeparatorChar + "Autosave\\" + CurrentApplication + "\\Autosave.valreno";
            }

            return path;
        }

        public static RegistryKey GetRegistry()
        {
            // CreateSubKey opens the key, or creates it, with write access under
            // HKEY_CURRENT_USER\Software; the returned key is left open for the caller.
            return Registry.CurrentUser.CreateSubKey("Software").CreateSubKey(CurrentApplication);
        }

        public static Boolean ReadBoolFromRegistry(RegistryKey regKey, String key, Boolean defaultValue)
        {
            Boolean currentState = false;
            // A missing value yields defaultValue. A present value is true only if its text
            // lowercases to "true", so a string "True" gives true, while a DWORD 1, whose text is
            // "1", gives false.
            if (regKey.GetValue(key, defaultValue).ToString().ToLower().Equals("true"))
            {
                currentState = true;
            }

            return currentState;
        }

        public static string GetConfigFolder()
        {
            // Unlike GetTempFolder, this lies under CommonApplicationData, shared by all users of
            // the machine, and is created when missing.
            DirectoryInfo folder = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + Path.DirectorySeparatorChar + "Ixlevan" + Path.DirectorySeparatorChar + CurrentApplication + Path.DirectorySeparatorChar);
            if (!folder.Exists)
            {
                folder.Create();
            }

            return folder.FullName;
        }

        public static string GetTempFolder()
        {
            // Per-user folder under LocalApplicationData with a fixed middle segment. It is a
            // different folder from the GetAutoSave path, so ClearTempFolder leaves autosaves
            // alone.
            string path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + Path.DirectorySeparatorChar + "Ixlevan" + Path.DirectorySeparatorChar + CurrentApplication;

            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
            // A trailing backslash is added so callers can append a file name directly, as the
            // save methods do with a GUID.
            path = string.Format("{0}\\", path);
            return path;
        }

        public static void ClearTempFolder()
        {
            try
            {
                // GetTempFolder creates the folder if needed and returns it, and then the whole
                // tree is deleted. A file still in use makes the delete fail part way, and that
                // error is dropped; the next GetTempFolder call recreates the folder.
                Directory.Delete(GetTempFolder(), true);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Copies the files, then recurses into subfolders, overwriting files that already exist at
        /// the destination; a missing source copies nothing. Each recursive call has its own try,
        /// so an error in a subfolder is logged and the loop goes on with the next sibling, while
        /// an error at this level stops the rest of this folder's copy.
        /// </summary>
        public static void CopyDirectory(DirectoryInfo source, DirectoryInfo destination)
        {
            try
            {
                if (source.Exists)
                {
                    if (!destination.Exists)
                    {
                        destination.Create();
                    }

                    // Copy all files.
                    FileInfo[] files = source.GetFiles();

                    foreach (FileInfo file in files)
                    {
                        file.CopyTo(Path.Combine(destination.FullName, file.Name), true);
                    }

                    // Process subdirectories.
                    DirectoryInfo[] dirs = source.GetDirectories();
                    foreach (DirectoryInfo dir in dirs)
                    {
                        // Get destination directory.
                        string destinationDir = Path.Combine(destination.FullName, dir.Name);

                        // Call CopyDirectory() recursively.
                        CopyDirectory(dir, new DirectoryInfo(destinationDir));
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Log.Debug(e);
            }
        }

        public static void DeleteFolder(String path)
        {
            DirectoryInfo directory = new DirectoryInfo(path);
            try
            {
                if (directory.Exists)
                {
                    // Recursive delete. Failures such as a locked file are dropped silently and
                    // can leave part of the tree in place.
                    directory.Delete(true);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reads text line by line and rejoins it with AppendLine, so every line, the last
        /// included, ends with Environment.NewLine whatever line endings the file had. On error the
        /// text read so far is returned, which is empty if the file could not be opened.
        /// </summary>
        public static String ReadFile(String filePath)
        {
            StringBuilder returnText = new StringBuilder();
            TextReader sr = null;
            String content = null;

            try
            {
                sr = new StreamReader(filePath);
                while ((content = sr.ReadLine()) != null)
                {
                    returnText.AppendLine(content);
                }
            }
            catch (Exception e)
            {
                Logger.Log.Debug(e);
            }
            finally
            {
                if (sr != null)
                {
                    sr.Close();
                }
            }

            return returnText.ToString();
        }

        /// <summary>
        /// Appends the raw bytes of sourcePath to outputPath, creating outputPath if it does not
        /// exist. Returns false when the source is missing or on an exception; a failure mid-copy
        /// can leave some bytes already appended.
        /// </summary>
        public static Boolean AppendFile(String sourcePath, String outputPath)
        {
            try
            {
                if (File.Exists(sourcePath))
                {
                    using (FileStream SourceStream = new FileStream(sourcePath, FileMode.Open, FileAccess.Read))
                    {
                        using (FileStream DestinationStream = new FileStream(outputPath, FileMode.Append))
                        {
                            byte[] buffer = new byte[2048];
                            int bytesRead;

                            while ((bytesRead = SourceStream.Read(buffer, 0, buffer.Length)) > 0)
                                DestinationStream.Write(buffer, 0, bytesRead);
                        }
                    }

                    return true;
                }
            }
            catch (Exception e)
            {
                Logger.Log.Debug(e);
            }

            return false;
        }

        /// <summary>
        /// Relative to the folder of fromPath when it names a file: from C:\docs\a.valreno to
        /// C:\docs\img\p.png gives img\p.png. A folder path needs a trailing separator, or its last
        /// segment is treated as a file name.
        /// </summary>
        public static String MakeRelativePath(String fromPath, String toPath)
        {
            // Starts as toPath, so a null or empty fromPath, or a path Uri cannot parse, returns
            // toPath unchanged.
            String returnPath = toPath;

            try
            {
                if (!String.IsNullOrEmpty(fromPath))
                {
                    Uri fromPathUri = new Uri(fromPath);
                    Uri toPathUri = new Uri(toPath);

                    // Uri escapes characters such as spaces as %20, so the relative URI is
                    // unescaped before its forward slashes are turned into the platform separator.
                    returnPath = Uri.UnescapeDataString(fromPathUri.MakeRelativeUri(toPathUri).ToString()).Replace('/', Path.DirectorySeparatorChar);
                }
            }
            catch (Exception)
            {
            }

            return returnPath;
        }

        public static Boolean ValidateFilename(String testName)
        {
            // System.IO.Path is named in full because Path here refers to Pri.LongPath.Path. Each
            // invalid character is escaped and put into one character class, so a match on any of
            // them fails the name; an empty name passes.
            Regex containsABadCharacter = new Regex("[" + Regex.Escape(new string(System.IO.Path.GetInvalidFileNameChars())) + "]");
            if (containsABadCharacter.IsMatch(testName))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Counts from 1 and returns the first SourceFolder, separator, FolderName and number that
        /// is not an existing folder, e.g. Copy1, then Copy2. A blank SourceFolder gives null.
        /// Unlike GenerateUniqueFileName, a trailing separator on SourceFolder is not trimmed.
        /// </summary>
        public static String GenerateUniqueFoldername(String SourceFolder, String FolderName)
        {
            String completePath = null;

            if (!String.IsNullOrWhiteSpace(SourceFolder))
            {
                Int32 moreAdded = 1;

                do
                {
                    completePath = SourceFolder + Path.DirectorySeparatorChar + FolderName + moreAdded++;
                } while (Directory.Exists(completePath));
            }

            return completePath;
        }

        /// <summary>
        /// Same numbering, inserted before the extension: report.valreno in C:\out gives
        /// C:\out\report1.valreno, then report2.valreno. Only the file-name part of fileName is used.
        /// </summary>
        public static String GenerateUniqueFileName(String SourceFolder, String fileName)
        {
            String completePath = null;

            if (!String.IsNullOrWhiteSpace(SourceFolder))
            {
                // Trimmed so the separator added in the format below is not doubled.
                SourceFolder = SourceFolder.TrimEnd(Path.DirectorySeparatorChar);
                String baseName = Path.GetFileNameWithoutExtension(fileName);
                String extension = Path.GetExtension(fileName);
                Int32 moreAdded = 1;

                do
                {
                    // Argument order differs from placeholder order: {1} is the folder and {0} the
                    // separator, followed by base name, counter and extension.
                    completePath = string.Format("{1}{0}{2}{3}{4}", Path.DirectorySeparatorChar, SourceFolder, baseName, moreAdded++, extension);
                } while (File.Exists(completePath));
            }

            return completePath;
        }

        /// <summary>
        /// Gzips one file into destination, overwriting any existing file; the output is a bare
        /// gzip stream, not a zip archive. The source is opened with shared read/write, so a file
        /// open elsewhere can still be read. Errors propagate to the caller.
        /// </summary>
        public static void ZipFile(String source, String destination)
        {
            using (Stream SourceStream = new FileStream(source, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (Stream DestinationStream = File.Create(destination))
                {
                    using (Stream zippedStream = new GZipStream(DestinationStream, CompressionMode.Compress))
                    {
                        Byte[] buffer = new Byte[1024];
                        int bytesread;

                        while ((bytesread = SourceStream.Read(buffer, 0, buffer.Length)) > 0)
                            zippedStream.Write(buffer, 0, bytesread);
                    }
                }
            }
        }

        /// <summary>
        /// Reverses ZipFile. The destination is created or truncated before the source is opened,
        /// and errors propagate.
        /// </summary>
        public static void UnzipFile(String source, String destination)
        {
            using (Stream DestinationStream = File.Create(destination))
            {
                using (Stream SourceStream = new FileStream(source, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    using (Stream zippedStream = new GZipStream(SourceStream, CompressionMode.Decompress))
                    {
                        byte[] buffer = new byte[1024];
                        int bytesread;

                        while ((bytesread = zippedStream.Read(buffer, 0, buffer.Length)) > 0)
                            DestinationStream.Write(buffer, 0, bytesread);
                    }
                }
            }
        }

        /// <summary>
        /// Find the element type from an generic IEnumerable interface. Used to dynamically find the type of objects inside a collection.
        /// </summary>
        /// <param name="seqType">The type to look for the generic IEnumerable interface</param>
        public static Type GetElementType(Type seqType)
        {
            // For example, List<int> and int[] both give int, while string and a type with no
            // IEnumerable<> give the type itself.
            Type IEnum = FindIEnumerable(seqType);
            if (IEnum == null)
                return seqType;
            return IEnum.GetGenericArguments()[0];
        }

        /// <summary>
        /// Returns the type of the Item property of a collection type.
        /// </summary>
        /// <param name="collectionType">The collection type</param>
        /// <returns>The type of the collection's elements</returns>
        public static Type GetElementTypeByPropertyName(Type collectionType)
        {
            // Item is the name C# gives an indexer, so List<Foo> gives Foo. GetProperty throws
            // when several Item indexers exist, and a type without one yields null here, so the
            // PropertyType access throws.
            return collectionType.GetProperty("Item").PropertyType;
        }

        /// <summary>
        /// Finds the IEnumerable type from the parent or direct child.
        /// </summary>
        static Type FindIEnumerable(Type seqType)
        {
            // String is excluded so that it is not treated as a sequence of char.
            if (seqType == null || seqType == typeof(String))
                return null;

            if (seqType.IsArray)
                return typeof(IEnumerable<>).MakeGenericType(seqType.GetElementType());

            // Each generic argument is tried first, so List<Foo> matches IEnumerable<Foo> at once.
            // Dictionary<K,V> matches neither K nor V, so it falls through to the interface
            // search, which finds IEnumerable<KeyValuePair<K,V>>.
            if (seqType.IsGenericType)
            {
                foreach (Type arg in seqType.GetGenericArguments())
                {
                    Type ienum = typeof(IEnumerable<>).MakeGenericType(arg);
                    if (ienum.IsAssignableFrom(seqType))
                    {
                        return ienum;
                    }
                }
            }

            // Each interface is searched recursively and the first hit wins. For a type that
            // implements IEnumerable<> for several element types, the result follows the order
            // GetInterfaces returns.
            Type[] ifaces = seqType.GetInterfaces();
            if (ifaces != null && ifaces.Length > 0)
            {
                foreach (Type iface in ifaces)
                {
                    Type ienum = FindIEnumerable(iface);
                    if (ienum != null) 
                        return ienum;
                }
            }

            // Walks up the base classes, stopping before object.
            if (seqType.BaseType != null && seqType.BaseType != typeof(object))
            {
                return FindIEnumerable(seqType.BaseType);
            }

            return null;
        }

        public static DateTime DateTimeRound(DateTime dt, TimeSpan d)
        {
            // Rounds to the nearest multiple of d, with halves going up, by adding half of d
            // before the integer division. With d of 15 minutes, 10:07:30 gives 10:15 and 10:07:29
            // gives 10:00. The result has DateTimeKind.Unspecified, and a zero d throws
            // DivideByZeroException.
            return new DateTime((dt.Ticks + d.Ticks / 2) / d.Ticks * d.Ticks);
        }

        public static String GetUniqueCollectionDataName(System.Collections.IList collection)
        {
            // Starts at Count+1, so a list holding two Layer items first tries "Layer 3". If any
            // item's trimmed Name matches case-insensitively, the counter goes up and the whole
            // list is checked again.
            int counter = collection.Count + 1;
            Type collectionType = GetElementTypeByPropertyName(collection.GetType());
            string tempUniqueName = collectionType.Name + " {0}";

            try
            {
                // The element type needs a string Name property. Without one, nameProperty is null
                // and reading the first element throws; the error is logged and the current
                // counter is used. An empty list never reads a name and gives counter 1.
                PropertyInfo nameProperty = collectionType.GetProperty("Name");
                while (true)
                {
                    bool nameTaken = false;
                    foreach (object checkElement in collection)
                    {
                        string name = nameProperty.GetValue(checkElement, null) as string;
                        if (name != null && string.Compare(name.Trim(), String.Format(tempUniqueName, counter), true) == 0)
                        {
                            nameTaken = true;
                        }
                    }

                    if (nameTaken == false)
                    {
                        break;
                    }

                    counter++;
                }
            }
            catch (Exception e)
            {
                Logger.Log.Debug(e);
            }

            return String.Format(tempUniqueName, counter);
        }

        public static object AddCollectionData(System.Collections.IList collection, Boolean emptyName = false)
        {
            object returnObject = null;

            try
            {
                if (collection != null)
                {
                    Type collectionType = collection.GetType();
                    Type nestedType = GetElementTypeByPropertyName(collectionType);

                    // The element type needs a public parameterless constructor and a settable
                    // Name property. The name is worked out before Add, so the new item is not
                    // counted against itself.
                    returnObject = Activator.CreateInstance(nestedType);
                    nestedType.GetProperty("Name").SetValue(returnObject, emptyName ? String.Empty : GetUniqueCollectionDataName(collection), null);
                    // Add is called through the public method of the runtime type. The method
                    // returns the new item, or null when collection is null or creation fails;
                    // errors are logged.
                    collectionType.GetMethod("Add").Invoke(collection, new[] { returnObject });
                }
            }
            catch (Exception e)
            {
                Logger.Log.Debug(e);
            }
            return returnObject;
        }

        public static void RemoveCollectionData(System.Collections.IList collection, object[] elements)
        {
            try
            {
                // Remove is looked up on the runtime type and called once per element in order.
                // The first exception stops the remaining removals and is logged.
                MethodInfo removeMethod = collection.GetType().GetMethod("Remove");
                foreach (object element in elements)
                {
                    removeMethod.Invoke(collection, new[] { element });
                }
            }
            catch (Exception e)
            {
                Logger.Log.Debug(e);
            }
        }
    }
}
