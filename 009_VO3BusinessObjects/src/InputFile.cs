using VALRENO;
using VALRENO.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Windows.Media;
using VO3.BusinessObjects.Otthymo.DesignStorms;
using System.Windows.Controls.WpfPropertyGrid;
using VO3.BusinessObjects.SWMM.Hydrology;

namespace VO3.BusinessObjects {
  /// <summary>
  /// Input file of a rain gauge whose time-series values are held compressed in a byte array; the
  /// data contract persists only the fields marked DataMember, so selection and the dummy-storm
  /// flag are not saved.
  /// </summary>
  [DataContract]
  [KnownType(typeof(SWMMStorm))]
  [CategoryOrderAttribute("General", 0)]
  [CategoryOrderAttribute("Parameter", 1)]
  [CategoryOrderAttribute("TIME SERIES", 10)]
  [CategoryOrderAttribute("DATA FILE", 11)]
  [CategoryOrderAttribute("Misc", 999)]
  public class InputFile : VALRENOObject {
    [DataMember]
    private Guid _id;
    [DataMember]
    private string _name;
    [DataMember]
    private string _description;
    [DataMember]
    private RainGauge _rainGauge;
    [DataMember]
    private byte[] _serializedData;
    [DataMember]
    private Color? _color;
    [DataMember]
    private Guid _glyphId;
    private bool _isSelected;
    private bool _isDummyStorm;
    [DataMember]
    private int _index;



    [Browsable(false)]
    public Guid Id {
      get { return _id; }
      set { _id = value; }
    }

    /// <summary>
    /// InputFile Name.
    /// </summary>
    [Category("General")]
    [DisplayName("Name")]
    [Description("Name of file")]
    [PropertyOrder(1)]
    public string Name {
      get { return _name; }
      set {
        SetModified(_name, value);
        _name = value;
        OnPropertyChanged("Name");
      }
    }

    /// <summary>
    /// InputFile Description
    /// </summary>
    [Category("General")]
    [DisplayName("Description")]
    [Description("Description of file")]
    [PropertyOrder(2)]
    public string Description {
      get { return _description; }
      set {
        SetModified(_description, value);
        _description = value;
        OnPropertyChanged("Description");
      }
    }

    [Browsable(false)]
    public RainGauge RainGauge {
      get { return _rainGauge; }
      set {
        if (value != _rainGauge) {
          _rainGauge = value;
          OnPropertyChanged("RainGauge");
        }
      }
    }

    [Browsable(false)]
    public int InputFileIndex {
      get {
        if (RainGauge != null) {
          return RainGauge.InputFiles.IndexOf(this);
        }
        return -1;
      }
    }

    /// <summary>
    /// Display index in the list view.
    /// </summary>
    [Browsable(false)]
    public int Index {
      get { return _index; }
      set {
        if (_index == value)
          return;
        _index = value;
        OnPropertyChanged("Index");
      }
    }

    /// <summary>
    /// Returns true if this TreeViewItem is selected, false otherwise.
    /// </summary>
    [Browsable(false)]
    public bool IsSelected {
      get { return _isSelected; }
      set {
        if (value != _isSelected) {
          _isSelected = value;
          OnPropertyChanged("IsSelected");
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this TreeViewItem is expanded.
    /// </summary>
    [Browsable(false)]
    public bool IsExpanded { get; set; }

    [Browsable(false)]
    public bool IsDummyStorm {
      get { return _isDummyStorm; }
      set { _isDummyStorm = value; }
    }

    /// <summary>
    /// Returns a List of DataValue objects derived from the SerializedData.
    /// </summary>
    [Browsable(false)]
    public virtual List<DataValue> DataValues {
      // Each read decompresses a new list, so editing the returned list changes nothing until it
      // is assigned back through the setter.
      get { return SerializedData.CompressedDeserialize<List<DataValue>>(); }
      set {
        // Assigning replaces the stored bytes; a null list is passed straight to the serializer.
        SerializedData = value.CompressedSerialize();
        OnPropertyChanged("DataValues");
      }
    }

    [Browsable(false)]
    public Color? Color {
      get { return _color; }
      set {
        if (_color == value)
          return;
        _color = value;
        OnPropertyChanged("Color");
      }
    }

    [Browsable(false)]
    public byte[] SerializedData {
      get { return _serializedData; }
      set { _serializedData = value; }
    }

    [Browsable(false)]
    [ReadOnly(true)]
    public Guid GlyphId {
      get { return _glyphId; }
      set { _glyphId = value; }
    }

    public InputFile(string name, string description, RainGauge raingauge = null) {
      _id = Guid.NewGuid();
      _name = name;
      _description = description;
      _rainGauge = raingauge;
    }


    /// <summary>
    /// The rain gauge is detached before the base clone so the copy does not drag the gauge and its
    /// other files along, then both gauge and state are restored on this object.
    /// </summary>
    public override VALRENOObject Clone() {
      RainGauge cachedRainGauge = RainGauge;
      State cachedState = State;
      RainGauge = null;
      InputFile result = (InputFile)base.Clone();
      // The clone gets a new Id, so it never compares equal to its source.
      result._id = Guid.NewGuid();
      RainGauge = cachedRainGauge;
      State = cachedState;
      return result;
    }

    /// <summary>
    /// Equality is by Id only.
    /// </summary>
    public override bool Equals(object obj) {
      if (!(obj is InputFile))
        return false;
      return Id == ((InputFile)obj).Id;
    }

    /// <summary>
    /// GetHashCode
    /// </summary>
    public override int GetHashCode() {
      // The hash is based on Id, matching Equals.
      return Id.GetHashCode();
    }














    /// <summary>
    /// return a Storm object built from "this" and the supplied units.
    /// The InputFile (this) must be consistent with the Storm class (distributionType,
    /// storage for time series in Storm.Values[]). The supplied unit must also
    /// reflect the data already stored.
    /// </summary>
    /// <returns>null, or Storm object</returns>
    public virtual VO3.BusinessObjects.Data.Storm ConvertToStorm() {
      return null;
    }

    private static string GetString(byte[] bytes) {
      // Each char takes two bytes; an odd trailing byte is dropped from the char count.
      char[] chars = new char[bytes.Length / sizeof(char)];
      Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
      return new string(chars);
    }

    private static byte[] GetBytes(string str) {
      // Copies the raw UTF-16 code units, two bytes per char, for example "ab" gives four bytes.
      byte[] bytes = new byte[str.Length * sizeof(char)];
      Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
      return bytes;
    }

    /// <summary>
    /// Simple MD5 Hash for an enumerable collection of objects.
    /// </summary>
    /// <returns>the hash as a hex string</returns>
    public static string ComputeHash(IEnumerable<InputFile> inputFiles) {
      // Hashes each file's data, then its name and any design storm parameters, and finally hashes
      // the joined bytes, so a change in any file, in its name or in the file order changes the
      // result.
      MD5 md5 = MD5.Create();
      var bytes = new List<byte>();
      foreach (var file in inputFiles) {
        bytes.AddRange(md5.ComputeHash(file.SerializedData));
        bytes.AddRange(GetBytes(file.Name));
        if (file is DesignStorm) {
          var parameters = (file as DesignStorm).GenerateParameters();
          foreach (var p in parameters) {
            bytes.AddRange(GetBytes(p.ToString()));
          }
        }

      }

      var result = md5.ComputeHash(bytes.ToArray());

      // Returns the digest as dash-separated hex pairs.
      return BitConverter.ToString(result);
    }
  }
}
