/*
 * Message for reporting a received notification, carrying its id and whether it was clicked; the
 * nested Success and Failure messages carry only their sender, so listeners get no result data.
 */
using Happy.Messages;

namespace Crashers
{
	public class NotificationReceivedMsg : HappyMessageBase
	{
		public string 				NotificationID;
		public bool 				Clicked;

		public NotificationReceivedMsg( object sender, string notificationID, bool clicked ): base( sender )
		{
			NotificationID = notificationID;
			Clicked = clicked;
		}
		
		/// <summary>
		/// Calls Publish and Subscribe for each of the three message types, so each of those six
		/// generic forms appears in code; the hub variable is null.
		/// </summary>
		public static void _ForceAoT()
		{
			HappyMessengerHub hub = null;
			hub.Publish<NotificationReceivedMsg>( new NotificationReceivedMsg( null, null, false ) );
			hub.Publish<NotificationReceivedMsg.Success>( new NotificationReceivedMsg.Success( null ) );
			hub.Publish<NotificationReceivedMsg.Failure>( new NotificationReceivedMsg.Failure( null ) );
			hub.Subscribe<NotificationReceivedMsg>( _ => { } );
			hub.Subscribe<NotificationReceivedMsg.Success>( _ => { } );
			hub.Subscribe<NotificationReceivedMsg.Failure>( _ => { } );
		}
		
		public class Success : HappyMessageBase
		{
			public Success( object sender ): base( sender ) { }
		}
		
		public class Failure : HappyMessageBase
		{
			public Failure( object sender ): base( sender ) { }
		}
	}
}
