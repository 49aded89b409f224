/*
 * Holds one serializable SWMM interface-file entry: a save/use option, a file type and a file
 * name. Each setter first passes the old and new values to SetModified, then stores the value and
 * raises a change notification. FileFilter turns the current file type into a description|pattern
 * filter string. The indexer reports validation errors, and only FileName is checked.
 */
using System;
using VALRENO;
using System.Runtime.Serialization;


namespace VO3.BusinessObjects.SWMM
{
    [DataContract]
    public class InterfaceFile : VALRENOObject
    {
    	/// <summary>
    	/// The SAVE default applies to instances built through the constructor, because
    	/// DataContractSerializer does not run field initializers when it deserializes.
    	/// </summary>
    	[DataMember]
    	InterfaceFileOption _fileOption = InterfaceFileOption.SAVE;

        public InterfaceFile()
            : base()
        {
        }
        public InterfaceFileOption FileOption
        {
            get
            {
                return _fileOption;
            }
            set
            {
                // SetModified is called before the assignment so that it still sees the previous
                // value; swapping the two lines would pass the new value as both old and new.
                SetModified(this, "FileOption", _fileOption, value);
                _fileOption = value;
                OnPropertyChanged("FileOption");
            }
        }

        [DataMember]
        FileType _fileType;
        public FileType FileType
        {
            get
            {
                return _fileType;
            }
            set
            {
                SetModified(this, "FileType", _fileType, value);
                _fileType = value;
                OnPropertyChanged("FileType");
            }
        }
        [DataMember]
        string _fileName;
        public string FileName
        {
            get
            {
                return _fileName;
            }
            set
            {
                SetModified(this, "FileName", _fileName, value);
                _fileName = value;
                OnPropertyChanged("FileName");
            }
        }
        public string FileFilter
        {
            get
            {
                // Any FileType without a case leaves the filter null.
                string filter = null;
                switch (FileType)
                {
                    case FileType.HOTSTART:
                        filter = "HotStart Files *.HSF|*.hsf";
                        break;
                    case FileType.INFLOWS:
                        filter = "Text Files *.TXT|*.txt";
                        break;
                    case FileType.OUTFLOWS:
                        filter = "Text Files *.TXT|*.txt";
                        break;
                    case FileType.RAINFALL:
                        filter = "Rainfall Files *.RFF|*.rff";
                        break;
                    case FileType.RUNOFF:
                        filter = "Runoff Files *.ROF|*.rof";
                        break;
                    case FileType.RDII:
                        filter = "Text Files *.TXT|*txt";
                        break;
                }
                return filter;
            }
        }

        #region IDataErrorInfo Members

        public override string this[string propertyName]
        {
            get
            {
                // A null or empty propertyName validates every rule. Messages are joined with
                // newlines and the trailing newline is trimmed, so an empty FileName yields just
                // the resource message and a valid object yields an empty string.
                string result = string.Empty;
                if (string.IsNullOrEmpty(propertyName) || propertyName == "FileName")
                {
                    if (string.IsNullOrEmpty(FileName))
                    {
                        result += VO3.BusinessObjects.Properties.Resources.INTERFACE_E_NAME + Environment.NewLine;
                    }
                }
                return result.TrimEnd("\r\n".ToCharArray());
            }
        }
        #endregion

        

        public override string ToString()
        {
            // Returns null while FileName is unset.
            return FileName;
        }


    }
}
