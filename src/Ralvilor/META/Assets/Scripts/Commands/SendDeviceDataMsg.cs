using Happy.Messages;
using GameSparks.Core;

namespace Crashers
{
	/// <summary>
	/// Sends the device and version data at start (SendDeviceDataCommand); the answer tells
	/// whether the server is in maintenance or this version is outdated.
	/// </summary>
	public class SendDeviceDataMsg : HappyMessageBase
	{
		public SendDeviceDataMsg(object sender) : base(sender)
		{
		}

		public class Success : HappyMessageBase
		{
			public bool Maintenance;
			public GSData Message;

			public Success(object sender, bool maintenance, GSData message) : base(sender)
			{
				Maintenance = maintenance;
				Message = message;
			}
		}

		public class Failure : HappyMessageBase
		{
			public SendDeviceErrorType ErrorType;

			public Failure(object sender, SendDeviceErrorType errorType) : base(sender)
			{
				ErrorType = errorType;
			}
		}
	}
}
