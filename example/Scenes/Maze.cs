public static partial class Scenes
{
    public static void GameModes() { }
    public static void MazeMenu() { }
    public static void MazeGame() { }
    public static void MazeGameAStar() { }
    public static void MazeWalk() { }
}
