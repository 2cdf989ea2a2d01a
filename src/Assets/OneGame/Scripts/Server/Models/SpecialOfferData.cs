/// <summary>
/// Id of a special offer already shown to the player.
/// </summary>
public class SeenSpecialOfferData {
	public string SpecialOfferId;
}
