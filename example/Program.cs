namespace RecipeBook.Example;

/// <summary>
/// The start: loads the plug-in in the stand-in host, then runs a frame for each line of standard
/// input until quit or the end of input.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Host.Start();
        System.Console.WriteLine("Recipe book in the stand-in host. Commands: " + Host.Commands);
        string line;
        while ((line = System.Console.ReadLine()) != null && line.Trim() != "quit")
        {
            System.Console.WriteLine("> " + line.Trim());
            System.Console.WriteLine(Host.Run(line));
        }
    }
}
