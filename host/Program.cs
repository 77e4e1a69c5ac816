using System;

// Starts the game and turns each typed command into input; prints one status line a command.
int? seed = null;
int at = Array.IndexOf(args, "--seed");
if (at >= 0 && at + 1 < args.Length)
    seed = int.Parse(args[at + 1]);
var game = new Game(seed);
Console.WriteLine(game.Status());
string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
{
    if (line.Trim().Length > 0)
        Console.WriteLine(game.Do(line.Trim()));
}
