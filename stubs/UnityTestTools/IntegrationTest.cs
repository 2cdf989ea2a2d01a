// Stand-in for Unity Test Tools (global IntegrationTest): an integration test scene reports its result through the log.
using UnityEngine;

public static class IntegrationTest
{
	public static void Pass()
	{
		Debug.Log("IntegrationTest Pass");
	}

	public static void Fail()
	{
		Fail(null);
	}

	public static void Fail(string reason)
	{
		Debug.LogError("IntegrationTest Fail" + (reason != null ? ": " + reason : ""));
	}

	public static void Assert(bool condition)
	{
		if (!condition)
		{
			Fail("assertion failed");
		}
	}
}
