// The start: plays the game on the engine stand-in with commands read from standard input.
using System;
using UnityEngine;

Console.OutputEncoding = System.Text.Encoding.UTF8;
var session = new Session();
Console.Write(session.Screen());
string line;
while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
    Console.Write(session.Run(line));
