using System.Windows;

namespace brareTro.Design.DynamicUI
{
    /// <summary>
    /// An element of a page built at run time: its data, a read of its values and the visual that
    /// shows it.
    /// </summary>
    public abstract class DynamicUIElement<T>
    {
        public abstract T Data { get; set; }

        public abstract void GetValues();

        public abstract UIElement GetElement();
    }
}
