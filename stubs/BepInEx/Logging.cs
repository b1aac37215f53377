// Small working replacement for the plug-in loader's API (BepInEx): the log source a plug-in is given.
// The plug-in only keeps it, so nothing is written to it here.
namespace BepInEx.Logging;

public class ManualLogSource
{
}

// The loader's log hub; Plugin.cs names it in an alias, and nothing here calls it.
public static class Logger
{
}
