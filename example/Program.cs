/*
 * The start: does Unity's part for the game's scripts. It loads the first scene of the build list
 * and then reads one command a line from standard input until quit, the end of input, or
 * Application.Quit.
 */
using System;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Example.Boot();
        string line;
        while (!Engine.quitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            Example.Run(line);
        }
    }
}
