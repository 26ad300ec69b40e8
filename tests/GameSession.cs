// The fixture of the tests that play the game through the host: the game server stand-in on a free loopback port
// (started in-process), the settings that point the game at it and at a device folder of the test's own (saved and
// restored), the host's scenes registered, and the service stand-ins as a new process has them.
using System;
using System.IO;
using ArmorBlitz.GameServer;
using ArmorBlitz.Host;
using UnityEngine;
using UnityEngine.Advertisements;

public abstract class GameSession : IDisposable
{
    protected readonly string folder;
    /// <summary>
    /// Picked before the constructor runs, so the server URL setting can name the port.
    /// </summary>
    protected readonly int port = ServerTests.FreePort();
    protected SoapServer server;
    readonly string oldServerUrl, oldPlayer, oldDataPath;

    protected GameSession(string player, bool startServer = true)
    {
        // Unique per test class and per instance, so device and server data are never shared
        // between tests.
        folder = Path.Combine(Path.GetTempPath(), "ArmorBlitz" + GetType().Name, Guid.NewGuid().ToString("N"));
        // The three settings are saved here so Dispose can put them back as they were.
        oldServerUrl = Environment.GetEnvironmentVariable(WCFServerConnection.SERVER_URL_SETTING);
        oldPlayer = Environment.GetEnvironmentVariable(CognitoSignIn.PlayerSetting);
        oldDataPath = Environment.GetEnvironmentVariable(Application.DataPathVariable);
        Environment.SetEnvironmentVariable(WCFServerConnection.SERVER_URL_SETTING, "http://127.0.0.1:" + port + "/");
        Environment.SetEnvironmentVariable(CognitoSignIn.PlayerSetting, player);
        Environment.SetEnvironmentVariable(Application.DataPathVariable, Path.Combine(folder, "device"));
        // Services start as a new process has them: billing unpaid, ads not finished, no
        // notifications, no analytics events.
        AppStoreBilling.Reset();
        Advertisement.Reset();
        PushNotifications.Reset();
        mixpanel.Mixpanel.Reset();
        Scenes.Register();
        // With false, a derived test starts the server itself through StartServer.
        if (startServer)
            StartServer();
    }

    protected void StartServer() => server = ArmorBlitz.GameServer.Program.Start(port, Path.Combine(folder, "server"));

    public virtual void Dispose()
    {
        StartTests.Restart();
        server?.Stop();
        Environment.SetEnvironmentVariable(WCFServerConnection.SERVER_URL_SETTING, oldServerUrl);
        Environment.SetEnvironmentVariable(CognitoSignIn.PlayerSetting, oldPlayer);
        Environment.SetEnvironmentVariable(Application.DataPathVariable, oldDataPath);
        // Back to empty, as a new process has it.
        WCFServerConnection.inputURL = string.Empty;
        // Undoes any time the tests moved the game's clock with SetServerTime.
        CustomTimeManager.CurInstance.SetServerTime(DateTime.UtcNow);
        AppStoreBilling.Reset();
        Advertisement.Reset();
        // Files still held open make the delete throw IOException; that is ignored so disposal
        // completes.
        try { Directory.Delete(folder, true); } catch (IOException) { }
    }
}
