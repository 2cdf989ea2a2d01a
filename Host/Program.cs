using System;

namespace Crashers.Host
{
	// The start: plays the part of the Unity player and of the phone.
	public static class Program
	{
		public static int Main(string[] args)
		{
			Console.WriteLine("Crashers: the boot scene is not in the build yet (see README.md).");
			return 0;
		}
	}
}
