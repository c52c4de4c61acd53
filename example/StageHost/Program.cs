using System;

// The start: reads the host's commands from standard input, one a line, and prints what each printed.
StageHost.Scene scene = new StageHost.Scene();
string line;
while ((line = Console.ReadLine()) != null)
	Console.Write(scene.Run(line));
