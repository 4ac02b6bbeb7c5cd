/*
 * Dynamic UI element whose data is an observable collection of checked-list items. The constructor
 * creates the collection empty. GetValues does nothing, and GetElement returns null.
 */
using System.Collections.ObjectModel;
using brareTro.Model;
using System.Windows;
using System.Windows.Controls;

namespace brareTro.Design.DynamicUI
{
    public class CheckedListBox : DynamicUIElement<ObservableCollection<CheckedListItemData>>
    {
        #region Constructor

        public CheckedListBox()
        {
            Data = new ObservableCollection<CheckedListItemData>();
        }

        #endregion

        #region Public and Private Methods

        public override ObservableCollection<CheckedListItemData> Data { get; set; }

        public override void GetValues()
        {
        }

        public override UIElement GetElement()
        {
            return null;
        }

        #endregion
    }
}
