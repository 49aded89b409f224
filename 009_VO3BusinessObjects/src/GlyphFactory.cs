/*
 * Builds glyph objects by reflection from a Type or a type-name string, names them from a
 * hydrograph number and an optional scenario prefix, and loads a matching PNG resource into a WPF
 * Image. The string overload resolves the name and delegates to the Type overload. Every public
 * method logs and swallows exceptions, so callers must check for a null or incomplete result.
 */
using System;
using System.Windows.Controls;
using VALRENO;
using ThirdParty.Logger;

namespace VO3.BusinessObjects
{
    public static class GlyphFactory
    {
        /// <summary>
        /// Creates a new instance of a glyph class
        /// </summary>
        /// <param name="type">the type to instantiate</param>
        /// <param name="hydroGraphNumber">the number to use in the name of the glyph</param>
        public static Glyph CreateGlyphInstance(Type type, string hydroGraphNumber, Scenario scenario = null, Guid? newId = null)
        {
            Glyph result = null;
            string prefix = string.Empty;

            // Saved so the finally block restores the caller's setting even when creation throws.
            bool bEnableUndoRedo = VALRENO.VALRENOObject.EnableUndoRedo;
            try
            {
                // The type needs a parameterless constructor and must derive from Glyph; otherwise
                // the exception is logged and null is returned.
                result = (Glyph)Activator.CreateInstance(type);
                // Turned off only after construction, so the constructor runs under the caller's
                // setting while the setup assignments below run with undo/redo off.
                VALRENOObject.EnableUndoRedo = false;
                result.Scenario = scenario;

                // Without a scenario the prefix stays empty.
                if (result.Scenario != null)
                {
                    prefix = result.GetDefaultPrefix();
                }

                // Example: type Pipe, prefix "P", number "12" gives Name "Pipe - P12" and NHYD
                // "P12". A null number throws here, and the already created but unnamed glyph is
                // still returned.
                result.Name = type.Name + " - " + prefix + hydroGraphNumber.ToString();
                result.NHYD = prefix + hydroGraphNumber.ToString();
                
                result.ApplyDefaultValue();
                // Assigned after ApplyDefaultValue so a supplied Id takes precedence over any
                // default.
                if (newId != null)
                {
                    result.Id = newId.Value;
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
            finally
            {
                VALRENOObject.EnableUndoRedo = bEnableUndoRedo;
            }

            return result;
        }

        public static Type GetGlyphType(string typeString)
        {
            Type result = null;
            try
            {
                // Returns null for names it cannot resolve, and any exception is logged with the
                // same null result.
                result = Type.GetType(typeString);
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
            return result;
        }

        public static Glyph CreateGlyphInstance(string typeString, string nhyd, Scenario scenario)
        {
            Glyph result = null;
            try
            {
                // An unresolved name yields a null Type, which makes the inner call's
                // CreateInstance throw; that call catches it and returns null.
                result = CreateGlyphInstance(Type.GetType(typeString), nhyd, scenario);
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
            return result;
        }

        public static Image GetImage(Glyph glyph)
        {
            Image result = new Image();
            try
            {
                System.Windows.Media.Imaging.BitmapImage img = new System.Windows.Media.Imaging.BitmapImage();
                img.BeginInit();
                // Uses the full type name, e.g. VO3.BusinessObjects.Pipe maps to
                // Images/VO/VO3.BusinessObjects.Pipe.png.
                string imageUrl = "pack://application:,,,/VO;component/Images/VO/" + glyph.GetType().ToString() + ".png";
                img.UriSource = new Uri(imageUrl);
                img.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.Default;
                img.EndInit();
                result.Source = img;
                result.Stretch = System.Windows.Media.Stretch.Fill;
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
            // After a failure, an Image without a Source is returned.
            return result;
        }
    }
}
