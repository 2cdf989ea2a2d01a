using Happy.Messages;

namespace Crashers
{
    /// <summary>
    /// The in-app purchase items were fetched from the server.
    /// </summary>
    public class FetchedIAPDataSuccessMessage : HappyMessageBase
    {
        public FetchedIAPDataSuccessMessage(object sender) : base(sender)
        {
        }
    }
}
