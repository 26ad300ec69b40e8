//The game server's status as the announcements see it at start (AnnouncementSystem.Start).
public class ServerStatus
{
    public ServerStatus()
    {
    }
}
