public static partial class Scenes
{
    public static void Game() { }
    public static void Stage2() { }
}
