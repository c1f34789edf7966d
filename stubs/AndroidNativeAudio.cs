// Stand-in for AndroidNativeAudio (the phone's native sound pool, a device): it prints the file
// that plays.
using System;
using System.Collections.Generic;

public static class AndroidNativeAudio
{
    static readonly List<string> files = new List<string>();

    public static void makePool(int maxStreams)
    {
    }

    public static int load(string audioFile)
    {
        files.Add(audioFile);
        return files.Count - 1;
    }

    public static void play(int fileId)
    {
        Console.WriteLine("sound " + files[fileId]);
    }
}
