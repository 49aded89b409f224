/*
 * Serializable label holding a list of property strings, an optional colour and a show flag, with
 * change notifications through the base object. The colour is exposed both as a nullable Color and
 * as a brush. The brush is serialized under its own name, and on assignment it only fills the
 * colour when none is set.
 */
using VALRENO;
using VALRENO.Common;
using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.Windows.Media;

namespace VO3.BusinessObjects
{
    [DataContract()]
    public class Label : VALRENOObject
    {
        [DataMember()]
        ObservableCollection<string> _properties;
        [DataMember()]
        private Color? _color;

        [DataMember()]
        private Boolean _isShowLabel;

        public static Color DEFAULT_LABEL_COLOR = System.Windows.Media.Color.FromRgb(224, 121, 39);

        public Boolean IsShowLabel
        {
            // Example: with the flag set but no properties listed, this returns false. Reading
            // Properties here creates the collection if needed.
            get { return _isShowLabel && Properties.Count > 0; }
            set
            {
                _isShowLabel = value;
                OnPropertyChanged("IsShowLabel");
            }
        }

        public Label()
        {
            // Set through the property so both Color and LabelColor notifications fire.
            Color = DEFAULT_LABEL_COLOR;
            IsShowLabel = false;
        }
        public ObservableCollection<string> Properties
        {
            get
            {
                // Created on demand, which also covers a null assigned through the setter. The
                // setter raises no notification.
                if (_properties == null)
                {
                    _properties = new ObservableCollection<string>();
                }
                return _properties;
            }

            set
            {
                _properties = value;
            }
        }

        public Color? Color
        {
            get { return _color; }
            set
            {
                _color = value;
                OnPropertyChanged("Color");
                // LabelColor is derived from the colour, so it is notified too.
                OnPropertyChanged("LabelColor");
            }
        }

        [DataMember(Name = "_labelColor")]
        public SolidColorBrush LabelColor
        {
            get { return StaticColorBrush.GetColorBrush(_color); }
            set
            {
                if (value != null)
                {
                    // An existing colour wins, and a null brush is ignored.
                    if (!Color.HasValue)
                    {
                        _color = value.Color;
                    }
                }
            }
        }

        public override string ToString()
        {
            // Returns the number of listed properties, e.g. "3".
            return Properties.Count.ToString();
        }
    }
}
