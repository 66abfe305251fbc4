// Stands in for the Unity player, not its code: it sets the screen, makes the first scene, runs
// the frame loop and hands each message argument to the web view as if the portal page sent it.
// It stops when the game quits, or when the messages are done and the loop is idle.
// Usage: Player [--web host:port] [--cdn url] [--screen WIDTHxHEIGHTxDPI] [uniwebview://path?k=v ...]
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        const int framesPerMessage = 120;
        const int framesAtMost = 600;

        public static void Main(string[] args)
        {
            string web = "localhost:8443", cdn = "https://localhost:8443/content/";
            List<string> messages = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--web") web = args[++i];
                else if (args[i] == "--cdn") cdn = args[++i];
                else if (args[i] == "--screen")
                {
                    int[] screen = args[++i].Split('x').Select(int.Parse).ToArray();
                    Screen.width = screen[0];
                    Screen.height = screen[1];
                    Screen.dpi = screen[2];
                }
                else messages.Add(args[i]);
            }

            obraNo_Site_Loader site = FirstScene.Create(web, cdn);
            PlayerLoop.Frame();
            UniWebView webView = site.GetComponent<UniWebView>();
            foreach (string message in messages)
            {
                Debug.Log("page sends " + message);
                webView.ReceiveMessage(message);
                run(framesPerMessage);
            }
            run(framesAtMost);
            Debug.Log(PlayerLoop.quitRequested ? "quit" : "idle");
        }

        // Frames at 60 a second until the game quits, no coroutine is left running, or the frames
        // run out.
        static void run(int frames)
        {
            for (int i = 0; i < frames && !PlayerLoop.quitRequested && !PlayerLoop.idle; i++)
            {
                PlayerLoop.Frame();
                System.Threading.Thread.Sleep(16);
            }
        }
    }
}
