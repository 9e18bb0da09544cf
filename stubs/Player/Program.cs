// Console player entry: options, then one command a line from a file or standard input.
using System;
using System.IO;

static class Program
{
	static void Main(string[] args)
	{
		string data = "savedata", platform = "Android", language = "English", file = null;
		for (int i = 0; i < args.Length; i++)
		{
			switch (args[i])
			{
				case "--data": data = args[++i]; break;
				case "--platform": platform = args[++i]; break;
				case "--language": language = args[++i]; break;
				default: file = args[i]; break;
			}
		}
		var player = new GamePlayer(data, platform, language);
		var input = file != null ? new StreamReader(file) : Console.In;
		string line;
		while (!player.Ended && (line = input.ReadLine()) != null)
		{
			var output = player.Do(line);
			if (output.Length > 0) Console.WriteLine(output.TrimEnd('\n'));
		}
	}
}
