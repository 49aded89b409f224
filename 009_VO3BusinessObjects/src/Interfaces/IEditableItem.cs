/*
 * Exposes a settable flag for whether an item's name is being edited.
 */
namespace VO3.BusinessObjects.Interfaces
{
    public interface IEditableItem
    {
        bool IsEditingName
        {
            get;
            set;
        }
    }
}
