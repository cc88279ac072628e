using System;

// The start: the level runs from typed input lines, one at a time; `wait N` steps N frames.
Console.WriteLine(Host.Usage);
Host.Start();
string line;
while ((line = Console.ReadLine()) != null)
    Host.Run(line);
