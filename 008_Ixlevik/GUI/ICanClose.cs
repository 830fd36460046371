namespace Ixlevik.LMnext.GUI
{
    /// <summary>
    /// Implemented by view models whose window must not close while they are busy.
    /// </summary>
    public interface ICanClose
    {
        bool CanClose { get; }
    }
}
