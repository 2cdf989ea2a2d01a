using System;

namespace Happy.Utils
{
	/// <summary>
	/// Checks for the integration test scenes: a failed check fails the running integration test with the message.
	/// </summary>
	public static class IntegrationTestUtils
	{
		public static void Assert(bool condition, string message)
		{
			if (!condition)
			{
				Fail(message);
			}
		}

		public static void Fail(string message)
		{
			IntegrationTest.Fail(message);
		}

		// the action must throw a TException
		public static void AssertException<TException>(Action action, string message) where TException : Exception
		{
			try
			{
				action();
			}
			catch (TException)
			{
				return;
			}
			catch (Exception)
			{
			}
			Fail(message);
		}
	}
}
