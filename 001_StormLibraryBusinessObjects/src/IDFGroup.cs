/*
 * Sorts library items and manages IDF groups and the curves inside them. NaturalComparer orders
 * items first by Order and then by a natural, number-aware comparison of their Name. That comparer
 * sorts the view that IDFGroupCollection builds over its Items. IDFGroupCollection keeps Items and
 * IDFGroups in step, and IDFGroup keeps three curve lists, using only the one that UsingABC
 * selects for its views, counts and design-storm generation. The extension methods take start,
 * duration and step from timestamped series, and ExportAESFile uses the step to write fixed-width
 * lines.
 */
namespace StormLibrary.BusinessObjects
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Windows.Data;
    using System.Xml.Serialization;
    using System.Collections;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Compares strings by splitting each one, after removing spaces, into alternating text and
    /// digit runs. Regex.Split keeps the digit runs because the pattern has a capturing group. For
    /// example, "Storm10" becomes ["Storm","10",""] and "Storm2" becomes ["Storm","2",""]. The runs
    /// at index 1 differ and both parse as numbers, so 10 &gt; 2 puts Storm10 after Storm2.
    /// </summary>
    public class NaturalComparerString : Comparer<string>, IDisposable
    {
        /// <summary>
        /// Caches the split parts, keyed by the original string with its spaces, so each distinct
        /// string is split once per instance. The cache grows for the life of the comparer. Dispose
        /// sets it to null, so the instance must not be used afterward.
        /// </summary>
        Dictionary<string, string[]> table;


        /// <summary>
        /// Initializes a new instance of the <see cref="NaturalComparerString"/> class.
        /// </summary>
        public NaturalComparerString()
        {
            this.table = new Dictionary<string, string[]>();
        }

        /// <summary>
        /// Releases any resources held by the 
        /// <see cref="NaturalComparerString"/> object.
        /// </summary>
        public void Dispose()
        {
            this.table.Clear();
            this.table = null;
        }

        /// <summary>
        /// Compares two strings and returns a value indicating whether one 
        /// is less than, equal to, or greater than the other.
        /// </summary>
        /// <param name="x">The first string to compare.</param>
        /// <param name="y">The second string to compare.</param>
        /// <returns>
        /// Less than zero if <paramref name="x"/> is less than <paramref name="y"/>.
        /// Zero if <paramref name="x"/> equals <paramref name="y"/>.
        /// Greater than zero if <paramref name="x"/> is greater than <paramref name="y"/>.
        /// </returns>
        public override int Compare(string x, string y)
        {
            // Two nulls, or two equal strings, return 0 here. A single null goes on to the
            // dictionary lookup, which does not accept null keys.
            if (x == y)
            {
                return 0;
            }

            string[] xParts;
            if (!this.table.TryGetValue(x, out xParts))
            {
                // Removing spaces first makes "Storm 2" and "Storm2" produce the same parts, even
                // though they are cached under different keys.
                xParts = Regex.Split(x.Replace(" ", ""), "([0-9]+)");
                this.table.Add(x, xParts);
            }

            string[] yParts;
            if (!this.table.TryGetValue(y, out yParts))
            {
                yParts = Regex.Split(y.Replace(" ", ""), "([0-9]+)");
                this.table.Add(y, yParts);
            }

            // The first pair of parts that differ decides the result; parts that are equal are
            // skipped.
            for (int i = 0; i < xParts.Length && i < yParts.Length; i++)
            {
                if (xParts[i] != yParts[i])
                {
                    return PartCompare(xParts[i], yParts[i]);
                }
            }

            // When every shared part is equal, the string with more parts sorts first. For
            // example, Compare("A","A1") compares ["A"] with ["A","1",""] and returns 1. Equal
            // part lists return 0 even when the originals differ, as with "A 1" and "A1".
            if (yParts.Length > xParts.Length)
            {
                return 1;
            }
            else if (xParts.Length > yParts.Length)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Compares numerically only when both parts parse as int, so "10" vs "9" gives 10 &gt; 9.
        /// A text part, or a digit run too long for int, falls back to culture-sensitive string
        /// comparison.
        /// </summary>
        private static int PartCompare(string left, string right)
        {
            int x, y;
            if (!int.TryParse(left, out x))
                return left.CompareTo(right);

            if (!int.TryParse(right, out y))
                return left.CompareTo(right);

            return x.CompareTo(y);
        }

    }

    /// <summary>
    /// Serves as the CustomSort of ItemCollectionView. For StormLibraryItem pairs, a lower Order
    /// sorts first. Ties, and any pair that is not two StormLibraryItems, are ordered by natural
    /// comparison of their Name property.
    /// </summary>
    public sealed class NaturalComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            var xItem = x as StormLibraryItem;
            var yItem = y as StormLibraryItem;
            if (xItem != null && yItem != null && xItem.Order < yItem.Order)
                return -1;
            if (xItem != null && yItem != null && xItem.Order > yItem.Order)
                return 1;

            // Each call builds a fresh string comparer, so its cache only serves this single
            // comparison.
            using (var c = new NaturalComparerString())
            {

                // The Name property is looked up on x's type and read from both x and y, so y must
                // carry that same property.
                var t = x.GetType();
                var pi = t.GetProperty("Name");
                if (pi != null)
                {
                    var xName = Convert.ToString(pi.GetValue(x, null));
                    var yName = Convert.ToString(pi.GetValue(y, null));
                    return c.Compare(xName, yName);
                }
            }

            // When x's type has no Name property, x is reported as smaller whatever y is.
            return -1;
        }
    }


    /// <summary>
    /// Base for items that own IDF groups. It holds two collections that each add and remove keeps
    /// in step: IDFGroups, which is mapped, and Items, which the subclass supplies and the UI view
    /// shows. After each change it raises "Items" and refreshes the sorted view.
    /// </summary>
    [Serializable]
    public abstract class IDFGroupCollection : StormLibraryItem
    {

        public IDFGroupCollection()
            : this(null, false)
        {
            
        }

        /// <summary>
        /// The bitwise &amp; evaluates both operands and gives the same result as &amp;&amp; here.
        /// Children are deep-copied through the IDFGroup copy constructor, but only into IDFGroups;
        /// Items comes from the subclass.
        /// </summary>
        public IDFGroupCollection(IDFGroupCollection existingIDFCollection, bool copyChildren)
            : base(existingIDFCollection)
        {
            // A HashSet, so adding the same instance twice leaves a single entry.
            this.IDFGroups = new HashSet<IDFGroup>();

            if (existingIDFCollection != null & copyChildren)
            {
                //existing idf groups
                foreach (var item in existingIDFCollection.IDFGroups)
                {
                this.IDFGroups.Add(new IDFGroup(item));
                }
   
            }
        }

        /// <summary>
        /// Built on first access of ItemCollectionView and reused afterward.
        /// </summary>
        ICollectionView _itemCollectionView;

        [NotMapped]             // IGNORE THIS PROPERTY ON SAVING TO LOCAL STORM LIBRARY (A)
        [Browsable(false)]
        public abstract ObservableCollection<StormLibraryItem> Items { get; } 


        [Browsable(false)]
        public virtual ICollection<IDFGroup> IDFGroups { get; set; }

        [NotMapped]             // IGNORE THIS PROPERTY ON SAVING TO LOCAL STORM LIBRARY (A)
        [Browsable(false)]
        public ICollectionView ItemCollectionView
        {
            get
            {
                // Items must already be non-null when the view is first read, because the view
                // wraps that collection directly.
                if (_itemCollectionView == null)
                {
                    var clv = new ListCollectionView(Items);
                    clv.CustomSort = new NaturalComparer();
                    _itemCollectionView = clv;
                }
                return _itemCollectionView;
            }
        }

        /// <summary>
        /// Add only IDF, no duplicate check
        /// </summary>
        /// <param name="existingIDF"></param>
        public void AddIDFOnly(IDFGroup existingIDF)
        {
            // Exactly one back-reference ends up set when this is a Group or a RainGauge, because
            // the other as-cast yields null. If this is neither, both are null.
            existingIDF.Group = this as Group;
            existingIDF.RainGauge = this as RainGauge;

            // Items is updated before IDFGroups, and neither is checked for an instance that is
            // already present.
            this.Items.Add(existingIDF);
            this.IDFGroups.Add(existingIDF);
            this.OnPropertyChanged("Items");
            this.ItemCollectionView.Refresh();
        }

        /// <summary>
        /// Adds a copy of the given IDF Group unless an IDF Group with the same name already exists.
        /// </summary>
        /// <param name="existingIDF"></param>
        /// <returns>the added copy, or null if nothing was added</returns>
        public IDFGroup AddIDF(IDFGroup existingIDF)
        {
            if (existingIDF == null) return null;

            IDFGroup newIDF = null;

            IDFGroup existingIDFGroup = null;
            // Uses case-sensitive string equality on Name. If a group with the same name exists,
            // nothing is added and null is returned.
            var existingIDFs = this.IDFGroups.Where(g => g.Name.Equals(existingIDF.Name));
            if (existingIDFs.Count() > 0)
                existingIDFGroup = existingIDFs.First();

            if (existingIDFGroup == null)
            {
                // Adds a deep copy rather than the instance passed in, so the caller's group keeps
                // its own owner.
                existingIDFGroup = new IDFGroup(existingIDF);

                this.AddIDFOnly(existingIDFGroup);
                newIDF = existingIDFGroup;
                // Only newly created copies are recorded in the context's ImportedItems; a skipped
                // name records nothing.
                StormLibrary.Singleton.DBContext.ImportedItems.Add(existingIDFGroup);
            }

            return newIDF;
        }

        /// <summary>
        /// Creates a group with no curves and UsingABC left at 0, then attaches it the same way
        /// AddIDFOnly does.
        /// </summary>
        public IDFGroup AddNewIDF()
        {
            var idfGroup = new IDFGroup();

            idfGroup.Group = this as Group;
            idfGroup.RainGauge = this as RainGauge;

            this.Items.Add(idfGroup);
            this.IDFGroups.Add(idfGroup);
            this.OnPropertyChanged("Items");
            this.ItemCollectionView.Refresh();
            return idfGroup;
        }

        /// <summary>
        /// A null or empty name keeps the group's default Name. UsingABC is set before the default
        /// curves are made, so the IDFCurves view later wraps the same list that was filled.
        /// </summary>
        public IDFGroup AddNewIDF(string name, int usingABC)
        {
            var idfGroup = new IDFGroup();

            if (!string.IsNullOrEmpty(name))
                idfGroup.Name = name;

            idfGroup.UsingABC = usingABC;
            // Creates the six default return periods with their default intensities before the
            // group is attached to this owner.
            idfGroup.createDefaultCurves(usingABC, true);

            idfGroup.Group = this as Group;
            idfGroup.RainGauge = this as RainGauge;

            this.Items.Add(idfGroup);
            this.IDFGroups.Add(idfGroup);
            this.OnPropertyChanged("Items");
            this.ItemCollectionView.Refresh();

            return idfGroup;
        }

        /// <summary>
        /// By default the group is deleted from the context first; pass false to only detach it
        /// from both collections.
        /// </summary>
        public void RemoveIDF(IDFGroup idf, bool deleteFromDatabase=true)
        {
            if (deleteFromDatabase)
                StormLibrary.Singleton.DBContext.RemoveItem(idf);

            this.IDFGroups.Remove(idf);
            this.Items.Remove(idf);
            this.OnPropertyChanged("Items");
            this.ItemCollectionView.Refresh();
        }

    }

    /// <summary>
    /// Holds three curve lists, one per curve form. UsingABC selects which one the views, counts,
    /// min/max and additions use: 1 for IDFCurveABCs, 2 for IDFCurveABs, and 0 for
    /// IDFCurveDataPairs.
    /// </summary>
    [Serializable]
    public class IDFGroup : StormLibraryItem
    {
        private static int[] DEAFAULT_RETURN_PERIOD = new int[] { 2, 5, 10, 25, 50, 100 };

        /// <summary>
        /// Not serialized; the IDFCurves getter rebuilds it on first access.
        /// </summary>
        [NonSerialized]
        private ICollectionView _idfCurves;

        public IDFGroup() : this(null)
        {
        }

        public IDFGroup(IDFGroup ExistingIDF)
            : base(ExistingIDF)
        {
            this.IDFCurveABs = new ObservableCollection<IDFCurveAB>();
            this.IDFCurveABCs = new ObservableCollection<IDFCurveABC>();
            this.IDFCurveDataPairs = new ObservableCollection<IDFCurveDataPair>();

            // Only the ABC and data-pair lists get the handler. Changes to IDFCurveABs do not pass
            // through it, which is why createDefaultCurves sets IDFGroup explicitly.
            this.IDFCurveABCs.CollectionChanged += onCollectionChanged;
            this.IDFCurveDataPairs.CollectionChanged += onCollectionChanged;

            if (ExistingIDF != null)
            {
                // UsingABC is copied first, so the copy selects the same curve list as the source.
                this.UsingABC = ExistingIDF.UsingABC;

                foreach (var item in ExistingIDF.IDFCurveABs)
                {
                    this.IDFCurveABs.Add(new IDFCurveAB(item));
                }

                foreach (var item in ExistingIDF.IDFCurveABCs)
                {
                    // Adding through the observable list fires onCollectionChanged, which points
                    // each copied ABC or data-pair curve at this new group.
                    this.IDFCurveABCs.Add(new IDFCurveABC(item));
                }

                foreach (var item in ExistingIDF.IDFCurveDataPairs)
                {
                    this.IDFCurveDataPairs.Add(new IDFCurveDataPair(item));
                }
            }
                
        }

        /// <summary>
        /// On Add it sets each new curve's IDFGroup back-reference. On Remove it deletes each
        /// removed item from the context. Other actions, such as Reset or Replace, are ignored.
        /// </summary>
        private void onCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (object item in e.NewItems)
                {
                    var c = item as IDFCurve;
                    if (c != null)
                        c.IDFGroup = this;
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (object item in e.OldItems)
                {
                    var c = item as IDFCurve;
                    StormLibrary.Singleton.DBContext.RemoveItem(c);
                }
            }
        }

        [Browsable(false)]
        public long? RainGaugeId { get; set; }


        private RainGauge _rainGauge;
        /// <summary>
        /// RainGauge of IDF, NULL if Group property is set
        /// </summary>
        [Browsable(false)]
        public virtual RainGauge RainGauge
        {
            get { return _rainGauge; }
            set
            {
                // Returns early when the value is unchanged, so no notification is raised for it.
                if (this._rainGauge == value)
                    return;

                this._rainGauge = value;
                OnPropertyChanged("RainGauge");
            }
        }

        [Browsable(false)]
        public long? GroupId { get; set; }

        private Group _group;
        /// <summary>
        /// Storm Group of IDF, NULL if RainGauge property is set
        /// </summary>
        [Browsable(false)]
        public virtual Group Group
        {
            get { return _group; }
            set
            {
                if (this._group == value)
                    return;

                this._group = value;
                OnPropertyChanged("Group");
            }
        }

        [Browsable(false)]
        public virtual ObservableCollection<IDFCurveAB> IDFCurveABs { get; set; }

        [Browsable(false)]
        public virtual ObservableCollection<IDFCurveABC> IDFCurveABCs { get; set; }

        [Browsable(false)]
        public virtual ObservableCollection<IDFCurveDataPair> IDFCurveDataPairs { get; set; }

        [NotMapped]
        [XmlIgnore]
        public ICollectionView IDFCurves
        {
            get
            {
                // The list is picked once, from UsingABC at first access. Changing UsingABC later
                // does not switch an existing view. UsingABC must be 0, 1 or 2 here, or the sort
                // line below has no view to act on.
                if (_idfCurves == null)
                {
                    if (UsingABC == 1)
                    {
                        _idfCurves = new ListCollectionView(this.IDFCurveABCs);
                    }
                    else if (UsingABC == 2)
                    {
                        _idfCurves = new ListCollectionView(this.IDFCurveABs);
                    }
                    else if (UsingABC == 0)
                    {
                        _idfCurves = new ListCollectionView(this.IDFCurveDataPairs);
                    }

                    // Sorts by the ReturnPeriod property name, so the view shows 2, 5, 10, …
                    // regardless of insertion order.
                    this._idfCurves.SortDescriptions.Add(new SortDescription("ReturnPeriod", ListSortDirection.Ascending));
                }
                return _idfCurves;
            }
        }

        /// <summary>
        /// Total number of curves
        /// </summary>
        [Browsable(false)]
        [NotMapped]             // IGNORE THIS PROPERTY ON SAVING TO LOCAL STORM LIBRARY (A)
        public int NumberOfCurves
        {
            get
            {
                // Any UsingABC other than 1 or 2, including values outside 0–2, counts the
                // data-pair list.
                if (UsingABC == 1)
                    return IDFCurveABCs.Count;
                else if (UsingABC == 2)
                    return IDFCurveABs.Count;
                else
                    return IDFCurveDataPairs.Count;
            }
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine(base.ToString());

            sb.AppendLine("----------------- IDF Curves  -----------------");

            // Only the ABC and data-pair lists are written out; IDFCurveABs entries are not
            // listed.
            foreach (var item in IDFCurveABCs)
            {
                sb.AppendLine(item.ToString());
            }


            foreach (var item in IDFCurveDataPairs)
            {
                sb.AppendLine(item.ToString());
            }

            return sb.ToString();
        }

        /// <summary>
        /// Removes through the owner so both of its collections and the context stay in step. Group
        /// is preferred over RainGauge. With neither set, nothing happens.
        /// </summary>
        public override void Remove()
        {
            if (this.Group != null)
            {
                this.Group.RemoveIDF(this);
            }
            else if (this.RainGauge != null)
            {
                this.RainGauge.RemoveIDF(this);
            }
        }

        private bool IsReturnPeriodExist(int returnPeriod)
        {
            if (UsingABC == 1 && IDFCurveABCs.Where(item => item.ReturnPeriod == returnPeriod).Count() > 0)
            {
                return true;
            }
            else if (UsingABC == 2 && IDFCurveABs.Where(item => item.ReturnPeriod == returnPeriod).Count() > 0)
            {
                return true;
            }
            else if (UsingABC == 0 && IDFCurveDataPairs.Where(item => item.ReturnPeriod == returnPeriod).Count() > 0)
            {
                return true;
            }

            return false;
        }

        public int getNewReturnPeriod()
        {
            return 0;
        }

        public IDFCurve AddNewIDFCurve()
        {
            return AddNewIDFCurve(getNewReturnPeriod());
        }

        /// <summary>
        /// UsingABC must be 0, 1 or 2, or no curve is created. Adding to an ABC or data-pair list
        /// sets IDFGroup through the handler. ReturnPeriod is assigned after insertion, so the
        /// Refresh call is what moves the new curve into sorted position. Duplicate return periods
        /// are not checked.
        /// </summary>
        public IDFCurve AddNewIDFCurve(int returnPeriod)
        {
            IDFCurve newIDF = null;

            if (UsingABC == 1)
            {
                newIDF = new IDFCurveABC();
                this.IDFCurveABCs.Add(newIDF as IDFCurveABC);
            }
            else if (UsingABC == 2)
            {
                newIDF = new IDFCurveAB();
                this.IDFCurveABs.Add(newIDF as IDFCurveAB);
            }
            else if (UsingABC == 0)
            {
                newIDF = new IDFCurveDataPair();
                this.IDFCurveDataPairs.Add(newIDF as IDFCurveDataPair);
            }

            newIDF.ReturnPeriod = returnPeriod;
            newIDF.createDefaultDurationIntensities();

            this.IDFCurves.Refresh();
            this.OnPropertyChanged("IDFCurves");
            return newIDF;
        }

        public void RemoveIDFCurve(IDFCurve curve)
        {
            // The curve is deleted from the context before it is taken out of its list.
            StormLibrary.Singleton.DBContext.RemoveItem(curve);

            // Dispatches on the runtime type. Anything that is neither IDFCurveABC nor IDFCurveAB
            // is removed from the data-pair list.
            if (curve is IDFCurveABC)
            {
                this.IDFCurveABCs.Remove(curve as IDFCurveABC);
            }
            else if (curve is IDFCurveAB)
            {
                this.IDFCurveABs.Remove(curve as IDFCurveAB);
            }
            else
            {
                this.IDFCurveDataPairs.Remove(curve as IDFCurveDataPair);
            }

            IDFCurves.Refresh();
        }

        /// <summary>
        /// 1 means a,b,c curves, 2 means a,b curves, and 0 means data-pair curves; any other value
        /// makes several members select nothing.
        /// </summary>
        [Browsable(false)]
        public int UsingABC { get; set; }

        /// <summary>
        /// Uses the usingABC argument, not the property. A list that is not empty returns early,
        /// without the IDFCurves notification, so repeated calls never duplicate the six curves.
        /// When creatingDefaultCurves is true, each new curve also receives its default duration
        /// intensities.
        /// </summary>
        public void createDefaultCurves(int usingABC, bool creatingDefaultCurves)
        {
            if (usingABC == 1)   // using a,b,c
            {
                if (IDFCurveABCs.Count > 0)
                    return;

                // IDFGroup is set in the initializer because the a,b list has no change handler;
                // for this list the handler sets the same value again.
                IDFCurveABCs.Add(new IDFCurveABC() { IDFGroup = this, ReturnPeriod = 2 });
                IDFCurveABCs.Add(new IDFCurveABC() { IDFGroup = this, ReturnPeriod = 5 });
                IDFCurveABCs.Add(new IDFCurveABC() { IDFGroup = this, ReturnPeriod = 10 });
                IDFCurveABCs.Add(new IDFCurveABC() { IDFGroup = this, ReturnPeriod = 25 });
                IDFCurveABCs.Add(new IDFCurveABC() { IDFGroup = this, ReturnPeriod = 50 });
                IDFCurveABCs.Add(new IDFCurveABC() { IDFGroup = this, ReturnPeriod = 100 });

                if (creatingDefaultCurves)
                    foreach (var idfc in IDFCurveABCs)
                    {
                        idfc.createDefaultDurationIntensities();
                    }
            }
            else if (usingABC == 2)  // using a,b
            {
                if (IDFCurveABs.Count > 0)
                    return;

                IDFCurveABs.Add(new IDFCurveAB() { IDFGroup = this, ReturnPeriod = 2 });
                IDFCurveABs.Add(new IDFCurveAB() { IDFGroup = this, ReturnPeriod = 5 });
                IDFCurveABs.Add(new IDFCurveAB() { IDFGroup = this, ReturnPeriod = 10 });
                IDFCurveABs.Add(new IDFCurveAB() { IDFGroup = this, ReturnPeriod = 25 });
                IDFCurveABs.Add(new IDFCurveAB() { IDFGroup = this, ReturnPeriod = 50 });
                IDFCurveABs.Add(new IDFCurveAB() { IDFGroup = this, ReturnPeriod = 100 });

                if (creatingDefaultCurves)
                    foreach (var idfc in IDFCurveABs)
                    {
                        idfc.createDefaultDurationIntensities();
                    }
            }
            else if (usingABC == 0)  // not using a,b,c
            {
                if (IDFCurveDataPairs.Count > 0)
                    return;

                IDFCurveDataPairs.Add(new IDFCurveDataPair() { IDFGroup = this, ReturnPeriod = 2 });
                IDFCurveDataPairs.Add(new IDFCurveDataPair() { IDFGroup = this, ReturnPeriod = 5 });
                IDFCurveDataPairs.Add(new IDFCurveDataPair() { IDFGroup = this, ReturnPeriod = 10 });
                IDFCurveDataPairs.Add(new IDFCurveDataPair() { IDFGroup = this, ReturnPeriod = 25 });
                IDFCurveDataPairs.Add(new IDFCurveDataPair() { IDFGroup = this, ReturnPeriod = 50 });
                IDFCurveDataPairs.Add(new IDFCurveDataPair() { IDFGroup = this, ReturnPeriod = 100 });

                if (creatingDefaultCurves)
                    foreach (var idfc in IDFCurveDataPairs)
                    {
                        idfc.createDefaultDurationIntensities();
                    }
            }

            this.OnPropertyChanged("IDFCurves");
        }

        /// <summary>
        /// Returns the direct Group if set, otherwise the rain gauge's parent group, and null when
        /// the group has no owner.
        /// </summary>
        public override Group getParentGroup()
        {
            if (this.Group != null)
                return this.Group;

            if (this.RainGauge != null)
                return this.RainGauge.getParentGroup();

            return null;
        }


        public override int Order
        {
            // A fixed 3, which NaturalComparer compares before names when ordering siblings in a
            // collection view.
            get { return 3; }
        }

        [NotMapped]             // IGNORE THIS PROPERTY ON SAVING TO LOCAL STORM LIBRARY (A)
        [Browsable(false)]
        public int MaxReturnPeriod
        {
            get
            {
                // Returns 0 for an empty list, where Max would throw. Any UsingABC other than 1 or
                // 2 reads the data-pair list.
                if (UsingABC ==1)
                {
                    if (IDFCurveABCs.Count == 0)
                    {
                        return 0;
                    }
                    return IDFCurveABCs.Max(item => item.ReturnPeriod);
                }
                else if (UsingABC == 2)
                {
                    if (IDFCurveABs.Count == 0)
                    {
                        return 0;
                    }
                    return IDFCurveABs.Max(item => item.ReturnPeriod);
                }
                else
                {
                    if (IDFCurveDataPairs.Count == 0)
                    {
                        return 0;
                    }
                    return IDFCurveDataPairs.Max(item => item.ReturnPeriod);
                }
            }
        }
        
        [NotMapped]             // IGNORE THIS PROPERTY ON SAVING TO LOCAL STORM LIBRARY (A)
        [Browsable(false)]
        public int MinReturnPeriod
        {
            get
            {
                // Mirrors MaxReturnPeriod, with the same 0 for an empty list and the same list
                // selection.
                if (UsingABC == 1)
                {
                    if (IDFCurveABCs.Count == 0)
                    {
                        return 0;
                    }
                    return IDFCurveABCs.Min(item => item.ReturnPeriod);
                }
                else if (UsingABC == 2)
                {
                    if (IDFCurveABs.Count == 0)
                    {
                        return 0;
                    }
                    return IDFCurveABs.Min(item => item.ReturnPeriod);
                }
                else
                {
                    if (IDFCurveDataPairs.Count == 0)
                    {
                        return 0;
                    }
                    return IDFCurveDataPairs.Min(item => item.ReturnPeriod);
                }
            }
        }

        #region for storm generation

        /// <summary>
        /// Builds one Chicago storm per curve, in the view's ascending return-period order. For
        /// return period 10, 4 hours and 5 minutes the name is "10yr 4hr 5min Chicago", and the
        /// description carries today's date as yyyy-MM-dd.
        /// </summary>
        public List<DesignStormChicago> CreateChicagos(int timeStepMinute, int totalDurationHour, double peakRatio = 0.33)
        {
            var list = new List<DesignStormChicago>();

            foreach (var item in IDFCurves)
            {
                IDFCurve c = item as IDFCurve;
                if (item is IDFCurveAB)
                {
                    // A,B curves are converted with toIDFCurveABC before being passed to the storm
                    // constructor; other curves are passed as they are.
                    c = (item as IDFCurveAB).toIDFCurveABC();       // convert (A,B) IDF Curve to (A,B,C) IDF Curve
                }

                DesignStormChicago chicago = new DesignStormChicago(c, timeStepMinute, totalDurationHour, peakRatio);

                chicago.Name = string.Format("{0}yr {1}hr {2}min Chicago", c.ReturnPeriod, totalDurationHour, timeStepMinute);
                chicago.Description = string.Format("created from IDF Group {0} on {1:yyyy-MM-dd}", this.Name, DateTime.Now);
                list.Add(chicago);
            }

            return list;
        }

        public List<DesignStormSCS> CreateSCSs(int timeStepMinute, int totalDurationHour)
        {
            var list = new List<DesignStormSCS>();

            foreach (var item in IDFCurves)
            {
                IDFCurve c = item as IDFCurve;

                // Only the curve's total volume over the whole duration is used. For example, 24
                // hours asks getTotalVolumeForDuration for 1440 minutes.
                DesignStormSCS scs = new DesignStormSCS(c.getTotalVolumeForDuration(totalDurationHour*60), timeStepMinute, totalDurationHour);

                scs.Name = string.Format("{0}yr {1}hr {2}min SCS", c.ReturnPeriod, totalDurationHour, timeStepMinute);
                scs.Description = string.Format("created from IDF Group {0} on {1:yyyy-MM-dd}", this.Name, DateTime.Now);
                list.Add(scs);
            }

            return list;
        }

        public List<DesignStormAES> CreateAESs(DesignStormAESRegionType region, DesignStormAESDurationType duration)
        {
            var list = new List<DesignStormAES>();

            foreach (var item in IDFCurves)
            {
                IDFCurve c = item as IDFCurve;

                // The enum's numeric value is used as hours, so a value of 12 requests 720
                // minutes, and the name shows "12hr".
                DesignStormAES aes = new DesignStormAES(c.getTotalVolumeForDuration((int)duration*60), region, duration);

                aes.Name = string.Format("{0}yr {1}hr AES", c.ReturnPeriod, (int)duration);
                aes.Description = string.Format("created from IDF Group {0} on {1:yyyy-MM-dd}", this.Name, DateTime.Now);
                list.Add(aes);
            }

            return list;
        }

        #endregion
    }


    /// <summary>
    /// A curve described only by A and B. Its duration intensities are recomputed from them on
    /// every read, so no stored intensities exist. Fitted values are not supported here.
    /// </summary>
    [Serializable]
    public class IDFCurveAB : IDFCurve
    {
        private ObservableCollection<IDFDurationIntensity> _intensities;
        /// <summary>
        /// The initial _B of 4.0 is positive. Any value assigned through the B setter is stored as
        /// its negative absolute value.
        /// </summary>
        private double _A = 1770, _B = 4.0d;

        public IDFCurveAB() : this(null)
        {
        }

        /// <summary>
        /// Copies the fields directly, bypassing the setters, so the signs of A and B are kept
        /// exactly as in the source.
        /// </summary>
        public IDFCurveAB(IDFCurveAB existingCurve)
            : base(existingCurve)
        {
            if (existingCurve != null)
            {
                this._A = existingCurve.A;
                this._B = existingCurve.B;
            }
        }

        /// <summary>
        /// Also bypasses the setters, so A and B are stored with the signs given.
        /// </summary>
        public IDFCurveAB(double A, double B)
            : base(null)
        {
            this._A = A;
            this._B = B;
        }

        public override double Fitted_R2
        {
            get
            {
                return 1;
            }
        }

        [Browsable(false)]
        public override double A
        {
            get { return _A; }
            set
            {
                // The guard compares the raw value before Math.Abs. For example, setting -1770
                // when _A is 1770 stores 1770 again and still raises both notifications.
                if (_A == value)
                    return;

                _A = Math.Abs(value);
                this.OnPropertyChanged("A");
                // Raising IDFDurationIntensities makes bindings read the getter again, which
                // recomputes every intensity.
                this.OnPropertyChanged("IDFDurationIntensities");
            }
        }

        [Browsable(false)]
        public override double B
        {
            get { return _B; }
            set
            {
                if (_B == value)
                    return;

                // Setting 4 stores -4. Setting 4 a second time passes the guard again, because 4
                // != -4, and re-notifies.
                _B = -Math.Abs(value);
                this.OnPropertyChanged("B");
                this.OnPropertyChanged("IDFDurationIntensities");
            }
        }


        [NotMapped]             // IGNORE THIS PROPERTY ON SAVING TO LOCAL STORM LIBRARY (A)
        [Browsable(false)]
        public override double C { get; set; }

        public override ObservableCollection<IDFDurationIntensity> IDFDurationIntensities_Fitted { get { return null; } }

        public override bool ShowFitted { get { return false; } set { } }

        [NotMapped]             // IGNORE THIS PROPERTY ON SAVING TO LOCAL STORM LIBRARY (A)
        public override ObservableCollection<IDFDurationIntensity> IDFDurationIntensities
        {
            get
            {
                // Creates the nine standard durations, 5 minutes through 24 hours, once; later
                // reads reuse the same items.
                if (_intensities == null)
                {
                    _intensities = new ObservableCollection<IDFDurationIntensity>();
                    _intensities.Add(new IDFDurationIntensity() { Duration = IDFDurationType.Minute5 });
                    _intensities.Add(new IDFDurationIntensity() { Duration = IDFDurationType.Minute10 });
                    _intensities.Add(new IDFDurationIntensity() { Duration = IDFDurationType.Minute15 });
                    _intensities.Add(new IDFDurationIntensity() { Duration = IDFDurationType.Minute30 });
                    _intensities.Add(new IDFDurationIntensity() { Duration = IDFDurationType.Minute60 });
                    _intensities.Add(new IDFDurationIntensity() { Duration = IDFDurationType.Hour2 });
                    _intensities.Add(new IDFDurationIntensity() { Duration = IDFDurationType.Hour6 });
                    _intensities.Add(new IDFDurationIntensity() { Duration = IDFDurationType.Hour12 });
                    _intensities.Add(new IDFDurationIntensity() { Duration = IDFDurationType.Hour24 });
                }

                // Every read recalculates each intensity from this curve, so the values always
                // reflect the current A and B.
                foreach (var item in _intensities)    // auto update itself
                {
                    item.CalculateIntensity(this);
                }

                return _intensities;
            }
            set { /*cannot be modified!*/ }
        }

        public override void createDefaultDurationIntensities()
        {
            // Assigns through the setters, so the default A is stored as an absolute value and the
            // default B as a negative one.
            var default_params = IDFCurve.getDefaultAB(this.ReturnPeriod);
            this.A = default_params[0];
            this.B = default_params[1];
        }

        public IDFCurveABC toIDFCurveABC()
        {
            // Passes A·60^(−B), rounded to three decimals, then 0, then −B. For example, A = 1770
            // and B = −1 give 1770 × 60 = 106200, 0 and 1. The return period is carried over.
            return new IDFCurveABC(Math.Round(A * Math.Pow(60, -B), 3), 0, -B) { ReturnPeriod = this.ReturnPeriod };
        }


        public override string ToString()
        {
            var sb = new StringBuilder("");
            sb.AppendLine(base.ToString());
            sb.AppendLine(this.A.ToString());
            sb.AppendLine(this.B.ToString());
            return sb.ToString();
        }
    }

    public static class IDataWithTimeStampExtension
    {

        public static DateTime StartingTime(this IEnumerable<IDataWithTimeStamp> timeseries)
        {
            // Earliest timestamp in the series. Enumerable.Min throws on an empty sequence.
            return timeseries.Min(item => item.DateTime_DateTime);
        }

        public static Double TotalDurationHour(this IEnumerable<IDataWithTimeStamp> timeseries)
        {
            // Span from the first to the last stamp. Hourly values from 00:00 to 23:00 give 23,
            // not 24.
            return (timeseries.Max(item => item.DateTime_DateTime)).Subtract(timeseries.StartingTime()).TotalHours;
        }

        /// <summary>
        /// Smallest gap between neighbours, in enumeration order. For stamps 00:00, 00:05 and 00:15
        /// the result is min(5, 10) = 5. With fewer than two items it stays Double.MaxValue.
        /// DateTime.MinValue marks "no previous item yet".
        /// </summary>
        public static Double TimeStepMinute(this IEnumerable<IDataWithTimeStamp> timeseries)
        {
            var timeStep = Double.MaxValue;
            DateTime prevDateTime = DateTime.MinValue;
            foreach (var item in timeseries)
            {
                if (prevDateTime > DateTime.MinValue)
                {
                    timeStep = Math.Min(timeStep, item.DateTime_DateTime.Subtract(prevDateTime).TotalMinutes);
                }
                prevDateTime = item.DateTime_DateTime;
            }
            return timeStep;
        }

        public static Boolean IsDailyTemperature(this IEnumerable<IDataWithTimeStamp> timeseries)
        {
            // For an empty series the step is Double.MaxValue, so evaluation stops before the
            // Count and First checks.
            return timeseries.TimeStepMinute() == 1440 && timeseries.Count() > 0 && timeseries.First() is MonitoredTemperatureTimeSeries;
        }

        /// <summary>
        /// Writes one fixed-width line per block of values. Each line holds the id, the date of the
        /// block's last item, and every value times ten, zero-padded.
        /// </summary>
        public static void ExportAESFile(this IEnumerable<IDataWithTimeStamp> timeseries, string aesFile)
        {
            #region time step
            int divisor = 0;
            int value_length = 4;
            // Convert.ToInt32 rounds the step. With fewer than two items the step is
            // Double.MaxValue, and the conversion throws OverflowException.
            int timeStep = Convert.ToInt32(timeseries.TimeStepMinute());
            switch (timeStep)
            {
                // The divisor is the number of values per line minus one, which is a whole day at
                // each step. At 5 minutes, 1440/5 = 288 values, so the divisor is 287.
                case 5:
                    divisor = 287;
                    break;
                case 10:
                    divisor = 143;
                    break;
                case 15:
                    divisor = 95;
                    break;
                case 20:
                    divisor = 71;
                    break;
                case 60:
                    divisor = 23;
                    break;
                // With divisor 0, every item completes its own line.
                case 1440: // DAILY
                    divisor = 0;
                    break;
                default:
                    throw new Exception("Doesn't support time step as " + timeStep + " minutes.");
            }
            #endregion


            int n = 0;
            DateTime timestamp;
            double v1 = 0, v2 = 0;
            // Computed once before writing. It decides whether Value2 is appended on each
            // line-ending item.
            var isDailyTemperature = timeseries.IsDailyTemperature();

            string date;
            var block = string.Empty;
            // Already eight characters, so PadLeft(8) leaves it unchanged.
            var id = "********".PadLeft(8);
            var trailing = "";
            // These become the custom numeric formats "000" and "0000". A positive value is padded
            // to four digits, and a negative one to three digits plus its minus sign, for the same
            // width. For example, 1.2 gives 12 and "0012", while −0.5 gives −5 and "−005".
            var NEGATIVE_ZERO = "".PadRight(value_length - 1, '0');
            var POSITIVE_ZERO = "".PadRight(value_length, '0');
            using (var sw = new StreamWriter(aesFile))
            {
                foreach (IDataWithTimeStamp item in timeseries)
                {
                    v1 = item.Value1;
                    v2 = item.Value2;

                    // Counts values from 0. At n == divisor the current value ends the block and
                    // the line is written. For a 5-minute series that is the 288th value.
                    if (divisor == n)       // last one
                    {
                        timestamp = item.DateTime_DateTime;
                        // Builds yyyyMMdd by hand, with month and day padded to two digits.
                        date = timestamp.Year.ToString() + timestamp.Month.ToString().PadLeft(2, '0') + timestamp.Day.ToString().PadLeft(2, '0');

                        block += (v1 * 10).ToString(v1 >= 0 ? POSITIVE_ZERO : NEGATIVE_ZERO);

                        // Only line-ending items contribute Value2. For a daily temperature series
                        // that is every item.
                        if (isDailyTemperature)
                            block += (v2 * 10).ToString(v2 >= 0 ? POSITIVE_ZERO : NEGATIVE_ZERO);

                        // Values left over after the last full block are never written, because
                        // the block is only flushed at n == divisor.
                        sw.WriteLine(id + date + trailing + block);

                        block = string.Empty;
                        n = 0;
                    }
                    else
                    {
                        block += (v1 * 10).ToString(v1 >= 0 ? POSITIVE_ZERO : NEGATIVE_ZERO);
                        n++;
                    }
                }
            }
        }
    }
}
