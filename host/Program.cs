// The example that does the engine's part: starts the game and reads commands, one a line.
using System;
using System.IO;

string saveFolder = args.Length > 0 ? args[0] : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "japanese-symbols");
Directory.CreateDirectory(saveFolder);
Host game = Host.Start(saveFolder);
string line;
while (!game.Closed && (line = Console.ReadLine()) != null)
    Console.Write(game.Run(line));
game.Close();
