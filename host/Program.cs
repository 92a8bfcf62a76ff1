using System;

public static class Program
{
	public static int Main(string[] args)
	{
		Console.WriteLine("host: the scenes come with the issue on the start");
		return 0;
	}
}
