/*
 * Small helper types for the schema layer: a named WPF folder node whose Content is a dependency
 * property, and a message entry that is marked as either an error or a warning.
 */
using System.Collections.Generic;
using System.Windows;
using System.Collections;
using System.Collections.ObjectModel;

namespace VO3.BusinessObjects.Schema
{
    public class Folder : DependencyObject
    {
        public string Name { get; private set; }
        public ICollection Content
        {
            get { return (ICollection)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }
        /// <summary>
        /// Registered without metadata, so the default value is null; the constructor gives each
        /// instance its own new collection rather than one shared default.
        /// </summary>
        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register("Content", typeof(ICollection), typeof(Folder));

        public Folder(string name)
        {
            Name = name;
            Content = new Collection<object>();
        }
    }

    public class VALRENOErrorWarning
    {
        public string Message { get; set; }
        public Glyph Glyph { get; set; }
        public bool IsError { get; set; }
        /// <summary>
        /// Called with only a message, the entry is an error with a null Glyph.
        /// </summary>
        public VALRENOErrorWarning(string message, Glyph glyph = null, bool isError = true)
        {
            Message = message;
            this.Glyph = glyph;
            IsError = isError;
        }
    }
}
