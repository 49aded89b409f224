/*
 * Abstract base for library tree items that holds name, description, source file path and
 * expansion state, each raising change notification only when its value actually changes. Each new
 * instance first asks the shared DB context for a fresh name keyed by its entity type. A copy then
 * overwrites the name and description with those of the source item. Subclasses must supply Order
 * and Remove, and may override ResetItems and setNameAsFileName.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Core.Objects;
using System.IO;
using System.Windows.Controls.WpfPropertyGrid;
using GongSolutions.Wpf.DragDrop;

namespace StormLibrary.BusinessObjects
{
    /// <summary>
    /// StormLibraryTreeItem.
    /// </summary>
    [Serializable]
    public abstract class StormLibraryItem : StormLibraryBase
    {
        /// <summary>
        /// The fields start as empty strings rather than null, so the Equals calls in the setters
        /// do not throw on the first assignment.
        /// </summary>
        private string _name = string.Empty;
        private string _description = string.Empty;
        private string _sourceFilePath = string.Empty;

        #region Constructor

        /// <summary>
        /// ctr
        /// </summary>
        public StormLibraryItem(StormLibraryItem existingItem)
        {
            // Runs before the null check, so a copy also queries the DB context, and the generated
            // name is then replaced by the source item's name.
            getNewName();
            if (existingItem == null)
            {
                return;
            }

            Name = existingItem.Name;
            Description = existingItem.Description;
        }

        #endregion

        #region Properties

        /// <summary>
        /// unique id
        /// </summary>
        [Browsable(false)]
        public long Id { get; set; }

        [PropertyOrder(0)]
        public string Name
        {
            get { return _name; }
            set
            {
                // A null value is ignored and the old name is kept; an equal value skips the
                // notification.
                if (value == null || _name.Equals(value))
                {
                    return;
                }

                _name = value;
                OnPropertyChanged("Name");
            }
        }

        [PropertyOrder(1)]
        public string Description
        {
            get { return _description; }
            set
            {
                if (value == null || _description.Equals(value))
                {
                    return;
                }

                _description = value;
                OnPropertyChanged("Description");
            }
        }

        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        [System.ComponentModel.Browsable(false)]
        private Type Type
        {
            // GetObjectType maps an Entity Framework proxy type to its entity type, so name
            // generation is keyed by the real class.
            get { return ObjectContext.GetObjectType(GetType()); }
        }

        private bool _isExpanded;
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        [Browsable(false)]
        public bool IsExpanded
        {
            get
            {
                return _isExpanded;
            }
            set
            {
                if (_isExpanded == value)
                    return;

                _isExpanded = value;
                OnPropertyChanged("IsExpanded");
            }
        }

        [Browsable(false)]
        [NotMapped]
        public string SourceFilePath
        {
            get
            {
                return _sourceFilePath;
            }
            set
            {
                if (_sourceFilePath.Equals(value))
                {
                    return;
                }

                _sourceFilePath = value;
                OnPropertyChanged("SourceFilePath");
            }
        }

        [NotMapped]
        [System.ComponentModel.Browsable(false)]
        public abstract int Order { get; }
        #endregion

        #region Methods

        /// <summary>
        /// Name becomes the source file's name without its extension; when the file does not exist,
        /// the helper returns "" and Name is left unchanged.
        /// </summary>
        public virtual void setNameAsFileName()
        {
            var fileName = getFileName(this.SourceFilePath);
            if (!string.IsNullOrEmpty(fileName))
            {
                Name = fileName;
            }
        }
        /// <summary>
        /// Returns "" when the file does not exist; for "storm.dat" it returns "storm".
        /// </summary>
        protected static string getFileName(string filePath)
        {
            if (!File.Exists(filePath))
            {
                return "";
            }
            FileInfo fi = new FileInfo(filePath);
            int extensionIndex = fi.Name.IndexOf(fi.Extension);
            // The length check is needed because, with no extension, Extension is "" and
            // IndexOf("") returns 0, so Remove(0) would return an empty name; such files keep
            // their full name.
            if (extensionIndex > -1 && fi.Extension.Length > 0)
            {
                return fi.Name.Remove(extensionIndex);
            }
            else
            {
                return fi.Name;
            }
        }
        public void getNewName()
        {
            // Passes the unwrapped entity type and an empty string to the context's name
            // generator.
            Name = StormLibrary.Singleton.DBContext.getNewName(Type, "");
        }

        public override string ToString()
        {
            return string.Format("Name = {0}, Description = {1}", Name, Description);
        }

        public abstract void Remove();

        /// <summary>
        /// Reset Children Data
        /// </summary>
        public virtual void ResetItems()
        { 
           
        }

        #endregion
    }
}
