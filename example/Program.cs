// The host's part that Unity's player and its scene files would play: filled in by the start issue.
public static class Program
{
    public static int Main(string[] args) => 0;
}
