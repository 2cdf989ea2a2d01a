/*
 * Request message pairing a CarConfig with a SponsorInfo, with nested Success and Failure replies
 * that carry only their sender. The request's properties are set once in its constructor.
 */
using UnityEngine;
using Happy.Messages;

namespace Crashers
{
	public class ActivateSponsorMsg : HappyMessageBase
	{
		#region PUBLIC
		public CarConfig CarConfig { get; private set; }	
		public SponsorInfo Sponsor { get; private set; }

		public ActivateSponsorMsg (object sender, CarConfig carConfig, SponsorInfo sponsor) : base(sender)
		{
			CarConfig = carConfig;
			Sponsor = sponsor;
		}

		/// <summary>
		/// hub is null, so calling this method throws NullReferenceException at the first Publish.
		/// The body only references the generic Publish and Subscribe instantiations for the
		/// request, Success and Failure types, which matters for ahead-of-time compilation.
		/// </summary>
		public static void _ForceAoT()
		{
			HappyMessengerHub hub = null;
			hub.Publish<ActivateSponsorMsg>(new ActivateSponsorMsg(null, null, null));
			hub.Publish<Success>(new Success(null));
			hub.Publish<Failure>(new Failure(null));
			hub.Subscribe<ActivateSponsorMsg>(_ => { });
			hub.Subscribe<Success>(_ => { });
			hub.Subscribe<Failure>(_ => { });
		}
		
		public class Success : HappyMessageBase
		{
			public Success (object sender) : base(sender)
			{
				
			}
		}
		
		public class Failure : HappyMessageBase
		{
			public Failure (object sender) : base(sender)
			{
				
			}
		}
		#endregion
	}
}
