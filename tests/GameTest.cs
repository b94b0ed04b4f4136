using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the example does, on a PlayerPrefs file of its own, and plays it with the
/// example's commands. The output is what the stand-ins print.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected const int Port = 8643;
    protected readonly StringWriter output = new StringWriter();
    private readonly TextWriter console = Console.Out;

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json"));
        Console.SetOut(output);
        Restart();
    }

    public virtual void Dispose()
    {
        Console.SetOut(console);
        File.Delete(Environment.GetEnvironmentVariable("PLAYERPREFS_FILE"));
    }

    /// <summary>A new run of the game: what was not saved is lost.</summary>
    protected void Restart()
    {
        Engine.Reset();
        Data.is_replay = false;
        SettingLayer.isAudio = true;
        Player.Start(Port);
    }

    protected static void Do(params string[] lines)
    {
        foreach (string line in lines)
        {
            Player.Run(line);
        }
    }

    protected static BlockLayer Layer
    {
        get { return BlockLayer.instance; }
    }

    /// <summary>Saves a game: eight rows of '#' (taken) and '.', the score and the tray's piece ids.</summary>
    protected static void SaveGame(string[] rows, int score, params int[] tray)
    {
        MapSaveData map = new MapSaveData { cells = new(), blocks = new() };
        for (int i = 0; i < 8; i++)
        {
            for (int j = 0; j < 8; j++)
            {
                if (rows[i][j] == '#')
                {
                    map.cells.Add(new MapSaveData.CellData { x = i, y = j });
                }
            }
        }
        for (int k = 0; k < tray.Length; k++)
        {
            map.blocks.Add(new MapSaveData.BlockData { x = k * 2 - 2, id = tray[k] });
        }
        PlayerPrefs.SetString("MapData", JsonUtility.ToJson(map, true));
        PlayerPrefs.SetInt("Score_cur", score);
        PlayerPrefs.Save();
    }

    /// <summary>Plays from the home screen until the board is ready.</summary>
    protected static void Play()
    {
        Do("click play", "wait 4");
    }

    /// <summary>Drags the tray piece to put its top-left cell on board cell (i, j), then waits, by default for it to land.</summary>
    protected static void Drag(BlockNew block, int i, int j, string wait = "wait 1")
    {
        BoxCollider2D box = block.GetComponent<BoxCollider2D>();
        Vector3 from = block.transform.position + Vector3.Scale(box.offset, block.transform.lossyScale);
        Vector3 to = Data.MatrixToPosition(i, j) + new Vector3(box.offset.x, -2.3f, 0f);
        Do(Point("down", from), Point("move", to), "up", wait);
    }

    static string Point(string command, Vector3 p)
    {
        return FormattableString.Invariant($"{command} {p.x} {p.y}");
    }

    protected static string Board()
    {
        return string.Join("/", Enumerable.Range(0, 8).Select(i => new string(Enumerable.Range(0, 8)
            .Select(j => Layer.cells[i, j].gameObject.activeSelf ? '#' : '.').ToArray())));
    }

    protected static readonly string[] Empty = Enumerable.Repeat("........", 8).ToArray();

    /// <summary>Two free cells in each row and column: single cells fit, the 3×3 never does.</summary>
    protected static readonly string[] Sparse = { "..######", "#..#####", "##..####", "###..###", "####..##", "#####..#", "######..", ".######." };

    /// <summary>
    /// Plays a saved game with that score to its end, from the home screen or the last game-over
    /// panel: the single cell leaves only 3×3 pieces.
    /// </summary>
    protected static void EndGame(int score)
    {
        SaveGame(Sparse, score, 0, 3, 3);
        Do(Layer ? "click over_home" : "click play", "wait 4");
        Drag(Layer.blocks[0], 0, 0);
        Do("wait 9");
    }
}
