// Replacement for Foundation (the studio's fork of the Foundation task library): an action that tells when it has finished.
using System;

namespace Foundation
{
	public interface IFinishableAction
	{
		event Action EventActionFinished;

		void OnFinish();
	}
}
