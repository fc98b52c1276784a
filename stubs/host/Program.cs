// Stand-in for the main program (a host that is not rebuilt here): it only carries the file version that the API
// compares with its own.
internal static class Program
{
  private static void Main()
  {
  }
}
