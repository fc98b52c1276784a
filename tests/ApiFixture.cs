using System;
using System.IO;
using System.Xml;
using Mono.Data.Sqlite;
using Sage.VELNENIX.API;
using Xunit;

// One API for all the API tests (its state is process-wide): a data source folder in the temp folder with the company
// Demo made from the shipped schema, and an archived company Old.
public class ApiFixture : IDisposable
{
    public readonly IIMBXML Api = new IMBXML();
    public readonly string Folder = Path.Combine(Path.GetTempPath(), "api-tests-" + Guid.NewGuid().ToString("N"));

    public ApiFixture()
    {
        Directory.CreateDirectory(Path.Combine(Folder, "Archive"));
        CreateCompany(Path.Combine(Folder, "Demo.db"));
        CreateCompany(Path.Combine(Folder, "Archive", "Old.db"));
        Assert.Equal(0, Api.IntializeAPI());
        Assert.Equal(0, Api.SetDataSource(Folder));
        Assert.Equal(0, Api.EnableRequests());
    }

    public static void CreateCompany(string file)
    {
        string schema = File.ReadAllText(Path.Combine(Path.GetDirectoryName(typeof(ApiFixture).Assembly.Location), "schema", "company.sql"));
        using (SqliteConnection connection = new SqliteConnection("Data Source=" + file))
        {
            connection.Open();
            using (SqliteCommand command = new SqliteCommand(schema, connection))
            {
                command.ExecuteNonQuery();
            }
        }
    }

    public void Execute(string sql)
    {
        using (SqliteConnection connection = new SqliteConnection("Data Source=" + Path.Combine(Folder, "Demo.db")))
        {
            connection.Open();
            new SqliteCommand(sql, connection).ExecuteNonQuery();
        }
    }

    // Submits the requests in an MBXML envelope for the company Demo and returns the response document.
    public XmlDocument Submit(string requests, string user = "Supervisor")
    {
        return Load(Api.submitXML("<MBXML><MBXMLSessionRq><Company>Demo</Company><User>" + user + "</User><Password></Password></MBXMLSessionRq><MBXMLMsgsRq messageSetID=\"1\" onError=\"continueOnError\">" + requests + "</MBXMLMsgsRq></MBXML>", ""));
    }

    public static XmlDocument Load(string xml)
    {
        XmlDocument document = new XmlDocument();
        document.LoadXml(xml);
        return document;
    }

    public void Dispose()
    {
        Api.DeIntializeAPI();
    }
}

[CollectionDefinition("api")]
public class ApiCollection : ICollectionFixture<ApiFixture>
{
}
