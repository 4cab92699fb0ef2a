namespace Quake_Win32
{
    /// <summary>
    /// The main class.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            // using disposes the game and its device once Run returns.
            using (Quake game = new Quake())
            {
                game.Run();
            }
        }
    }
}
