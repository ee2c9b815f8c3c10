/*
 * Entry point: creates the game, runs its loop, then disposes it.
 */
namespace Example
{
	public static class Program
	{
		public static void Main()
		{
			using (CLASS_EXAMPLE_GAME game = new CLASS_EXAMPLE_GAME())
			{
				game.Run();
			}
		}
	}
}
