// Stands in for GongSolutions.Wpf.DragDrop's drop handler interface: the object bound to
// DragDrop.DropHandler decides the effect of a drag over its control and carries out the drop.
namespace GongSolutions.Wpf.DragDrop
{
    public interface IDropTarget
    {
        /// <summary>Called while data is dragged over the target; sets dropInfo.Effects.</summary>
        void DragOver(IDropInfo dropInfo);

        /// <summary>Called when the data is dropped on the target.</summary>
        void Drop(IDropInfo dropInfo);
    }
}
