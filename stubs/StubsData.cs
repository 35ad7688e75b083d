// The folder every stand-in keeps its data in: $STUBS_DATA, by default "stubs" under the user's application data folder.
using System;
using System.IO;

internal static class StubsData
{
    public static string PathOf(string name)
    {
        string dir = Environment.GetEnvironmentVariable("STUBS_DATA");
        if (string.IsNullOrEmpty(dir))
            dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "stubs");
        return Path.Combine(dir, name);
    }
}
