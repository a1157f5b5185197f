// The start: stands in for the engine's player launching the boot scene.
public static class Program
{
    public static void Main(string[] args)
    {
    }
}
