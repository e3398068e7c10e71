namespace WelteTra.Components.WPF.Interface
{
    /// <summary>
    /// An item that scrolls with its track.
    /// </summary>
    public interface IScrollItem
    {
    }
}
