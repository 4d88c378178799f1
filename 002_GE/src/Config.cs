/*
 * Holds the fixed screen size and ground line, plus the map width, which Initialize resets and
 * castle upgrades widen.
 */
namespace GE
{
    public static class Config
    {
        public static void Initialize()
        {
            mapWidth = 800;
        }

        public static readonly int screenWidth = 800;
        public static readonly int screenHeight = 600;
        public static readonly int Baseline = 500;
        public static int mapWidth = 800;
    }
}
