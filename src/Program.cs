using GoAvatarGo;

#if WINDOWS || XBOX
static class Program
{
    /// <summary>
    /// The main entry point for the application.
    /// </summary>
    static void Main()
    {
        using (GoAvatarGoGame game = new GoAvatarGoGame())
        {
            game.Run();
        }
    }
}
#endif
