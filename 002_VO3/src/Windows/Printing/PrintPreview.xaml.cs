/*
 * Builds a print preview of the active scenario pane and shows it modally in the window's document
 * viewer. ShowDialog chooses the path. A text output pane is split into lines, paginated and
 * written into an in-memory XPS package, and that package's fixed document sequence is displayed.
 * Any other pane is captured as a bitmap of the scenario canvas and placed on one fixed page under
 * the scenario title. Errors on either path are logged and swallowed, so the preview then does not
 * appear.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using System.IO.Packaging;
using System.Windows.Controls;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Windows.Threading;
using ThirdParty.Logger;
using VO3.BusinessObjects;

namespace VO3.Windows.Printing
{
    /// <summary>
    /// Interaction logic for PrintPreview.xaml
    /// </summary>
    public partial class PrintPreview:Window
    {
        #region Constructors

        public PrintPreview()
        {
            InitializeComponent();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Prints a screen image of the TreeView within the Pane
        /// </summary>
        private void PrintScreenTreeView()
        {
            double canvasMargin = 24;
            double scaling;

            RenderTargetBitmap bitmap = null;
            Image img = new Image();

            var doc = new FixedDocument();
            FixedPage fpage = new FixedPage();
            PageContent content = new PageContent();
            TextBlock tblk = new TextBlock();

            fpage.Width = doc.DocumentPaginator.PageSize.Width;
            fpage.Height = doc.DocumentPaginator.PageSize.Height;

            tblk.Text = VO3MainViewModel.Singleton.ActiveScenarioMainViewModel.Title;
            bitmap = VO3MainViewModel.Singleton.ActiveScenarioMainViewModel.Canvas.GetBitmap(false, 4000);
            // Takes the tighter of the width and height factors so the bitmap fits inside the page
            // less a margin on each side; for example, a page 816 wide leaves 768, so a bitmap
            // 1536 wide scales by 0.5.
            scaling = Math.Min((fpage.Width - (canvasMargin * 2)) / bitmap.Width, (fpage.Height - (canvasMargin * 2)) / bitmap.Height);
            // Capped at 1 so a small image is never enlarged.
            scaling = Math.Min(1, scaling);

            RenderOptions.SetBitmapScalingMode(img, BitmapScalingMode.HighQuality);
            img.Source = bitmap;
            img.LayoutTransform = new ScaleTransform(scaling, scaling);
            
            fpage.Margin = new Thickness(canvasMargin, 0, canvasMargin, 0);
            fpage.Children.Add(img);
            fpage.Children.Add(tblk);

            // Positioning is deferred to background priority because the title's ActualWidth is
            // known only after layout; running it at once would center the title using a width of
            // zero.
            fpage.Dispatcher.BeginInvoke(DispatcherPriority.Background, (DispatcherOperationCallback)delegate(object state)
            {
                // Centers the title within the margined page width and sets it half a margin from
                // the top; the image starts one full margin down.
                FixedPage.SetLeft(tblk, (fpage.Width - ((canvasMargin * 2) + tblk.ActualWidth)) / 2);
                FixedPage.SetTop(tblk, canvasMargin / 2);
                FixedPage.SetTop(img, canvasMargin);
                
                return null;
            }, null);

            ((System.Windows.Markup.IAddChild)content).AddChild(fpage);            
            doc.Pages.Add(content);

            _viewer.Document = doc;
            // Calls base.ShowDialog because this class hides Window.ShowDialog with its own public
            // method; a plain ShowDialog call here would recurse.
            base.ShowDialog();
        }
        /// <summary>
        /// Prints a screen image of the Text within the Pane
        /// </summary>
        private void PrintScreenTextPanel()
        {
            //create a memory string to store the output 
            string path = "memorystream://data.xps";
            // The memorystream URI names the package so XpsDocument can resolve it through
            // PackageStore; it is registered before the document is created and removed after the
            // dialog closes.
            var outputURI = new Uri(path);

            //create a document paginator containing the text to print
            var docPaginator = new CustomPaginator(
                (VO3MainViewModel.Singleton.ActiveScenarioMainViewModel.ActivePane as TextOutputPanelViewModel).Text,
                new Size(816, 1056),
                20);

            // create an in memory XPS version of the document and display it in _viewer
            using (MemoryStream memoryStream = new MemoryStream())
            {
                using (Package memoryPackage = Package.Open(memoryStream, FileMode.Create, FileAccess.ReadWrite))
                {
                    PackageStore.AddPackage(outputURI, memoryPackage);
                    XpsDocument epiMemDoc = new XpsDocument(memoryPackage, CompressionOption.Maximum, path);

                    XpsDocumentWriter xpsw = XpsDocument.CreateXpsDocumentWriter(epiMemDoc);
                        xpsw.Write(docPaginator);
                    var sequence = epiMemDoc.GetFixedDocumentSequence();

                    epiMemDoc.Close();
                    _viewer.Document = sequence;
                    // The dialog blocks here, so the package stays registered and the stream stays
                    // open for as long as the preview is shown.
                    base.ShowDialog();
                    PackageStore.RemovePackage(outputURI);
                }
            }
        }

        /// <summary>
        /// Prints a screen shot image of the Active Pane
        /// </summary>
        public void ShowDialog()
        {
            //Determine whether the current pane is TextOutput or Diagram View
            //and display the corresponding screen shot
            try
            {
                if (VO3MainViewModel.Singleton.ActiveScenarioMainViewModel.ActivePane is TextOutputPanelViewModel)
                {
                    this.PrintScreenTextPanel();
                }
                else
                {
                    this.PrintScreenTreeView();
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        #endregion

    }
}
