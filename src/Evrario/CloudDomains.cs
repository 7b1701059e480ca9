/*
 * The hosts of the game's backend. They are fixed names; the engine's host map setting sends them
 * to wherever the backend runs.
 */
namespace Evrario
{
    public static class CloudDomains
    {
        public static string Api = "https://api.example";

        public static string Img = "https://img.example";
    }
}
