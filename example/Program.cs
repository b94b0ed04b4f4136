using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays the engine's part: starts at "Home" and runs a user's commands, one a line, each followed
/// by frames of the game. Touch points are world points, turned into screen points through the
/// main camera.
/// </summary>
public static class Player
{
    public const float FrameTime = 1f / 60f;

    public static void Start(int port)
    {
        Scenes.Register(port);
        UnityEngine.SceneManagement.SceneManager.LoadScene("Home");
        // The first frame loads the scene, the second starts it.
        Engine.RunFrame(FrameTime);
        Engine.RunFrame(FrameTime);
    }

    /// <summary>click NAME, down X Y, move X Y, up, type NAME TEXT, key NAME, wait SECONDS, quit.</summary>
    public static void Run(string line)
    {
        string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        int frames = 1;
        switch (words.Length == 0 ? "" : words[0])
        {
            case "click":
                if (!Engine.Click(words[1]))
                {
                    Console.WriteLine("no button " + words[1]);
                }
                break;
            case "down":
                Engine.Press(Screen(words));
                break;
            case "move":
                Engine.Move(Screen(words));
                break;
            case "up":
                Engine.Release();
                break;
            case "type":
                Engine.Find(words[1]).GetComponent<InputField>().text = words.Length > 2 ? words[2] : "";
                break;
            case "key":
                Engine.PressKey(Enum.Parse<KeyCode>(words[1]));
                break;
            case "wait":
                frames = (int)Math.Round(Number(words[1]) / FrameTime);
                break;
            case "quit":
                Application.Quit();
                return;
            default:
                Console.WriteLine("unknown command: " + line);
                return;
        }
        for (int i = 0; i < frames && !Engine.quit; i++)
        {
            Engine.RunFrame(FrameTime);
        }
    }

    static float Number(string word)
    {
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    static Vector3 Screen(string[] words)
    {
        return Camera.main.WorldToScreenPoint(new Vector3(Number(words[1]), Number(words[2]), 0f));
    }

    public static void Main()
    {
        int port = int.Parse(Environment.GetEnvironmentVariable("LEADERBOARD_PORT") ?? "8642");
        using (new LeaderboardServer(port))
        {
            Start(port);
            string line;
            while (!Engine.quit && (line = Console.ReadLine()) != null)
            {
                Run(line);
            }
        }
    }
}
