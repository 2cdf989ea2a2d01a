using Happy.Messages;

namespace Crashers
{
    /// <summary>
    /// The dark web opens on this page.
    /// </summary>
    public class PreSelectDarkWebPageMessage : HappyMessageBase
    {
        public DarkWebPages SelectedPage;

        public PreSelectDarkWebPageMessage(object sender, DarkWebPages selectedPage) : base(sender)
        {
            SelectedPage = selectedPage;
        }
    }
}
