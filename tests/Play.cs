/*
 * Drives the example as a person would: boots it, runs typed commands and keeps what they printed.
 * The stand-in is one global player, so tests run one at a time.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
    /// <summary>Boots the example afresh (MainMenu), then runs the commands; returns the log.</summary>
    public static string Start(params string[] commands) => Capture(() =>
    {
        Example.Boot();
        foreach (string command in commands) Example.Run(command);
    });

    /// <summary>Runs more commands; returns what they logged.</summary>
    public static string Do(params string[] commands) => Capture(() =>
    {
        foreach (string command in commands) Example.Run(command);
    });

    public static T Get<T>(string name) => GameObject.Find(name).GetComponent<T>();

    private static string Capture(Action action)
    {
        TextWriter console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try { action(); }
        finally { Console.SetOut(console); }
        return log.ToString();
    }
}
