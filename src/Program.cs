/*
 * Adds the mouse-as-touch and Escape-as-Back components before running the game, which is disposed
 * when Run returns.
 */
namespace Block
{
    public static class Program
    {
        static void Main()
        {
            using (var game = new Game1())
            {
                game.Components.Add(new TouchScreen(game));
                game.Components.Add(new BackKey(game));
                game.Run();
            }
        }
    }
}
