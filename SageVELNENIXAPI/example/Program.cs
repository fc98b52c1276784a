using System;
using System.IO;
using Sage.VELNENIX.API;

// The caller's part: create the API class, initialise it, name the data source (the folder of company databases),
// enable requests, submit one request file (with SubmitCustomFieldsXML when its root is CFXML) and print the response.
internal static class Program
{
    private static int Main(string[] args)
    {
        if (args.Length != 2)
        {
            Console.Error.WriteLine("usage: ApiExample.exe <data source folder> <request file>");
            return 2;
        }

        IIMBXML api = new IMBXML();
        int status = api.IntializeAPI();
        if (status == 0) status = api.SetDataSource(args[0]);
        if (status == 0) status = api.EnableRequests();
        if (status != 0)
        {
            Console.Error.WriteLine("The API could not be started: " + status);
            return 1;
        }

        string request = File.ReadAllText(args[1]);
        Console.WriteLine(request.TrimStart().StartsWith("<CFXML") ? api.SubmitCustomFieldsXML(request, "") : api.submitXML(request, ""));
        api.DeIntializeAPI();
        return 0;
    }
}
