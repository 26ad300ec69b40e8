// UserData, GameData and the engine stand-in are static: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// The errors the game logged in this test: a network thread of an earlier test, whose server has stopped, may still
// report its refused connection here.
static class GameErrors
{
    public static System.Collections.Generic.List<string> Now =>
        UnityEngine.Debug.Errors.FindAll(e => !e.Contains("CommunicationException"));
}
