/*
 * Holds a file reference that keeps working when the saved document moves. Serialization writes
 * AbsolutePath and a RelativePath computed against the save file. On load, the relative text is
 * kept so that CurrentFilePath can resolve it against the document's folder, replacing
 * AbsolutePath when that file exists and otherwise falling back to it. SaveFilePath, which is not
 * serialized, supplies the document path that both directions rely on.
 */
using Pri.LongPath;
using System;
using System.Runtime.Serialization;

namespace VALRENO
{
    [DataContract]
    public class RelativeFilePath
    {
        public Func<string> SaveFilePath { get; set; }

        public string DirectoryPath
        {
            get
            {
                string path = string.Empty;

                if (!string.IsNullOrEmpty(SaveFilePath()))
                {
                    path = new FileInfo(SaveFilePath()).Directory.FullName;
                }

                return path;
            }
        }

        public string CurrentFilePath
        {
            get
            {
                if (!string.IsNullOrEmpty(this._relativeFilePath))
                {
                    try
                    {
                        FileInfo file = new FileInfo(DirectoryPath + System.IO.Path.DirectorySeparatorChar + this._relativeFilePath);

                        if (file.Exists)
                        {
                            AbsolutePath = file.FullName;
                        }
                    }
                    catch
                    {
                    }
                }

                return AbsolutePath ?? string.Empty;
            }
            set
            {
                AbsolutePath = value;
                // Clearing the relative path stops the next read from replacing the value just
                // set.
                this._relativeFilePath = string.Empty;
            }
        }

        [DataMember]
        public string RelativePath
        {
            get
            {
                // Without a save path or an absolute path, AbsolutePath is written as it is.
                return AbsolutePath == null || SaveFilePath == null || string.IsNullOrEmpty(SaveFilePath()) ? AbsolutePath : Functions.MakeRelativePath(SaveFilePath(), AbsolutePath);
            }
            set
            {
                this._relativeFilePath = value;
            }
        }

        [DataMember]
        public string AbsolutePath { get; set; }

        private string _relativeFilePath = string.Empty;

        public override string ToString()
        {
            return this.CurrentFilePath.ToString();
        }
    }
}
