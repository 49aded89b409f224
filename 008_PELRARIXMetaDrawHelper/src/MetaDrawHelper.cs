/*
 * Loads a drawing file into an MDrawPro ActiveX control on an invisible form and builds a
 * dictionary keyed by each object's "UserID" tag. While stepping through the control's objects,
 * type-0 objects supply a scaled position and type-21 objects add the destination's ID to the
 * source's primary or secondary list, chosen by their "ClassName" tag. Any exception returns null
 * instead of partial results.
 */
using System;
using System.Collections.Generic;
using AxMDrawProLib;
using System.Windows.Forms;

namespace VO3.MetaDrawHelper
{
    /// <summary>
    /// Left and Top stay 0 when an ID appears only as a link end.
    /// </summary>
    public class SymbolInfo
    {
        public int Left;
        public int Top;
        public List<int> PrimaryConnections;
        public List<int> SecondaryConnections;

        public SymbolInfo()
        {
            this.PrimaryConnections = new List<int>();
            this.SecondaryConnections = new List<int>();
        }
    }

    public class MetaDrawhelper
    {
        #region Static
        /// <summary>
        /// Get-or-create lookup, so a link seen before its symbol still finds an entry and repeated
        /// IDs share one.
        /// </summary>
        private static SymbolInfo GetGlyphInfo(int indexID, Dictionary<int, SymbolInfo> symbolLocations)
        {
            if (!symbolLocations.ContainsKey(indexID))
            {
                symbolLocations.Add(indexID, new SymbolInfo());
            }

            return symbolLocations[indexID];
        }

        /// <summary>
        /// Restores Current afterwards so the caller's traversal is not moved; a non-int tag throws
        /// from the cast.
        /// </summary>
        private static int GetSymbolID(int indexID, AxMDrawPro metaDraw)
        {
            int currentIndex = metaDraw.Current;
            metaDraw.Current = indexID;
            int symbolID = (int)metaDraw.get_ObjTags("UserID");
            metaDraw.Current = currentIndex;
            return symbolID;
        }

        public static Dictionary<int, SymbolInfo> GetMetaDrawSymbolDetails(string filepath)
        {
            Dictionary<int, SymbolInfo> symbolLocations = new Dictionary<int, SymbolInfo>();

            Form hostForm = new Form();
            AxMDrawPro MetaDraw = new AxMDrawPro();

            try
            {
                hostForm.ShowInTaskbar = false;
                hostForm.Opacity = 0;
                // The form is shown before the control is added, yet stays invisible at zero
                // opacity.
                hostForm.Show();

                hostForm.Controls.Add(MetaDraw);
                MetaDraw.LoadData(filepath);

                MetaDraw.Current = 5;
                MetaDraw.ObjMove = 14;
                // Each pass ends by setting ObjMove to 0 before Current is tested again.
                while (MetaDraw.Current > 10)
                {
                    int objType = MetaDraw.ObjType;
                    if (objType == 0)
                    {
                        int symbolID = GetSymbolID(MetaDraw.Current, MetaDraw);
                        // Example: ObjLeft 1507.7 / 15.077 gives 100; Convert.ToInt32 rounds
                        // halves to even.
                        GetGlyphInfo(symbolID, symbolLocations).Left = Convert.ToInt32(MetaDraw.ObjLeft / 15.077);
                        GetGlyphInfo(symbolID, symbolLocations).Top = Convert.ToInt32(MetaDraw.ObjTop / 15.077);
                    }
                    else if (objType == 21)
                    {
                        int sourceSymbolID = GetSymbolID(MetaDraw.get_LinkObject(0), MetaDraw);
                        int destinationSymbolID = GetSymbolID(MetaDraw.get_LinkObject(1), MetaDraw);
                        // Case-insensitive; any other ClassName counts as secondary, and repeated
                        // links add repeated IDs.
                        if (string.Compare(MetaDraw.get_ObjTags("ClassName").ToString(), "PrimaryOutflow", true) == 0)
                        {
                            GetGlyphInfo(sourceSymbolID, symbolLocations).PrimaryConnections.Add(destinationSymbolID);
                        }
                        else
                        {
                            GetGlyphInfo(sourceSymbolID, symbolLocations).SecondaryConnections.Add(destinationSymbolID);
                        }
                    }

                    MetaDraw.ObjMove = 0;
                }
            }
            catch (Exception)
            {
                symbolLocations = null;
            }
            finally
            {
                // Runs on success and failure alike.
                hostForm.Hide();
                MetaDraw.Dispose();
                hostForm.Dispose();
            }
            return symbolLocations;
        }
        #endregion
    }
}
