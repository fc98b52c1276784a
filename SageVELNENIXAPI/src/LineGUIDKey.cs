/*
 * Pairs a string identifier with a line number, holding data only.
 */
namespace Sage.VELNENIX.API
{
    public class LineGUIDKey
    {
        public string IdNum { get; set; }
        public int LineNumber { get; set; }
    }
}
