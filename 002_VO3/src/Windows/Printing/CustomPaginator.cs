using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;

namespace VO3.Windows.Printing
{
    internal class CustomPaginator : DocumentPaginator
    {
        /// <summary>
        /// Page margin
        /// </summary>
        private double _margin;
        /// <summary>
        /// Array of strings 
        /// </summary>
        private string[] _textArray;
        /// <summary>
        /// Paper size
        /// </summary>
        private Size _pageSize;
        /// <summary>
        /// Determinse page count base rows per page 
        /// </summary>
        private int _pageCount;
        /// <summary>
        /// How many rows per page 
        /// </summary>
        private int _maxRowsPerPage = 0;

        /// <summary>
        /// Class do pagination (divide total sting into strings that fit in one page)
        /// </summary>
        /// <param name="text">Hole text </param>
        /// <param name="pageSize">Page size </param>
        /// <param name="margin">Custom option will be used to give exter space</param>
        public CustomPaginator(string text, Size pageSize, double margin)
        {
            //divide string into array 
            _textArray = text.Split(new char[] { '\n' });
            _pageSize = pageSize;
            _margin = margin;
            PaginateDocument();
        }

        /// <summary>
        /// Calculates the max rows per page and page count
        /// </summary>
        public void PaginateDocument()
        {
            // Row height is measured from a sample string in the default font, assuming every line
            // has the same height as the one CustomPage draws.
            var formattedText = Utilities.FormatText("ABC123");

            // For an 1056-high page with 20 margin: (1056 - 40) / about 16 gives 63 rows; the cast
            // truncates so a partial row never fits.
            _maxRowsPerPage = (int)((_pageSize.Height - (_margin * 2)) / formattedText.Height);

            // Ceiling keeps the last partial page, e.g. 130 lines over 63 rows gives 3 pages. Zero
            // rows per page would divide by zero here.
            _pageCount = (int)Math.Ceiling((double)_textArray.Count() / (double)_maxRowsPerPage);
        }

        /// <summary>
        /// Returns range of strings 
        /// </summary>
        /// <param name="array">Complete List</param>
        /// <param name="start">Start Range</param>
        /// <param name="end">End Range</param>
        /// <returns>Strings with given range</returns>
        private static string[] GetRange(string[] array, int start, int end)
        {
            List<string> lines = new List<string>();

            // The last page may be shorter; indexes past the end are skipped.
            for (int i = start; i < end; i++)
            {
                if (i >= array.Count()) break;

                lines.Add(array[i]);
            }

            return lines.ToArray();
        }

        /// <summary>
        /// Needs to return a document page containing the data.
        /// </summary>
        /// <param name="pageNumber"></param>
        /// <returns></returns>
        public override DocumentPage GetPage(int pageNumber)
        {
            // Determine the bounds of the text range of text that
            // will be printed on this page.
            int startIndex = pageNumber * _maxRowsPerPage;
            // End is exclusive, so consecutive pages share no line.
            int endIndex = startIndex + _maxRowsPerPage;

            var customPage = new CustomPage(GetRange(_textArray, startIndex, endIndex), _pageSize, _margin);
            customPage.Measure(_pageSize);
            customPage.Arrange(new Rect(_pageSize));

            return new DocumentPage(customPage, _pageSize, new Rect(), new Rect());
        }

        /// <summary>
        /// Indicates whether the page count is final.
        /// </summary>
        public override bool IsPageCountValid
        {
            get { return true; }
        }

        /// <summary>
        /// Returns how many pages in the document.
        /// </summary>
        public override int PageCount
        {
            get { return _pageCount; }
        }

        /// <summary>
        /// Gets or sets the Page size.
        /// </summary>
        public override Size PageSize
        {
            get { return _pageSize; }
            set
            {
                _pageSize = value;
                // Changing page size changes rows per page, so the count is recomputed.
                PaginateDocument();
            }
        }

        public override IDocumentPaginatorSource Source
        {
            get { return null; }
        }
    }
}
