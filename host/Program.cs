using System;
using System.Globalization;
using System.IO;

/// <summary>
/// The start: `dotnet run --project host [data folder]`. Loads level Title, then reads one command a line from
/// standard input (tap NAME, press NAME, release, drag [NAME] DX DY, key NAME, wait SECONDS, answer BUTTON,
/// show, quit) and after each prints the level, the active root objects, the visible texts and the reports.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		string folder = args.Length > 0 ? args[0] : Path.Combine(Environment.CurrentDirectory, "save");
		Player player = new Player(folder);
		Console.Write(player.Show());
		string line;
		while(!player.Quit && (line = Console.ReadLine()) != null)
		{
			string[] arr = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if(arr.Length == 0) continue;
			try
			{
				switch(arr[0])
				{
					case "tap": player.Tap(arr[1]); break;
					case "press": player.Press(arr[1]); break;
					case "release": player.Release(); break;
					case "drag":
						if(arr.Length > 3) player.Drag(arr[1], Number(arr[2]), Number(arr[3]));
						else player.Drag(null, Number(arr[1]), Number(arr[2]));
						break;
					case "key": player.Key(arr[1]); break;
					case "wait": player.Wait(Number(arr[1])); break;
					case "answer": player.Answer(arr[1]); break;
					case "show": break;
					case "quit": UnityEngine.Engine.Quit(); return 0;
					default: Console.WriteLine("unknown command: " + arr[0]); continue;
				}
			}
			catch(IndexOutOfRangeException) { Console.WriteLine("missing argument: " + line); continue; }
			Console.WriteLine("> " + line);
			Console.Write(player.Show());
		}
		// The end of the input, or the game quit: Unity tells the scripts before the program ends.
		UnityEngine.Engine.Quit();
		return 0;
	}

	private static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
}
