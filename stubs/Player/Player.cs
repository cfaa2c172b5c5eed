// The start: does Unity's part and no more. It builds the first scene, runs the frame loop, builds
// each scene the game loads, and turns lines on standard input into the user's clicks and typing.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

namespace ProgramPlayer
{
    public static class Player
    {
        /// <summary>Starts a run: the host hooks and the first scene. Tests call this too.</summary>
        public static void Start(string scene = Scenes.First)
        {
            EngineHost.SceneBuilder = Scenes.Build;
            EngineHost.SceneIndexes[Scenes.First] = 0;
            EngineHost.BuildScene(scene, () => Scenes.Build(scene));
        }

        static int Main(string[] args)
        {
            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();

            var clock = Stopwatch.StartNew();
            double last = 0;
            void Frame()
            {
                Thread.Sleep(16);
                double now = clock.Elapsed.TotalSeconds;
                EngineHost.Frame((float)(now - last));
                last = now;
            }
            void Wait(float seconds)
            {
                double end = clock.Elapsed.TotalSeconds + seconds;
                while (clock.Elapsed.TotalSeconds < end && !EngineHost.HasQuit) Frame();
            }

            try
            {
                Start();
                Console.WriteLine(Commands.Help);
                while (!EngineHost.HasQuit)
                {
                    Frame();
                    while (!EngineHost.HasQuit && lines.TryTake(out var line))
                    {
                        try { Console.Write(Commands.Run(line, Wait)); }
                        catch (SceneNotBuiltException) { throw; }
                        catch (Exception ex) when (!(ex is SceneNotBuiltException)) { Console.WriteLine("! " + (ex.InnerException ?? ex).Message); }
                    }
                    if (lines.IsCompleted && lines.Count == 0) break;
                }
            }
            catch (SceneNotBuiltException ex)
            {
                Console.WriteLine(ex.Message);
                return 2;
            }
            return 0;
        }
    }
}
