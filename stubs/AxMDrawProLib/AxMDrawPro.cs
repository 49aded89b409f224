// Stand-in for the MetaDraw Pro ActiveX control (AxMDrawProLib.AxMDrawPro), the schematic renderer that
// VO3.MetaDrawHelper (008) reads symbols from: a plain WinForms control with the members the helper calls.
// It cannot read a MetaDraw (.mdr) drawing, so a loaded drawing holds no objects: moving through the objects
// ends at once (Current 0) and the object properties read empty.
using System.Windows.Forms;

namespace AxMDrawProLib
{
    public class AxMDrawPro : Control
    {
        /// <summary>The file last loaded.</summary>
        public string FileName { get; private set; }

        /// <summary>Index of the current object; 0 when there is none.</summary>
        public int Current { get; set; }

        /// <summary>Moves to another object; with no objects in the drawing there is none to move to.</summary>
        public int ObjMove
        {
            get { return 0; }
            set { Current = 0; }
        }

        public int ObjType
        {
            get { return -1; }
        }

        public double ObjLeft
        {
            get { return 0; }
        }

        public double ObjTop
        {
            get { return 0; }
        }

        public void LoadData(string fileName)
        {
            FileName = fileName;
            Current = 0;
        }

        public object get_ObjTags(string name)
        {
            return null;
        }

        public int get_LinkObject(int end)
        {
            return 0;
        }
    }
}
