using System.Windows;
using System.Windows.Controls;
using brareTro.Device;
using brareTro.Infrastructure;
using brareTro.UserControls;
using DataGridColumn = brareTro.Design.DynamicUI.DataGrid.DataGridColumn;
using DataGridRow = brareTro.Design.DynamicUI.DataGrid.DataGridRow;
using UserControl = System.Windows.Controls.UserControl;
using brareTro.DataVisualization.Elements;
using brareTro.Learning;


namespace brareTro.Design.DynamicUI
{
    /// <summary>
    /// Empty type with no members.
    /// </summary>
    public class DynamicUIElementProvider
    {
    }
}
