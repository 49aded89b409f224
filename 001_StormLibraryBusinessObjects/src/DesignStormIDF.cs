/*
 * Holds the A, B and C coefficients of an IDF curve (defaults 1770, 4 and 0.82) for an abstract
 * design storm, and rebuilds the storm's time series whenever they change. The single-value
 * setters, the IDFCurve setter and the drag-and-drop Drop handler all follow the same order: store
 * the coefficients, call calculateTimeSeries, raise change notifications, then refresh
 * DesignStormTimeSeriesView. The series is also built on first read if the cached collection is
 * null or empty.
 */
using GongSolutions.Wpf.DragDrop;
using System;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.ComponentModel.DataAnnotations.Schema;
using System.Windows.Controls.Primitives;
using VO3.BusinessObjects.Data;

namespace StormLibrary.BusinessObjects
{
    [Serializable]
    public abstract class DesignStormIDF : DesignStormNotSaveTimeSeries, IIDFABC, IDropTarget
    {
        #region data members and constructors


        protected double _A = 1770;
        protected double _B = 4;
        protected double _C = 0.82;
        /// <summary>
        /// The DesignStormTimeSeries getter returns this collection, but first recalculates when it
        /// is null or holds no entries.
        /// </summary>
        protected System.Collections.ObjectModel.ObservableCollection<IDataWithTimeStamp> _stormTimeSeries;
        public DesignStormIDF():this (null)
        {
        }

        /// <summary>
        /// Copies go through the A, B and C setters, so each coefficient that differs from the
        /// default rebuilds the series again, which can mean up to three rebuilds.
        /// </summary>
        public DesignStormIDF(DesignStormIDF ExistingStorm) : base(ExistingStorm)
        {
            if (ExistingStorm != null)
            {
                A = ExistingStorm.A;
                B = ExistingStorm.B;
                C = ExistingStorm.C;
            }
        }


        #endregion
       
        #region properties
        [Browsable(false)]
        public double A
        {
            get { return _A; }
            set
            {
                // An unchanged value returns early, so the series is not rebuilt and no
                // notification is raised.
                if (_A == value)
                    return;
                _A = value;
                this.OnPropertyChanged("A");
                // The series is recalculated before DesignStormTimeSeries is announced, so
                // listeners read the new values and the view is refreshed last.
                calculateTimeSeries();
                this.OnPropertyChanged("DesignStormTimeSeries");
                this.DesignStormTimeSeriesView.Refresh();
            }
        }
        [Browsable(false)]
        public double B
        {
            get { return _B; }
            set
            {
                if (_B == value)
                    return;
                _B = value;
                this.OnPropertyChanged("B");
                calculateTimeSeries();
                this.OnPropertyChanged("DesignStormTimeSeries");
                this.DesignStormTimeSeriesView.Refresh();
            }
        }
        [Browsable(false)]
        public double C
        {
            get { return _C; }
            set
            {
                if (_C == value)
                    return;
                _C = value;
                this.OnPropertyChanged("C");
                calculateTimeSeries();
                this.OnPropertyChanged("DesignStormTimeSeries");
                this.DesignStormTimeSeriesView.Refresh();
            }
        }
        [NotMapped]
        [Browsable(false)]
        public IIDFABC IDFCurve
        {
            get
            {
                // Each read builds a new IDFCurveABC from the current coefficients, so changing
                // the returned object does not change this storm.
                return new IDFCurveABC(A, B, C);
            }

            set
            {
                // A null curve is ignored and the coefficients stay as they are.
                if (value == null)
                    return;

                IIDFABC idfABC = value;
                // An IDFCurveAB is converted to A, B, C form before its values are read.
                if (value is IDFCurveAB)
                {
                    idfABC = ((IDFCurveAB)value).toIDFCurveABC();
                }
                // The fields are written directly rather than through the setters, so the series
                // is rebuilt once instead of once per changed coefficient.
                _A = idfABC.A;
                _B = idfABC.B;
                _C = idfABC.C;
                calculateTimeSeries();
                OnPropertyChanged("A");
                OnPropertyChanged("B");
                OnPropertyChanged("C");
                OnPropertyChanged("DesignStormTimeSeries");
                DesignStormTimeSeriesView.Refresh();
            }
        }

        [NotMapped]
        public override System.Collections.ObjectModel.ObservableCollection<IDataWithTimeStamp> DesignStormTimeSeries
        {
            get
            {
                if (_stormTimeSeries == null || _stormTimeSeries.Count == 0)
                    this.calculateTimeSeries();

                return _stormTimeSeries;
            }
        }

        #endregion
        #region  functions
        public override string ToString()
        {
            // The result is the base text plus a line break.
            StringBuilder anwser = new StringBuilder();
            anwser.AppendLine(base.ToString());
            return anwser.ToString();
        }
        
        public override Storm toRainGroupStorm()
        {
            // The base result is returned only if it is a StormOtthymo, and null otherwise.
            return base.toRainGroupStorm() as StormOtthymo;
        }

        #endregion
        #region IDropTarget Members

        public void DragOver(IDropInfo dropInfo)
        {
          
            // Only IIDFABC payloads are shown as a copy target; anything else gets no drop effect.
            if (dropInfo.Data is IIDFABC)
            {
                dropInfo.Effects = System.Windows.DragDropEffects.Copy;
            }
            else
            {
                dropInfo.Effects = System.Windows.DragDropEffects.None;
            }
        }

        public void Drop(IDropInfo dropInfo)
        {
            // Drop ignores any data that is not an IIDFABC.
            if (dropInfo.Data is IIDFABC)
            {
                var idfABC = dropInfo.Data as IIDFABC;
                if (idfABC is IDFCurveAB)
                {
                    idfABC = ((IDFCurveAB)idfABC).toIDFCurveABC();
                }
                // As with IDFCurve, an IDFCurveAB is converted first, the fields are set together
                // and the series is rebuilt once.
                _A = idfABC.A;
                _B = idfABC.B;
                _C = idfABC.C;
                calculateTimeSeries();
                OnPropertyChanged("A");
                OnPropertyChanged("B");
                OnPropertyChanged("C");
                OnPropertyChanged("DesignStormTimeSeries");
                DesignStormTimeSeriesView.Refresh();
            }
        }
        #endregion
    }
}
