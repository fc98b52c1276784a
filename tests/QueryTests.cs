/*
 * Sends SQLRunRq requests through the shared ApiFixture and checks the returned statusCode and, on
 * success, the rows in the rowset XML. Rows are seeded with raw inserts into the underlying
 * tables, then read back under the query's column names, such as VendorNumber for recnum.
 */
using System.Xml;
using Xunit;

[Collection("api")]
public class QueryTests
{
    private readonly ApiFixture api;

    public QueryTests(ApiFixture api)
    {
        this.api = api;
    }

    private XmlElement Run(string sql, string user = "Supervisor")
    {
        // Wraps the SQL in a request, submits it as the given user, and returns the SQLRunRs
        // element, whose statusCode attribute every test reads.
        return (XmlElement)api.Submit("<SQLRunRq requestID=\"1\">" + sql + "</SQLRunRq>", user).SelectSingleNode("/MBXML/MBXMLMsgsRs/SQLRunRs");
    }

    [Fact]
    public void SqlRunOverVendorsAnswersTheColumnsAndOneRowPerVendor()
    {
        api.Execute("insert into actpay (recnum, vndnme, bal199) values (31, 'Birch Supply', 12.5), (32, 'Cedar Works', 0)");
        // The SQL sits inside XML, so comparison operators are written as entities; the doubled
        // quote in 'Elm''s' is SQL's escaped apostrophe.
        XmlElement rs = Run("<SQL>select VendorNumber, Name, Balance1099 from Vendor where VendorNumber &gt;= 31 and VendorNumber &lt;= 32 and Name &lt;&gt; 'Elm''s'</SQL>");
        XmlNamespaceManager ns = new XmlNamespaceManager(rs.OwnerDocument.NameTable);
        // The rowset's schema, data and row elements sit in these three namespaces, so the XPath
        // queries need these prefixes bound.
        ns.AddNamespace("s", "uuid:BDC6E3F0-6DA3-11d1-A2A3-00AA00C14882");
        ns.AddNamespace("rs", "urn:schemas-microsoft-com:rowset");
        ns.AddNamespace("z", "#RowsetSchema");

        Assert.Equal("0", rs.GetAttribute("statusCode"));
        // The second column in the schema must be Name, following the order of the select list.
        Assert.Equal("Name", rs.SelectSingleNode("xml/s:Schema/s:ElementType/s:AttributeType[@rs:number='2']/@name", ns).Value);
        XmlNodeList rows = rs.SelectNodes("xml/rs:data/z:row", ns);
        Assert.Equal(2, rows.Count);
        Assert.Equal("Birch Supply", ((XmlElement)rows[0]).GetAttribute("Name"));
        Assert.Equal("12.5", ((XmlElement)rows[0]).GetAttribute("Balance1099"));
        Assert.Equal("32", ((XmlElement)rows[1]).GetAttribute("VendorNumber"));
    }

    [Theory]
    [InlineData("", "Supervisor", "12601")]
    [InlineData("<SQL>delete from Vendor where VendorNumber = 31</SQL>", "Supervisor", "12602")]
    [InlineData("<SQL>select VendorNumber, Name from Vendor</SQL>", "Reader", "12803")]
    [InlineData("<SQL>select VendorNumber from Vendor where Name = 'x' union select lstnme from employ</SQL>", "Supervisor", "12604")]
    public void SqlRunRefusals(string sql, string user, string code)
    {
        // Seeds a Reader user and an fldsec row for actpay's vndnme column before each case, so
        // the Reader query that selects Name runs with that row present.
        api.Execute("insert into usrlst (usrnme, group1) values ('Reader', '1'); insert into fldsec values ('actpay', 'vndnme', 2)");
        Assert.Equal(code, Run(sql, user).GetAttribute("statusCode"));
    }
}
