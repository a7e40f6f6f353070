// The start: plays the host's part for the VKTest scene. It starts the VK stand-in server, points https://api.vk.com
// and https://oauth.vk.com at it, makes the scene's object, steps a frame about every 16 ms and reads host commands
// from standard input, one a line: click [#n] <text> (the n-th control with this text, 0-based, as in type), type <n> <text>,
// wait <seconds>, screen, quit (also at the input's end).
// Arguments: the app id and the group id (both 1 when left out).
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using Servers;
using UnityEngine;
using UnityVKPluginNS.Test;

using var vk = new VkApiServer();
EngineHost.MapHost("https://api.vk.com", vk.BaseAddress);
EngineHost.MapHost("https://oauth.vk.com", vk.BaseAddress);
Console.WriteLine("VK stand-in at " + vk.BaseAddress + " (for https://api.vk.com and https://oauth.vk.com)");

var test = new GameObject("VKTest").AddComponent<VKTest>();
test.AppID = args.Length > 0 ? args[0] : "1";
test.groupID = args.Length > 1 ? args[1] : "1";
test.screenshotCamera = new GameObject("Camera").AddComponent<Camera>();

var commands = new BlockingCollection<string>();
new Thread(() =>
{
    for (string read; (read = Console.ReadLine()) != null;) commands.Add(read);
    commands.CompleteAdding();
}) { IsBackground = true }.Start();

var clock = Stopwatch.StartNew();
double waitUntil = 0;
while (true)
{
    if (clock.Elapsed.TotalSeconds >= waitUntil && commands.TryTake(out string line))
    {
        string[] parts = line.Trim().Split(' ', 2);
        string rest = parts.Length > 1 ? parts[1] : "";
        switch (parts[0])
        {
            case "click":
                string[] nth = rest.StartsWith("#") ? rest.Substring(1).Split(' ', 2) : null;
                EngineHost.Click(nth == null ? rest : nth[1], nth == null ? 0 : int.Parse(nth[0]));
                break;
            case "type":
                string[] field = rest.Split(' ', 2);
                EngineHost.Type(int.Parse(field[0]), field.Length > 1 ? field[1] : "");
                break;
            case "wait": waitUntil = clock.Elapsed.TotalSeconds + double.Parse(rest, CultureInfo.InvariantCulture); break;
            case "screen": Console.WriteLine(EngineHost.Screen()); break;
            case "quit": return;
            case "": break;
            default: Console.WriteLine("commands: click [#n] <text>, type <n> <text>, wait <seconds>, screen, quit"); break;
        }
    }
    else if (clock.Elapsed.TotalSeconds >= waitUntil && commands.IsCompleted) return;
    EngineHost.Step();
    Thread.Sleep(16);
}
