// Placeholder: the scene owner replaces this file.
public static partial class Scenes
{
    static void Map() { }
    static void Town() { }
}
