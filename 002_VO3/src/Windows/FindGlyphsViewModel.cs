/*
 * Searches the active scenario's glyphs by Name and by NHYD, using comma-separated patterns in
 * which * matches any run of characters. FindGlyphsCommand steps through the matches, selecting
 * and zooming to one glyph per call. FindAllGlyphsCommand selects every match at once. Both
 * commands build their match list through selectGlyph and store it in _glyphs. The stepping
 * command keeps that list, with _index as its cursor, until the search text changes. Exceptions
 * from either command are logged at debug level and swallowed.
 */
namespace VO3.Windows
{    
    #region Using Directives
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Windows.Input;
    
    using VALRENO.Common;
    using VALRENO.Interface;

    using ThirdParty.Logger;

    using VO3.BusinessObjects;
    #endregion

    /// <summary>
    /// The find glyphs view model.
    /// </summary>
    public class FindGlyphsViewModel : ViewModelBase
    {
        #region Fields
        /// <summary>
        /// Position in _glyphs of the glyph the next FindGlyphsExecute call will show; it is reset
        /// to 0 whenever a new search is built.
        /// </summary>
        private int _index = 0;

        /// <summary>
        /// _name and _nhyd hold the search text the cached _glyphs was built from. They are
        /// compared with FindName and FindNhyd to decide whether to rebuild.
        /// </summary>
        private string _name = string.Empty;

        private string _nhyd = string.Empty;

        private IList<Glyph> _glyphs = null;

        private RelayCommand _findGlyphsCommand;

        private string _findName = string.Empty;

        private string _findNhyd = string.Empty;

        private RelayCommand _findAllGlyphsCommand;
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the subbasin name.
        /// </summary>
        /// <value> The subbasin name. </value>
        public string FindName
        {
            get { return this._findName; }
            set { this._findName = value; }
        }

        /// <summary>
        /// Gets or sets the node nhyd.
        /// </summary>
        /// <value> The node nhyd. </value>
        public string FindNhyd
        {
            get { return this._findNhyd; }
            set { this._findNhyd = value; }
        }
        #endregion

        #region Glyph Commands

        /// <summary>
        /// The find glyphs command.
        /// </summary>
        public ICommand FindGlyphsCommand
        {
            get
            {
                if (null == this._findGlyphsCommand)
                {
                    this._findGlyphsCommand = new RelayCommand(param => this.FindGlyphsExecute());
                }
                return this._findGlyphsCommand;
            }
        }

        /// <summary>
        /// The find glyphs execute.
        /// </summary>
        public void FindGlyphsExecute()
        {
            try
            {
                if (VO3MainViewModel.Singleton.ActiveScenarioMainViewModel != null)
                {
                    // Rebuilds only on the first search or when either search text changed.
                    // Repeated calls with the same text walk the same list, even if the scenario's
                    // glyphs changed since.
                    if (this._glyphs == null || this._name != this.FindName || this._nhyd != this.FindNhyd)
                    {
                        this._name = this.FindName;
                        this._nhyd = this.FindNhyd; 
                        this._index = 0;

                        // Name matches come first, then NHYD matches. The lists are joined as they
                        // are, so a glyph matching both fields, or several patterns, appears more
                        // than once.
                        List<Glyph> glyphs = selectGlyph(this.FindName, true);
                        glyphs.AddRange(selectGlyph(this.FindNhyd, false));

                        this._glyphs = glyphs;
                    }

                    if (this._glyphs.Count > 0)
                    {
                        VO3MainViewModel.Singleton.ActiveScenarioMainViewModel.SelectGlyphAndZoomIn(this._glyphs[this._index]);
                        // Advances and wraps the cursor: with 3 matches, calls show glyphs 0, 1
                        // and 2, then 0 again, since (2+1) % 3 is 0.
                        this._index = (++this._index) % this._glyphs.Count;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// The find all glyphs command.
        /// </summary>
        public ICommand FindAllGlyphsCommand
        {
            get
            {
                if (null == this._findAllGlyphsCommand)
                {
                    this._findAllGlyphsCommand = new RelayCommand(param => this.FindAllGlyphsExecute());
                }
                return this._findAllGlyphsCommand;
            }
        }

        /// <summary>
        /// The find all glyphs execute.
        /// </summary>
        public void FindAllGlyphsExecute()
        {
            try
            {
                if (VO3MainViewModel.Singleton.ActiveScenarioMainViewModel != null)
                {
                    // Clears any earlier selection so that only the new matches end up selected.
                    Scenario.ActiveScenario.ClearSelectedGlyphs();

                    List<Glyph> glyphs = selectGlyph(this.FindName, true);
                    glyphs.AddRange(selectGlyph(this.FindNhyd, false));

                    this._glyphs = glyphs;

                    foreach (Glyph glyph in this._glyphs)
                    {
                        glyph.IsSelected = true;
                    }

                    // Zooms only when exactly one glyph matches; several matches are only
                    // selected.
                    if (this._glyphs.Count == 1)
                    {
                        VO3MainViewModel.Singleton.ActiveScenarioMainViewModel.SelectGlyphAndZoomIn(this._glyphs[0]);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }
        #endregion


        #region methods
        /// <summary>
        /// The select glyph.
        /// </summary>
        /// <param name="ids">
        /// The names.
        /// </param>
        /// <param name="isName">
        /// The isName.
        /// </param>
        private static List<Glyph> selectGlyph(string ids, bool isName)
        {
            List<Glyph> glyphs = new List<Glyph>();

            // Blank or whitespace-only input returns an empty list without reading the scenario.
            if (ids.Trim().Length == 0)
            {
                return glyphs;
            }

            IEnumerable<string> names = ids.Split(new char[] { ',' });
            foreach (string name in names)
            {
                // Each comma-separated part is trimmed, every * becomes .*, and the result is
                // anchored at both ends and ignores case. The whole field must match, so " sub* "
                // becomes ^sub.*$ and matches SUB12 but not XSUB12.
                Regex match = new Regex(string.Format("^{0}$", name.Trim().Replace("*", ".*")), RegexOptions.IgnoreCase);                

                // isName picks which field is tested. The field is trimmed before matching, so
                // spaces around a glyph's Name or NHYD don't prevent a match.
                List<Glyph> items = Scenario.ActiveScenario.Glyphs.Where(glyph => match.IsMatch(isName ? glyph.Name.Trim() : glyph.NHYD.Trim())).ToList();
                if (items.Count > 0)
                {
                    glyphs.AddRange(items);
                }
            }

            return glyphs;
        }
        #endregion
    }
}
