using System.Text;
using Xunit;

// the tests run the editor host in this process, one at a time (it makes the project folder current)
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Host
{
    public static string NewProject() => Directory.CreateTempSubdirectory("solridor").FullName;

    // runs one host command in the project folder and returns what it printed
    public static string Run(string project, params string[] args)
    {
        var output = new StringWriter();
        // Main changes the current directory. Both it and Console.Out are restored even when Main
        // throws, so later tests do not run in the wrong folder or print nowhere.
        var (console, folder) = (Console.Out, Directory.GetCurrentDirectory());
        Console.SetOut(output);
        try
        {
            EditorHost.Program.Main(new[] { project }.Concat(args).ToArray());
        }
        finally
        {
            Console.SetOut(console);
            Directory.SetCurrentDirectory(folder);
        }
        return output.ToString();
    }

    public static string Read(string project, string asset) => File.ReadAllText(Path.Combine(project, asset), Encoding.UTF8);
}
