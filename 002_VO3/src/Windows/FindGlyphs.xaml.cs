namespace VO3.Windows
{
    using System.Windows;

    /// <summary>
    /// Interaction logic for FindGlyphs.xaml
    /// </summary>
    public partial class FindGlyphs : Window
    {
        #region fields
        private FindGlyphsViewModel _viewModel;
        #endregion

        #region Properties

        /// <summary>
        /// Gets the view model.
        /// </summary>
        /// <value> The view model. </value>
        public FindGlyphsViewModel ViewModel
        {
            get
            {
                // The model is created lazily on first access; the XAML DataContext binding to
                // this property triggers it during InitializeComponent.
                if (null == this._viewModel)
                {
                    this._viewModel = new FindGlyphsViewModel();
                }

                return this._viewModel;
            }
        }
        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FindGlyphs"/> class.
        /// </summary>
        public FindGlyphs()
        {
            // Trace setup runs before InitializeComponent so binding errors raised while the XAML
            // loads are caught.
            VALRENO.Common.BindingErrorTraceListener.SetTrace();
            InitializeComponent();
        }
        #endregion
    }
}
