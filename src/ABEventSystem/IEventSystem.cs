namespace ABEventSystem
{
    //One kind of game event (ScoreEventSystem) fed by GDEventNetworkManager with the server's event messages.
    public interface IEventSystem
    {
        //Sets the event system up from the event's data
        void InitializeManager(string inputMsg);

        //Updates it with new event information
        void UpdateEventManager(string inputMsg);
    }
}
