/*
 * Panel side: None, Left or Right; None is the default.
 */
using Foundation;

namespace Crashers
{
	public enum PanelType
	{
		None,
		Left,
		Right
	}
}
