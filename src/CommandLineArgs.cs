/*
 * Joins the process's command-line arguments with ones added at runtime, with duplicates dropped
 * by Union. It tests for a flag while ignoring case.
 */
using System.Collections.Generic;
using System.Linq;
using System;

public static class CommandLineArgs
{
    private static List<string> _additionnalArgs = new List<string>();
    public static List<string> Args
    {
        get
        {
            return Environment.GetCommandLineArgs().ToList().Union(_additionnalArgs).ToList();
        }
        set
        {
        }
    }

    public static bool Contains(string arg)
    {
        // Hyphens are stripped only from the stored arguments. Contains("gpv3") matches "--GPV3",
        // but an argument passed with hyphens never matches.
        return Args.Any(x => x.ToLower().Replace("-", string.Empty) == arg.ToLower());
    }

    public static void Add(string arg)
    {
        _additionnalArgs.Add(arg);
    }
}
