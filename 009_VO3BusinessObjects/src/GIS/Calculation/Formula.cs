/*
 * Runs a user-written IronPython script for one glyph and writes the script's result back onto a
 * property of that glyph, chosen by type name and property name. Execute puts each variable into a
 * fresh script scope, runs the script, reads the variable named output and hands it to
 * PushValueToProperty, which writes it by reflection. The Variables setter keeps each variable's
 * Formulas list pointing back at this formula. ExecutionSuccessful and Output are read-once: each
 * getter clears its value, so callers should read them once after each Execute.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using VALRENO;
using System.Data;
using System.IO.Compression;
using System.Xml.Serialization;
using System.Diagnostics;
using IronPython.Hosting;
using Microsoft.Scripting.Hosting;
using IronPython.Runtime;
using ThirdParty.Logger;
using VO3.BusinessObjects.GIS.Calculation.VariableType;


namespace VO3.BusinessObjects.GIS.Calculation
{
    [DataContract]
    [Serializable]
    public class Formula : VALRENO.VALRENOObject
    {
        #region + Properties +

        [DataMember]
        private string _name;
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        [DataMember]
        private string _script;
        public string Script
        {
            get { return _script; }
            set { _script = value; }
        }

        [DataMember]
        private ObservableCollection<Variable> _variables;
        public ObservableCollection<Variable> Variables
        {
            get { return _variables; }
            set
            {
                // Unlinks this formula from the old variables before the swap and links it to the
                // new ones after, so assigning the same collection again removes and then re-adds
                // the entry rather than doubling it.
                RemoveAllVariableFormulaRelationships();
                _variables = value;
                ResetAllVariableFormulaRelationship();
            }
        }

        [DataMember]
        private ObservableCollection<string> _targetGlyphType;
        public ObservableCollection<string> TargetGlyphType
        {
            get { return _targetGlyphType; }
            set { _targetGlyphType = value; }
        }

        [DataMember]
        private string _targetProperty;
        public string TargetProperty
        {
            get { return _targetProperty; }
            set { _targetProperty = value; }
        }

        [DataMember]
        private string _targetSubProperty;
        public string TargetSubProperty
        {
            get { return _targetSubProperty; }
            set { _targetSubProperty = value; }
        }

        private bool _executionSuccessful;
        public bool ExecutionSuccessful
        {
            get
            {
                // Reading clears the flag, so a second read after one Execute returns false.
                var result = _executionSuccessful;
                _executionSuccessful = false;
                return result;
            }
            set { _executionSuccessful = value; }
        }

        private object _output;
        public object Output
        {
            get
            {
                // Reading hands the value over and clears it; a second read returns null.
                var result = _output;
                _output = null;
                return result;
            }
            set { _output = value; }
        }

        public string Exception { get; set; }

        #endregion

        #region + Constructors +

        public Formula(string name, string script, ObservableCollection<Variable> variables, ObservableCollection<string> glyphType, string property, string subProperty)
        {
            Name = name;
            Script = script;
            Variables = variables;
            // A null list stays null; otherwise duplicates are dropped, so A, A, B becomes A, B.
            TargetGlyphType = glyphType == null ? glyphType : new ObservableCollection<string>(glyphType.Distinct());
            TargetProperty = property;
            TargetSubProperty = subProperty;
        }

        #endregion

        #region + Methods +

        /// <summary>
        /// Unlike Configuration.Open, neither Import nor Export catches exceptions, so a failed
        /// read or write reaches the caller.
        /// </summary>
        public static Formula Import(string path)
        {
            return VALRENO.Functions.OpenCompressedObject<Formula>(path);
        }

        public bool Export(string path)
        {
            return VALRENO.Functions.SaveCompressedObject<Formula>(path, this);
        }

        public void Execute(Glyph glyph, GenericMap map)
        {
            var engine = Python.CreateEngine();
            var scope = engine.CreateScope();
            try
            {
                // Set the variables in the python scope
                foreach (var variable in Variables)
                {
                    // A variable without a map is given this map and keeps it, so later calls with
                    // another map do not replace it.
                    if (variable.Map == null)
                        variable.Map = map;

                    // Feature layer variables reach the script as the data for this glyph only,
                    // while other variables are passed as the object itself.
                    if (variable is FeatureLayerVariable)
                    {
                        scope.SetVariable(variable.Name, ((FeatureLayerVariable)variable)[glyph].Data);
                    }
                    else
                        scope.SetVariable(variable.Name, variable);
                }

                scope.SetVariable("glyph", glyph);

                engine.Execute(Script, scope);

                // The script must assign a variable named output; if it does not, this lookup
                // throws and the catch below records the error.
                PushValueToProperty(glyph, scope.GetVariable("output"));

                // Both are set only after the property write, so a failed conversion in
                // PushValueToProperty skips them.
                ExecutionSuccessful = true;
                Output = scope.GetVariable("output");
            }
            catch (Exception exce)
            {
                Logger.Log.Debug(exce);
                var eo = engine.GetService<ExceptionOperations>();
                var error = eo.FormatException(exce);
                Exception = error;
            }
        }

        public bool ValidateScript()
        {
            bool result = false;
            var engine = Python.CreateEngine();

            return result;
        }

        private void RemoveAllVariableFormulaRelationships()
        {
            // Remove the old variable relationships
            if (_variables != null)
                foreach (var variable in _variables)
                    variable.Formulas.Remove(this);
        }

        private void ResetAllVariableFormulaRelationship()
        {
            // Reset the variable relationships
            if (_variables != null)
                foreach (var variable in _variables)
                    variable.Formulas.Add(this);
        }

        /// <summary>
        /// Returns true once a matching property is found and written, and false when no
        /// TargetGlyphType entry resolves to the glyph's exact runtime type.
        /// </summary>
        private bool PushValueToProperty(Glyph glyph, object value)
        {
            var result = false;

            // The loop below resolves entries with Type.GetType, so type names outside the calling
            // assembly and mscorlib need assembly qualification; if several entries match, the
            // last one wins.
            PropertyInfo propertyInfo = null;

            //get the match type
            foreach (var target in TargetGlyphType)
                if (Type.GetType(target) == glyph.GetType())
                    propertyInfo = Type.GetType(target).GetProperty(TargetProperty);

            if (propertyInfo != null)
            {
                // With a sub-property, the value is written onto the object held by the outer
                // property, and always as decimal; a script output of 3 is stored as 3m.
                if (!String.IsNullOrWhiteSpace(TargetSubProperty))
                {
                    var outterValue = propertyInfo.GetValue(glyph, null);

                    propertyInfo = propertyInfo.PropertyType.GetProperty(TargetSubProperty);

                    propertyInfo.SetValue(outterValue, Convert.ToDecimal(value), null);
                }
                else
                {
                    // Common scalar types are converted first, so an integer result of 7 becomes
                    // "7" for a string property and 7.0 for a double; any other type gets the raw
                    // value.
                    if (propertyInfo.PropertyType == typeof(string))
                        propertyInfo.SetValue(glyph, Convert.ToString(value), null);
                    else if (propertyInfo.PropertyType == typeof(double))
                        propertyInfo.SetValue(glyph, Convert.ToDouble(value), null);
                    else if (propertyInfo.PropertyType == typeof(decimal))
                        propertyInfo.SetValue(glyph, Convert.ToDecimal(value), null);
                    else
                        propertyInfo.SetValue(glyph, value, null);
                }

                result = true;
            }
            return result;
        }

        #endregion

        #region + Overriding +

        public override string ToString()
        {
            return Name;
        }

        #endregion
    }
}
