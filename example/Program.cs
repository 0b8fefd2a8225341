// The host's part, on Unity's stand-in: `game` plays the submarine game's scenes as the player,
// `tubecreator` opens the TubeCreator window from its menu item and acts as the user.
using System;

namespace Example
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string job = args.Length > 0 ? args[0] : string.Empty;
			if (job == "game") {
				GameExample.Run();
			} else if (job == "tubecreator") {
				TubeCreatorExample.Run();
			} else {
				Console.Error.WriteLine("usage: example game | tubecreator");
				return 2;
			}
			return 0;
		}
	}
}
