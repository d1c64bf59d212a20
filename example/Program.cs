// The host: registers the scene builder with the engine stand-in and runs the game on its console
// device, one command a line on standard input.
using UnityEngine;

public static class Program
{
	public static void Main()
	{
		ConsoleDevice.Run(Scene.Build);
	}
}
