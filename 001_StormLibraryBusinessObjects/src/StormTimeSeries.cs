/*
 * A single time-series amount with an Id, which raises change notification on every set, even when
 * the value is the same.
 */
using System;
using System.Data.Entity;
using System.Data.SQLite;
using System.Windows;
using System.Xml.Serialization;
using Microsoft.Win32;

namespace StormLibrary.BusinessObjects
{
    [Serializable]
    public class StormTimeSeries : StormLibraryBase
    {
        private double _amount;

        public long Id { get; set; }
     
        public double Amount
        {
            get { return _amount; }
            set
            {
                _amount = value;
                OnPropertyChanged("Amount");
            }
        }

        /// <summary>
        /// Returns an empty string rather than the amount.
        /// </summary>
        public override string ToString()
        {
            return "";
        }
     
    }  
}
