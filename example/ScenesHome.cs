// Placeholder: the scene owner replaces this file.
public static partial class Scenes
{
    static void Splash() { }
    static void Home() { }
}
