/*
 * Bundles a set of formulas and variables so they can be written to and read from a compressed
 * file through VALRENO.Functions. Save and Open both catch and log any exception instead of
 * throwing, so callers learn of failure only through the return value.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using VALRENO;
using System.Diagnostics;
using ThirdParty.Logger;
using VO3.BusinessObjects.Interfaces;


namespace VO3.BusinessObjects.GIS.Calculation
{
    [DataContract]
    public class Configuration : VALRENOObject
    {
        [DataMember]
        public ObservableCollection<Variable> Variables { get; set; }
        [DataMember]
        public ObservableCollection<Formula> Formulas { get; set; }

        /// <summary>
        /// Either argument left null leaves the matching property null; nothing here creates empty
        /// collections.
        /// </summary>
        public Configuration(ObservableCollection<Formula> formulas = null, ObservableCollection<Variable> variables = null)
        {
            if (formulas != null)
                Formulas = formulas;
            if (variables != null)
                Variables = variables;
        }

        public bool Save(string path)
        {
            bool result = false;
            try
            {
                result = VALRENO.Functions.SaveCompressedObject<Configuration>(path, this, new List<Type> { typeof(Configuration) });
            }
            catch (Exception exce)
            {
                Logger.Log.Debug(exce);
            }

            return result;
        }

        /// <summary>
        /// Returns null when reading or deserialising fails, so callers must check the result
        /// before using it.
        /// </summary>
        public static Configuration Open(string path)
        {
            var result = new Configuration();
            try
            {
                result = VALRENO.Functions.OpenCompressedObject<Configuration>(path);
            }
            catch (Exception exce)
            {
                Logger.Log.Debug(exce);
                result = null;
            }

            return result;
        }
    }
}
