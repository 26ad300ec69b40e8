// UserData, GameData and the engine stand-in are static: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// The errors the game logged in this test: a network thread of an earlier test, whose server has stopped, may still
// report its refused connection here; and the login calendar logs the server's refusal of a second claim on one day
// (GDLoginCalendarNetworkManager.cs:35) at each later start of that day.
static class GameErrors
{
    public static System.Collections.Generic.List<string> Now =>
        UnityEngine.Debug.Errors.FindAll(e => !e.Contains("CommunicationException") && !e.Contains("today's login reward was already given"));
}
