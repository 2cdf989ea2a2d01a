namespace Happy.UI {
	/// <summary>
	/// A UI element of the studio's framework: it carries an identifier unique in its screen.
	/// </summary>
	public interface IHappyUIBase {
		string UniqueIdentifier { get; set; }
	}
}
