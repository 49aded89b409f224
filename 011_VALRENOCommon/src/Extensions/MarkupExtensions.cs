using System;
using System.Reflection;
using System.Windows.Markup;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;

namespace VALRENO.Common.Extensions
{
    /// <summary>
    /// Markup extension for data source of enum type.
    /// </summary>
    [MarkupExtensionReturnType(typeof(object[]))]
    public class EnumValuesExtension : MarkupExtension
    {
        public EnumValuesExtension()
        { }

        public EnumValuesExtension(Type enumType)
        {
            this.EnumType = enumType;
        }

        /// <summary>
        /// ConstructorArgument maps this property to the positional constructor argument when the
        /// XAML is written back.
        /// </summary>
        [ConstructorArgument("enumType")]
        public Type EnumType { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // This is thrown while the XAML is being loaded.
            if (this.EnumType == null)
                throw new ArgumentException("The enum type is not set");
            // Enum.GetValues throws ArgumentException for a non-enum type and returns values
            // sorted by their underlying value.
            return Enum.GetValues(this.EnumType);
        }
    }

    /// <summary>
    /// Markup extension as a filter handler.
    /// </summary>
    [ContentProperty("Filters")]
    public class FilteredCollectionView : MarkupExtension
    {
        /// <summary>
        /// Accept type.
        /// </summary>
        public AcceptMode Default { get; set; }

        private readonly Collection<FilteredCollectionViewFilterBase> _filters = new Collection<FilteredCollectionViewFilterBase>();

        /// <summary>
        /// Construes the FilteredCollectionView.
        /// </summary>
        public FilteredCollectionView()
        {
            this.Default = AcceptMode.Accept;
        }

        /// <summary>
        /// Collected filters to apply.
        /// </summary>
        public Collection<FilteredCollectionViewFilterBase> Filters { get { return _filters; } }

        /// <summary>
        /// The handler reads Filters each time it runs, so filters added after ProvideValue still
        /// apply.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return new FilterEventHandler(delegate (object s, FilterEventArgs e)
            {
                e.Accepted = (Default == AcceptMode.Accept);
                // An item passes only if every filter accepts it, and the first rejection stops
                // the loop. An item that no filter rejects takes the Default mode.
                foreach (FilteredCollectionViewFilterBase filter in Filters)
                {
                    if (!filter.Filter(e.Item))
                    {
                        e.Accepted = false;
                        return;
                    }
                }
                e.Accepted = (Default == AcceptMode.Accept);
            });
        }

        /// <summary>
        /// Filter operators collection.
        /// </summary>
        public enum AcceptMode
        {
            /// <summary>
            /// Accept.
            /// </summary>
            Accept,
            /// <summary>
            /// Reject.
            /// </summary>
            Reject,
        }
    }

    /// <summary>
    /// Base class for filters.
    /// </summary>
    public abstract class FilteredCollectionViewFilterBase : DependencyObject
    {
        /// <summary>
        /// Filter invoke method.
        /// </summary>
        /// <param name="item">Object to be operate</param>
        /// <returns>If success</returns>
        public abstract bool Filter(object item);
    }

    /// <summary>
    /// Type filter implemetation.
    /// </summary>
    public class FilteredCollectionViewTypeFilter : FilteredCollectionViewFilterBase
    {
        public Type FilterType
        {
            get { return (Type)GetValue(FilterTypeProperty); }
            set { SetValue(FilterTypeProperty, value); }
        }

        /// <summary>
        /// FilterType is a dependency property so it can be bound in XAML.
        /// </summary>
        public static readonly DependencyProperty FilterTypeProperty =
            DependencyProperty.Register("FilterType", typeof(Type), typeof(FilteredCollectionViewTypeFilter),
            new UIPropertyMetadata(null));

        public override bool Filter(object item)
        {
            // FilterType must be set before filtering. IsInstanceOfType also matches derived types
            // and implemented interfaces, and returns false for a null item.
            return FilterType.IsInstanceOfType(item);
        }
    }
}
