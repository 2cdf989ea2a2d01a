/*
 * Turns a LoadingScreenId into a new loading screen built by the Zenject container, which fills
 * its constructor dependencies. Default gives LoadingScreen and Versus gives LoadingScreenVersus.
 * Any other id, None included, throws NotImplementedException.
 */
using Zenject;
using System;
using Happy.Feedback_;

namespace Crashers
{
	public class LoadingScreenFactory : ILoadingScreenFactory
	{
		private const string LOG_TAG = "LoadingScreenFactory";
		
		private DiContainer Container;
		
		public LoadingScreenFactory(DiContainer container)
		{
			this.Container = container;
		}
		
		public ILoadingScreen Create(LoadingScreenId id)
		{
			Feedback.Log(LOG_TAG, "Create LoadingScreen");

			switch(id)
			{
				case LoadingScreenId.Default: return Container.Instantiate<LoadingScreen>();
				case LoadingScreenId.Versus: return Container.Instantiate<LoadingScreenVersus>();
			}
			
			throw new NotImplementedException("Unknown LoadingScreen: " + id);
		}
	}
}
