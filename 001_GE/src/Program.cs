namespace GE
{
#if WINDOWS || XBOX
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            using (GeGame game = new GeGame())
            {
                game.Run();
            }
        }
    }
#endif
}
