namespace Crashers.UI
{
    /// <summary>
    /// A tab or page of a screen (the dev menu's tabs, the dark web's pages): the screen shows one and hides the others.
    /// </summary>
    public interface IUITab
    {
        void Show();
        void Hide();
    }
}
