namespace Happy.Facebook
{
	/// <summary>
	/// A Facebook user as the game shows it: the player once logged in, or an opponent sent by the server.
	/// </summary>
	public class FacebookUser
	{
		public string Id;
		public string FirstName;
		public string FullName;
	}
}
