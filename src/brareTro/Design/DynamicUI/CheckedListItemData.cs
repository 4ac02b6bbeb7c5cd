namespace brareTro.Design.DynamicUI
{
    /// <summary>
    /// One item of a CheckedListBox.
    /// </summary>
    public class CheckedListItemData
    {
    }
}
