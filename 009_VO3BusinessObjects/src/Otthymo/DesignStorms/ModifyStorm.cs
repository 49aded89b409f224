/*
 * Holds how a design storm is modified, chosen by Type. Factor mode uses a shift NShift plus a
 * multiplying factor RFact, and equation mode uses NShift plus the Xk, Xl and Xm constants. Each
 * setter passes the old and new values to SetModified before storing, then raises a notification.
 * HasChanged and GetPropertiesAndBrowsables both branch on Type, judging or showing only the
 * values that belong to the selected mode. GenerateParameters writes a five-number layout that
 * PopulateProperties reads back.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.ComponentModel;
using System.Runtime.Serialization;
using VALRENO;
using VALRENO.Common.Metadata;
using System.Windows.Controls.WpfPropertyGrid;

namespace VO3.BusinessObjects.Otthymo.DesignStorms
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/VO3.BusinessObjects.Otthymo.DesignStorm")]
    public class ModifyStorm : VALRENOObject
    {
        #region instance object properties

        #region privates

        [DataMember]
        private decimal _rfact = 1.000m;

        [DataMember]
        private decimal _xk = 0.950m;

        [DataMember]
        private decimal _xl = 3.000m;

        [DataMember]
        private decimal _xm = -0.156m;

        [DataMember]
        private int _nshift;

        [DataMember]
        private ModifyStormType _type = ModifyStormType.Factor;

        #endregion

        #region publics

        [DisplayName("Type")]
        [Description("Modify Storm Type")]
        [Category("Parameter")]
        [PropertyOrder(10)]
        public ModifyStormType Type
        {
            get { return _type; }
            set { SetModified(_type, value); _type = value; OnPropertyChanged("Type"); }
        }

        [DisplayName("NSHIFT")]
        [Description("Time step")]
        [Category("Parameter")]
        [NumberRange(0, 1000, 0)]
        [PropertyOrder(11)]
        public int NShift
        {
            get { return _nshift; }
            set { SetModified(_nshift, value); _nshift = value; OnPropertyChanged("NShift"); }
        }

        [DisplayName("RFACT")]
        [Description("Factor used to multiply all rainfall increments")]
        [Category("Parameter")]
        [NumberRange(0, 1000, 3)]
        [PropertyOrder(12)]
        public decimal RFact
        {
            get { return _rfact; }
            set { SetModified(_rfact, value); _rfact = value; OnPropertyChanged("RFact"); }
        }

        [DisplayName("XK")]
        [Description("Constant in equation")]
        [Category("Parameter")]
        [NumberRange(0, 1000, 3)]
        [PropertyOrder(13)]
        public decimal Xk
        {
            get { return _xk; }
            set { SetModified(_xk, value); _xk = value; OnPropertyChanged("Xk"); }
        }

        [DisplayName("XL")]
        [Description("Distance from the epicentre of the storm to the centre of the watershed")]
        [PropertyUnits("KM", "MI", 0.62137119, 3)]
        [Category("Parameter")]
        [NumberRange(1, 1000, 3)]
        [PropertyOrder(14)]
        public decimal Xl
        {
            get { return _xl; }
            set { SetModified(_xl, value); _xl = value; OnPropertyChanged("Xl"); }
        }

        [DisplayName("XM")]
        [Description("Exponent used in equation")]
        [Category("Parameter")]
        [NumberRange(-1000, 1000, 3)]
        [PropertyOrder(15)]
        public decimal Xm
        {
            get { return _xm; }
            set { SetModified(_xm, value); _xm = value; OnPropertyChanged("Xm"); }
        }
        #endregion
        #endregion

        /// <summary>
        /// Gets a value indicating whether something has changed.
        /// </summary>
        [Browsable(false)]
        public bool HasChanged
        {
            // Factor mode compares only NShift and RFact with their defaults. Equation mode
            // compares NShift, Xk, Xl and Xm, so a changed RFact there does not count.
            get { return Type == ModifyStormType.Factor ? NShift != 0 || RFact != 1 : NShift != 0 || Xk != (decimal)0.95 || Xl != (decimal)3.0 || Xm != (decimal)-0.156; }
        }

        // 1 = Factor, 2 = XK
        public override string ToString()
        {
            return ResourceEnumConverter.ConvertToString(_type);
        }

        public override Dictionary<string, bool> GetPropertiesAndBrowsables()
        {
            // Maps property names to visibility: RFact is visible only in factor mode, the three
            // equation constants only otherwise, and Type and NShift are not listed.
            var browsables = new Dictionary<string, bool>();
            bool isFactor = _type == ModifyStormType.Factor;
            browsables.Add(GetPropertyName(() => this.RFact), isFactor);
            browsables.Add(GetPropertyName(() => this.Xk), !isFactor);
            browsables.Add(GetPropertyName(() => this.Xl), !isFactor);
            browsables.Add(GetPropertyName(() => this.Xm), !isFactor);
            return browsables;
        }

        public virtual float[] GenerateParameters()
        {
            List<float> param = new List<float>();
            // The mode code comes first; PopulateProperties reads back 1 as Factor and any other
            // value as Equation.
            param.Add(Convert.ToInt32(Type));
            if (Type == ModifyStormType.Factor)
            {
                param.Add(Convert.ToSingle(NShift));
                param.Add(Convert.ToSingle(RFact));
                // Factor mode pads with two ones so both modes give five numbers; for example, the
                // defaults yield [type, 0, 1, 1, 1].
                param.Add(Convert.ToSingle(1));
                param.Add(Convert.ToSingle(1));
            }
            else
            {
                param.Add(Convert.ToSingle(NShift));
                param.Add(Convert.ToSingle(Xk));
                param.Add(Convert.ToSingle(Xl));
                param.Add(Convert.ToSingle(Xm));
            }

            return param.ToArray();
        }

        public void PopulateProperties(string parameter)
        {
            try
            {
                // Removes a trailing "-1" suffix only, so the digits of the final value are kept.
                parameter = parameter.TrimEnd();
                if (parameter.EndsWith("-1")) parameter = parameter.Substring(0, parameter.Length - 2).TrimEnd();
                // Numbers may carry a leading minus sign, so a negative Xm such as -0.156 is kept.
                System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"-?[0-9]+\.?[0-9]+|-?\.?[0-9]+");
                var matches = regex.Matches(parameter);

                // An input such as "2 5 0.95 3 -0.156" gives Equation, NShift 5, Xk 0.95, Xl 3 and
                // Xm -0.156.
                this.Type = ParseInt32(matches[0].Value) == 1 ? ModifyStormType.Factor : ModifyStormType.Equation;
                this.NShift = ParseInt32(matches[1].Value);
                if (this.Type == ModifyStormType.Factor)
                {
                    // In factor mode only match 2 is read, and the padding values written by
                    // GenerateParameters are ignored.
                    this.RFact = Convert.ToDecimal(matches[2].Value);
                }
                else
                {
                    this.Xk = Convert.ToDecimal(matches[2].Value);
                    this.Xl = Convert.ToDecimal(matches[3].Value);
                    this.Xm = Convert.ToDecimal(matches[4].Value);
                }
            }
            catch (Exception ex)
            {
                // Too few numbers, or one that cannot be parsed, ends parsing here; properties
                // already set keep their new values.
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
        }
    }
}
