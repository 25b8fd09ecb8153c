using System;
using System.Threading.Tasks;

// The start: creates the three parts' classes and sets them going against the stand-in
// (stubs/TwitchStandIn), whose address is the first argument.
public static class Program
{
    public static async Task<int> Main(string[] args)
    {
        var standIn = (args.Length > 0 ? args[0] : "http://127.0.0.1:5080").TrimEnd('/');
        Console.WriteLine("Back end example, stand-in at " + standIn);
        var api = await ApiPart.Run(standIn);
        await ChatPart.Run(standIn, api);
        await EventSubPart.Run(standIn, api);
        return 0;
    }
}
