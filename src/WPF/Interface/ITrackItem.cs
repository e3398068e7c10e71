namespace WelteTra.Components.WPF.Interface
{
    /// <summary>
    /// An item placed on a timeline track; also the sender of a completed drop.
    /// </summary>
    public interface ITrackItem
    {
    }
}
