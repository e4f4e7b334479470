public static partial class Scenes
{
    public static void Pathfinding() { }
    public static void Agents() { }
}
