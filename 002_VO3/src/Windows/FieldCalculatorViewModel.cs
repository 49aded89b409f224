/*
 * Lets a user type a formula over glyph properties and runs it as IronPython against each glyph.
 * Bracketed names in the formula are rewritten as attributes of a variable named glyph. The script
 * is compiled once, and each glyph in turn is bound to that variable in one shared scope before
 * the script runs.
 */
using VALRENO.Common;
using IronPython.Hosting;
using Microsoft.Scripting.Hosting;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using VO3.BusinessObjects.Extention;
using ThirdParty.Logger;
using VO3.BusinessObjects;
using System.Text.RegularExpressions;

namespace VO3.Windows
{
    public class FieldCalculatorViewModel : ViewModelBase
    {
        private List<Glyph> _glyphs;
        private String _propertyPath;
        private String _formula;
        public String Formula
        {
            get
            {
                return _formula;
            }
            set
            {
                if (_formula == value) { return; }
                _formula = value;
                OnPropertyChanged("Formula");
            }
        }
        private List<String> _variables;
        public List<String> Variables
        {
            get
            {
                return _variables;
            }
        }
        public FieldCalculatorViewModel(List<Glyph> glyphs, String propertyPath)
            : base()
        {
            _glyphs = glyphs;
            _propertyPath = propertyPath;

            _variables = new List<string>();
            // Variables lists the property paths of the properties that GetCommonProperties
            // returns for the set of glyph types.
            foreach (PropertyInfo item in _glyphs.Select(item => { return item.GetType(); }).GetCommonProperties())
            {
                this._variables.AddRange(item.GetContainedPropertyPath(false));
            }

            if (!String.IsNullOrWhiteSpace(propertyPath))
            {
                // Example: a path Area gives [Area]=[Area], an identity assignment for the user to
                // edit.
                _formula = String.Format("[{0}]=[{0}]", propertyPath);
            }
        }

        private ScriptSource GetScriptScope()
        {
            var engine = Python.CreateEngine();
            Regex regex = new Regex("\\[([^\\]]*)\\]");
            // Example: [Area]=[Area]*2 becomes glyph.Area=glyph.Area*2, because each bracket pair
            // and its contents are replaced with glyph. followed by the contents.
            return engine.CreateScriptSourceFromString(regex.Replace(this.Formula,"glyph.$1"));
        }

        public String ValidateFormula()
        {
            String message = String.Empty;
            try
            {
                var result = this.GetScriptScope().Compile();
            }
            catch (Exception e)
            {
                message = e.ToString();
            }
            // An empty string means the formula compiled; anything else is the full exception
            // text.
            return message;
        }

        public bool ApplyForumla()
        {
            bool result = true;
            var scope = Python.CreateEngine().CreateScope();
            
            var compiledCode = this.GetScriptScope().Compile();
            foreach (Glyph glyph in this._glyphs)
            {
                try
                {
                    scope.SetVariable("glyph", glyph);
                    // When a glyph fails, the error is logged and the result becomes false, but
                    // the remaining glyphs still run. Any names the formula assigns stay in the
                    // shared scope and are visible to later glyphs.
                    compiledCode.Execute(scope);
                }
                catch (Exception e)
                {
                    Logger.Log.Debug(e);
                    result = false;
                }
            }
            return result;
        }
    }
}
