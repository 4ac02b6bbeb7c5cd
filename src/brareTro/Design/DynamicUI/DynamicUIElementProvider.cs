/*
 * Declares a provider class in the dynamic UI namespace that has no members.
 */
using System.Windows;
using System.Windows.Controls;
using brareTro.Device;
using brareTro.Infrastructure;
using brareTro.Design.UserControls;
using UserControl = System.Windows.Controls.UserControl;


namespace brareTro.Design.DynamicUI
{
    public class DynamicUIElementProvider
    {
    }
}
