namespace VALRENO
{
    using System;
    using System.Xml.Serialization;
    using System.Runtime.Serialization;
    using System.Collections.Generic;
    using System.Linq;
    using System.ComponentModel;


    /// <summary>
    /// Keeps the information of copy, delete and edit of objects created dinamically.
    /// </summary>
    [XmlRoot("VALRENO.VALRENOObject"), Serializable, DataContract(IsReference = true)]
    public class VALRENOObject : INotifyPropertyChanged, IDataErrorInfo, IEditableObject, IExtensibleDataObject
    {
        #region Fields

        [DataMember]
        private State _state;
        private System.Collections.Generic.Dictionary<string, object> _cachedValues;
        private UndoRedo _undoRedo;
        private static Dictionary<Type, Dictionary<string, System.Reflection.PropertyInfo>> _propertyInfoDictionary;
        private System.Runtime.Serialization.ExtensionDataObject _theData;

        #endregion

        #region Properties

        /// <summary>
        /// Enable or not undo / redo from model object
        /// </summary>
        [Browsable(false)]
        public static bool EnableUndoRedo { get; set; }

        /// <summary>
        /// Gets or sets State.
        /// </summary>
        [Browsable(false)]
        public virtual State State
        {
            get { return _state; }
            set { _state = value; }
        }

        /// <summary>
        /// Default implementation of UndoRedo.
        /// </summary>
        [Browsable(false)]
        public virtual UndoRedo UndoRedo
        {
            get
            {
                _undoRedo = _undoRedo ?? new UndoRedo();

                return _undoRedo;
            }
        }

        /// <summary>
        /// Dictionary with all PropertyInfo from all classes that inherit CEGOBject
        /// </summary>
        [Browsable(false)]
        public Dictionary<Type, Dictionary<string, System.Reflection.PropertyInfo>> PropertyInfoDictionary
        {
            get
            {
                _propertyInfoDictionary = _propertyInfoDictionary ?? new Dictionary<Type, Dictionary<string, System.Reflection.PropertyInfo>>();

                return _propertyInfoDictionary;
            }
        }

        [Browsable(false)]
        public virtual ExtensionDataObject ExtensionData
        {
            get => _theData;
            set => _theData = value;
        }

        /// <summary>
        /// Gets the runtime type of this object.
        /// </summary>
        [Browsable(false)]
        public Type ThisType => GetType();

        [Browsable(false)]
        public string ToStringProperty => ToString();

        #endregion

        /// <summary>
        /// Set as modified a business object, keep all undo redo command and all pereperties changed of de object.
        /// </summary>
        /// <param name="currentValue">The current value of the object's property</param>
        /// <param name="newValue">New value of the object's property</param>
        public void SetModified(object currentValue, object newValue)
        {
            // Only a change from a non-null value counts here; a change from null to a value
            // leaves the state unchanged, unlike the four-argument overload.
            if (_state != State.New && currentValue != null
                && !currentValue.Equals(newValue))
            {
                _state = State.Unsave;
            }
        }

        /// <summary>
        /// Set as modified a business object, keep all undo redo command and all pereperties changed of de object.
        /// </summary>
        /// <param name="businessObject">Current business object</param>
        /// <param name="propertyName">Property name</param>
        /// <param name="currentValue">The current value of the object's property</param>
        /// <param name="newValue">New value of the object's property</param>
        public void SetModified(VALRENOObject businessObject, string propertyName, object currentValue, object newValue)
        {
            if ((currentValue == null && newValue != null)
                || (currentValue != null && !currentValue.Equals(newValue)))
            {
                // A New object stays New so that it is still treated as never saved.
                if (_state != State.New)
                    _state = State.Unsave;

                // EnableUndoRedo is static, so it switches history recording on or off for every
                // business object at once.
                if (EnableUndoRedo)
                    this.UndoRedo.InsertUndoRedo(new PropertyEditedCommand(businessObject, propertyName, currentValue, newValue), false);
            }
        }

        /// <summary>
        /// Get the properyt value from the property name.
        /// Use this method to get values from nested properties (e.g.: Rental.Client.Name)
        /// This is NOT case sensitive.
        /// </summary>
        /// <param name="propertyName">Property name to be searched</param>
        /// <returns>The current value from property name</returns>
        public object GetPropertyValue(string propertyName)
        {
            object value = null;
            try
            {
                // Property lookups are cached once per runtime type in a static dictionary keyed
                // by lower-case name; if two properties differ only by case, the first one
                // returned by reflection wins.
                this.AddCurrentPropertyInfo();

                // An index greater than 0 is required, so a name starting with a dot is treated as
                // a plain name and not split.
                if (propertyName.IndexOf('.') > 0)
                {
                    var currentPropertyName = propertyName.Substring(0, propertyName.IndexOf('.'));
                    if (PropertyInfoDictionary[this.GetType()].ContainsKey(currentPropertyName.ToLower().ToLower()))
                    {
                        var currentObject = PropertyInfoDictionary[this.GetType()][currentPropertyName.ToLower()].GetValue(this, null);
                        if (currentObject is VALRENOObject)
                        {
                            // Only the first segment is resolved here; the remainder is passed on
                            // recursively to the nested object.
                            value = (currentObject as VALRENOObject).GetPropertyValue(propertyName.Substring(propertyName.IndexOf('.') + 1));
                        }
                    }
                }
                else if (PropertyInfoDictionary[this.GetType()].ContainsKey(propertyName.ToLower()))
                {
                    value = PropertyInfoDictionary[GetType()][propertyName.ToLower()].GetValue(this, null);
                }
            }
            catch (Exception)
            {
            }

            return value;
        }

        /// <summary>
        /// Set the property value from a property name.
        /// Use this method to set values to nested properties (e.g.: Rental.Client.Name)
        /// This is NOT case sensitive.
        /// </summary>
        /// <param name="propertyName">The property name that will be set the value.</param>
        /// <param name="value">The new property value.</param>
        /// <returns>True if sucessful set the new property value.</returns>
        public bool SetPropertyValue(string propertyName, object value)
        {
            bool ret = false;
            try
            {
                this.AddCurrentPropertyInfo();

                if (propertyName.IndexOf('.') > 0)
                {
                    var currentPropertyName = propertyName.Substring(0, propertyName.IndexOf('.'));
                    var currentObject = PropertyInfoDictionary[this.GetType()][currentPropertyName.ToLower()].GetValue(this, null);
                    if (currentObject is VALRENOObject)
                    {
                        ret = (currentObject as VALRENOObject).SetPropertyValue(propertyName.Substring(propertyName.IndexOf('.') + 1), value);
                    }
                }

                if (PropertyInfoDictionary[this.GetType()].ContainsKey(propertyName.ToLower()))
                {
                    var propertyInfo = PropertyInfoDictionary[GetType()][propertyName.ToLower()];
                    if (value is IConvertible)
                    {
                        // A generic property type is treated as Nullable<T>, so the value is
                        // converted to T before assignment.
                        if (propertyInfo.PropertyType.IsGenericType)
                        {
                            propertyInfo.SetValue(this, Convert.ChangeType(value, Nullable.GetUnderlyingType(propertyInfo.PropertyType)), null);
                        }
                        else
                        {
                            propertyInfo.SetValue(this, Convert.ChangeType(value, propertyInfo.PropertyType), null);
                        }
                    }
                    else
                    {
                        // Values that are not IConvertible, including null, are assigned as they
                        // are.
                        propertyInfo.SetValue(this, value, null);
                    }
                    ret = true;
                }
            }
            catch (Exception)
            {
            }

            return ret;
        }

        private void AddCurrentPropertyInfo()
        {
            if (!PropertyInfoDictionary.ContainsKey(this.GetType()))
            {
                var propertyDictionaryInfo = new Dictionary<string, System.Reflection.PropertyInfo>();
                foreach (var p in this.GetType().GetProperties())
                {
                    if (!propertyDictionaryInfo.ContainsKey(p.Name.ToLower()))
                        propertyDictionaryInfo.Add(p.Name.ToLower(), p);
                }
                PropertyInfoDictionary.Add(this.GetType(), propertyDictionaryInfo);
            }
        }

        /// <summary>
        /// Get the property name
        /// </summary>
        /// <param name="expression">The lambda expression that fetch the property name</param>
        /// <returns>The property name</returns>
        public static string GetPropertyName<T>(System.Linq.Expressions.Expression<Func<T>> expression)
        {
            // Only works for a plain member access such as () => Name; any other lambda body
            // throws InvalidCastException.
            return ((System.Linq.Expressions.MemberExpression)expression.Body).Member.Name;
        }

        /// <summary>
        /// Parses the int32.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>Returns the int32 value</returns>
        protected int ParseInt32(string value)
        {
            return Convert.ToInt32(Convert.ToDecimal(value));
        }

        /// <summary>
        /// Clone an existing business object.
        /// </summary>
        /// <returns>A cloned VALRENOObject</returns>
        public virtual VALRENOObject Clone()
        {
            VALRENOObject ret = null;
            try
            {
                ret = (VALRENOObject)VALRENO.Functions.Clone(this);
                // A clone is marked New because it has never been stored.
                ret.State = State.New;
            }
            catch (Exception)
            {
            }

            return ret;
        }

        /// <summary>
        /// Get properties info between interface INotifyPropertyChanged and IDataErrorInfo.
        /// </summary>
        /// <returns>Properties and Property's type with the business object</returns>
        public virtual Dictionary<string, bool> GetPropertiesAndBrowsables()
        {
            return null;
        }

        /// <summary>
        /// Get properties info between interface INotifyPropertyChanged and IDataErrorInfo.
        /// </summary>
        /// <returns>Properties and Property's type with the business object</returns>
        public virtual Dictionary<string, bool> GetPropertiesAndReadOnlys()
        {
            return null;
        }

        /// <summary>
        /// Filter the dictionary [property's name - type] if contains in the dictionary values of GetPropertiesAndBrowsables().
        /// Get two dictionaries (<see cref="VALRENO.VALRENOObject"/>.GetPropertiesAndBrowsables and dictionary) and search the keys strings of <see cref="VALRENO.VALRENOObject"/>.GetPropertiesAndBrowsables dictionary in values string of dictionary and remove from dictionary that are not in <see cref="VALRENO.VALRENOObject"/>.GetPropertiesAndBrowsables
        /// </summary>
        /// <param name="dictionary">Dictionary to be filtered</param>
        /// <returns>The dictionary that don't conain GetPropertiesAndBrowsables</returns>
        public Dictionary<string, bool> FilterBrowsableDictionary(ref Dictionary<string, bool> dictionary)
        {
            var getPropertiesAndBrowsables = GetPropertiesAndBrowsables();
            if (getPropertiesAndBrowsables != null)
            {
                foreach (var bussinesObjectProperties in getPropertiesAndBrowsables.Keys)
                {
                    // An entry is overwritten only when it is missing or currently true, so a
                    // false already in the dictionary is never turned back to true.
                    if (!dictionary.ContainsKey(bussinesObjectProperties) || dictionary[bussinesObjectProperties])
                        dictionary[bussinesObjectProperties] = getPropertiesAndBrowsables[bussinesObjectProperties];
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Filter the dictionary [property's name - type] if contains in the dictionary values of GetPropertiesAndReadOnlys().
        /// Get two dictionaries (<see cref="VALRENO.VALRENOObject"/>.GetPropertiesAndReadOnlys and dictionary) and search the keys strings of <see cref="VALRENO.VALRENOObject"/>.GetPropertiesAndReadOnlys dictionary in values string of dictionary and remove from dictionary that are not in <see cref="VALRENO.VALRENOObject"/>.GetPropertiesAndReadOnlys
        /// </summary>
        /// <param name="dictionary">Dictionary to be filtered</param>
        /// <returns>The dictionary that don't conain GetPropertiesAndReadOnlys</returns>
        public Dictionary<string, bool> FilterReadyOnlyDictionary(ref Dictionary<string, bool> dictionary)
        {
            var getPropertiesAndReadOnlys = GetPropertiesAndReadOnlys();
            if (getPropertiesAndReadOnlys != null)
            {
                foreach (var bussinesObjectProperties in getPropertiesAndReadOnlys.Keys)
                {
                    if (!dictionary.ContainsKey(bussinesObjectProperties) || dictionary[bussinesObjectProperties])
                        dictionary[bussinesObjectProperties] = getPropertiesAndReadOnlys[bussinesObjectProperties];
                }
            }
            return dictionary;
        }

        public virtual void OnPropertyChanged(String name)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #region IDataErrorInfo

        /// <summary>
        /// Gets the error.
        /// </summary>
        [Browsable(false)]
        public string Error
        {
            // Passing null to the indexer is the convention for asking for all errors of the
            // object.
            get { return this[null]; }
        }

        /// <summary>
        /// Gets the errors.
        /// </summary>
        /// <returns>A vector with errors</returns>
        public string[] GetErrors()
        {
            return Error.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// No Indexer implement for VALRENOObject
        /// </summary>
        [Browsable(false)]
        public virtual string this[string columnName]
        {
            get { return string.Empty; }
        }
        #endregion

        #region IWarningInfo

        /// <summary>
        /// Implementation of IWarningInfo
        /// </summary>
        [Browsable(false)]
        public string Warning
        {
            get { return this.GetWarnings(null); }
        }

        /// <summary>
        /// Get warnings from specified propertyName
        /// </summary>
        /// <param name="propertyName">
        /// If is null, the error string will return all errors businessobject.
        /// </param>
        /// <returns>A string with all warnings of the propertyName.</returns>
        public virtual string GetWarnings(string propertyName)
        {
            return string.Empty;
        }

        /// <summary>
        /// Get Warnings from all properties
        /// </summary>
        /// <returns>Return an array of string with all warnings from all propriedades</returns>
        public string[] GetWarnings()
        {
            return this.Warning.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }

        #endregion

        /// <summary>
        /// Cache the object's current property values if it's not in edit state.
        /// </summary>
        public void BeginEdit()
        {
            // A second BeginEdit while editing keeps the first snapshot, so CancelEdit always
            // returns to the values from the start of the edit.
            if (this._cachedValues != null)
            {
                return;
            }

            var props = this.GetType().GetProperties();
            this._cachedValues = new Dictionary<string, object>(props.Length - 1);
            for (int i = 0; i < props.Length; i++)
            {
                // Only properties with a public setter are cached, since only those can be
                // restored.
                if (null != props[i].GetSetMethod())
                {
                    object val = props[i].GetValue(this, null);
                    this._cachedValues.Add(props[i].Name, val);
                }
            }
        }

        /// <summary>
        /// Restore the object's properties to the cached values and exit the edit state.
        /// </summary>
        public void CancelEdit()
        {
            if (this._cachedValues == null)
            {
                return;
            }
            var props = this.GetType().GetProperties();

            for (int i = 0; i < props.Length; i++)
            {
                if (null != props[i].GetSetMethod())
                {
                    object val = this._cachedValues[props[i].Name];
                    // Null cached values are always written back; other values are written only
                    // when they differ, avoiding needless change notifications.
                    if (val == null || !val.Equals(props[i].GetValue(this, null)))
                    {
                        props[i].SetValue(this, val, null);
                    }
                }
            }

            // Clearing the cache ends the edit state so the next BeginEdit takes a fresh snapshot.
            this._cachedValues = null;
        }

        /// <summary>
        /// Clear the object's cached properties and exit the edit state.
        /// </summary>
        public void EndEdit()
        {
            this._cachedValues = null;
        }
    }

    /// <summary>
    /// Undo/redo command for one property edit, holding the value before and after the change.
    /// </summary>
    public class PropertyEditedCommand : VALRENOCommand
    {
        private VALRENOObject _businessObject;
        private string _propertyName;
        private object _currentValue;
        private object _newValue;

        public PropertyEditedCommand(VALRENOObject businessObject, string propertyName, object currentValue, object newValue)
        {
            _businessObject = businessObject;
            _propertyName = propertyName;
            _currentValue = currentValue;
            _newValue = newValue;
        }

        public override bool Execute()
        {
            var isUndoRedoEnable = VALRENOObject.EnableUndoRedo;
            if (isUndoRedoEnable)
            {
                // Undo/redo recording is turned off while the setter runs so that the setter's own
                // SetModified call does not push a new command and clear the redo list; the
                // previous flag is restored afterwards.
                VALRENOObject.EnableUndoRedo = false;
            }

            // The property is looked up by its exact name, unlike GetPropertyValue which ignores
            // case.
            _businessObject.GetType().GetProperty(_propertyName).SetValue(_businessObject, _newValue, null);

            VALRENOObject.EnableUndoRedo = isUndoRedoEnable;

            return true;
        }

        public override void UnExecute()
        {
            var isUndoRedoEnable = VALRENOObject.EnableUndoRedo;
            if (isUndoRedoEnable)
            {
                VALRENOObject.EnableUndoRedo = false;
            }
            _businessObject.GetType().GetProperty(_propertyName).SetValue(_businessObject, _currentValue, null);
            VALRENOObject.EnableUndoRedo = isUndoRedoEnable;
        }

        public override string Name
        {
            get { return string.Format("Edit Property {0}", _propertyName); }
        }

        public override bool MergeWithLastCommand(VALRENOCommand lastCommand, DateTime _lastCommandTime)
        {
            bool merge = false;

            var lastCommandAsPropertyEditedCommand = lastCommand as PropertyEditedCommand;

            if (lastCommandAsPropertyEditedCommand != null && lastCommandAsPropertyEditedCommand._propertyName == _propertyName)
            {
                // Compares against the time of the previous insert, not the time this command was
                // created.
                if (DateTime.Now.Subtract(_lastCommandTime).TotalSeconds < 3)
                {
                    merge = true;
                }
            }

            return merge;
        }
    }

    /// <summary>
    /// Keeps undo and redo lists of commands; the last undo entry is the newest, the first redo
    /// entry is the next to reapply.
    /// </summary>
    public class UndoRedo : ICEGUndoRedo, INotifyPropertyChanged
    {
        #region Fields

        private System.Collections.ObjectModel.ObservableCollection<VALRENOCommand> _undoCommands = new System.Collections.ObjectModel.ObservableCollection<VALRENOCommand>();
        private System.Collections.ObjectModel.ObservableCollection<VALRENOCommand> _redoCommands = new System.Collections.ObjectModel.ObservableCollection<VALRENOCommand>();
        private DateTime _lastCommandTime = DateTime.Now;

        #endregion

        #region Properties

        public int UndoCount
        {
            get
            {
                return _undoCommands.Count;
            }
        }
        public int RedoCount
        {
            get
            {
                return _redoCommands.Count;
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<VALRENOCommand> UndoCommands
        {
            get
            {
                return _undoCommands;
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<VALRENOCommand> RedoCommands
        {
            get
            {
                return _redoCommands;
            }
        }

        #endregion

        public void Undo(int levels)
        {
            // Stops early when the list runs out, so asking for more levels than exist is
            // harmless.
            for (int i = 1; i <= levels; i++)
            {
                if (_undoCommands.Count == 0)
                    return;
                VALRENOCommand command = _undoCommands[_undoCommands.Count - 1];
                _undoCommands.Remove(command);

                // Grouped commands were applied after the head command, so they are undone newest
                // first and the head last, which leaves the value the head command started from.
                foreach (var item in Enumerable.Reverse(command.GroupedCommands))
                {
                    item.UnExecute();
                }

                command.UnExecute();
                // Inserting at index 0 keeps the most recently undone command at the front, which
                // is where Redo takes from.
                _redoCommands.Insert(0, command);
            }
        }

        public void UndoRedoToCommand(VALRENOCommand command)
        {
            int index;
            if ((index = _undoCommands.IndexOf(command)) > -1)
            {
                // Undoing Count - index levels also undoes the target itself; with 5 commands and
                // the target at index 2, three levels are undone.
                this.Undo(_undoCommands.Count - index);
            }
            else if ((index = _redoCommands.IndexOf(command)) > -1)
            {
                // Redo commands are stored nearest first, so index 0 needs one level and index n
                // needs n + 1.
                this.Redo(index + 1);
            }
        }

        public void Redo(int levels)
        {
            for (int i = 1; i <= levels; i++)
            {
                if (_redoCommands.Count == 0)
                    return;
                VALRENOCommand command = _redoCommands[0];
                _redoCommands.Remove(command);
                // Redo replays in the opposite order to Undo: head command first, then its grouped
                // commands oldest first, ending on the newest value.
                command.Execute();

                foreach (var item in command.GroupedCommands)
                {
                    item.Execute();
                }

                _undoCommands.Add(command);
            }
        }

        public void ClearUndoRedo()
        {
            _undoCommands.Clear();
            _redoCommands.Clear();
        }

        public bool InsertUndoRedo(VALRENOCommand command, bool executeCommand = true)
        {
            bool ret = false;
            // With executeCommand false the caller has already applied the change, and the command
            // is only recorded.
            if (!executeCommand || command.Execute())
            {
                var lastCommand = _undoCommands.LastOrDefault();
                // Merging needs the same command type and the command's own consent; for property
                // edits that means the same property name within 3 seconds of the previous insert.
                if (lastCommand != null && lastCommand.GetType() == command.GetType() && command.MergeWithLastCommand(lastCommand, _lastCommandTime))
                {
                    // A merged command is not added to the undo list, so one Undo reverts the
                    // whole burst of edits in a single step.
                    lastCommand.GroupedCommands.Add(command);
                }
                else
                {
                    _undoCommands.Add(command);
                }
                // Any new command clears the redo history, since redoing old commands over a fresh
                // edit would replay stale values.
                _redoCommands.Clear();
                // The timestamp is refreshed on every insert, merged or not, so a steady stream of
                // edits less than 3 seconds apart keeps merging into one command indefinitely.
                _lastCommandTime = DateTime.Now;
                ret = true;
            }
            return ret;
        }

        public void OnPropertyChanged(String name)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }

    public interface ICEGUndoRedo
    {
        void Undo(int levels);
        void Redo(int levels);
    }
}
