// Issue 3: time, saves and the game server. Each server test starts the stand-in server (stubs/GameServer)
// in-process on a free loopback port with its own data folder, and points the game at it through the setting.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ArmorBlitz.GameServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test gets its own server and data folder, and Dispose stops the server and puts the URL
/// setting back.
/// </summary>
public class ServerTests : IDisposable
{
    readonly SoapServer server;
    readonly string dataFolder;
    readonly string oldServerUrl;

    public ServerTests()
    {
        // A new GUID folder under the temp path keeps each test's saves apart from every other
        // test's.
        dataFolder = Path.Combine(Path.GetTempPath(), "ArmorBlitzServerTests", Guid.NewGuid().ToString("N"));
        server = Program.Start(FreePort(), dataFolder);

        // The earlier value is kept so that Dispose can restore it; it may be null.
        oldServerUrl = Environment.GetEnvironmentVariable(WCFServerConnection.SERVER_URL_SETTING);
        Environment.SetEnvironmentVariable(WCFServerConnection.SERVER_URL_SETTING, server.Url);
        // This runs after the setting changes, so the connection picks up this test's server URL.
        WCFServerConnection.InitializeServerEP();
    }

    public void Dispose()
    {
        // The engine is reset before the server stops, and the clock is moved back to real time,
        // because the tests here move it.
        Engine.Reset();
        server.Stop();
        Environment.SetEnvironmentVariable(WCFServerConnection.SERVER_URL_SETTING, oldServerUrl);
        WCFServerConnection.inputURL = string.Empty;
        CustomTimeManager.CurInstance.SetServerTime(DateTime.UtcNow);
        // A delete that throws IOException leaves the files behind instead of failing the test.
        try { Directory.Delete(dataFolder, true); } catch (IOException) { }
    }

    internal static int FreePort()
    {
        // Port 0 lets the system pick an unused loopback port. The listener is stopped before
        // returning, so the server can bind that port.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    internal static void WaitWhile(Func<bool> condition)
    {
        // Polling runs every 10 ms for up to 30 seconds. A condition that is already false returns
        // at once, and one still true at the deadline fails the assertion.
        DateTime giveUp = DateTime.UtcNow.AddSeconds(30);
        while (condition())
        {
            Assert.True(DateTime.UtcNow < giveUp, "timed out waiting for the server");
            Thread.Sleep(10);
        }
    }

    // A new player's data, as the start makes it before the first save.
    internal static void NewPlayer(string email)
    {
        UserData.userEmail = email;
        UserData.userName = "Tester";
        UserData.lastLoginTime = "2026-08-01";
        UserData.saveFileVer = 0;
        UserData.maxCardLimit = 50;
        UserData.oil = new UserData.ResourceTracker { curResourceCount = 500 };
        UserData.metal = new UserData.ResourceTracker { curResourceCount = 500 };
        UserData.currency = new UserData.ResourceTracker { curResourceCount = 1000 };
        UserData.cores = new UserData.ResourceTracker { curResourceCount = 50 };
        UserData.blueprint = new UserData.ResourceTracker();
        UserData.tankList = new List<UserData.TankSaveData>();
        UserData.generals = new List<UserData.GeneralData>();
        UserData.tileClearList = new List<UserData.MapSaveProgress>();
        UserData.factorySlots = new List<UserData.FactoryConstState>();
        UserData.tileResources = new List<UserData.TileResourceGain>();
        UserData.mailBoxData = new List<MailBoxData>();
        // The array has one entry per scouting slot, and each entry is left at its default.
        UserData.scoutingList = new UserData.ScoutSaveData[GameData.MAX_SCOUTING_SLOT];
        // The item slots are set up last, after every list exists.
        UserData.initialize_item_slots();
    }

    [Fact]
    public void LogInSetsTheClockAndTheSaveComesBackFromTheServer()
    {
        NewPlayer("saver@test");

        WCFServerConnection.LogInUser();
        // The login runs in the background, so the test polls its progress flag until it clears.
        WaitWhile(() => WCFServerConnection.LogInInProgress);
        Assert.True(UserData.loggedIn);
        // Logging in sets the game clock from the server, so it must fall within a minute of the
        // device's UTC time.
        Assert.InRange(CustomTimeManager.CurInstance.GetUTCTime(), DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow.AddMinutes(1));

        UserData.cores.curResourceCount = 1234;
        GDMileageSystem.UpdateMileagePt(10);
        // 3000 map records make the save larger than 64 KiB, so the size check below shows that a
        // large save makes the round trip.
        for (int i = 0; i < 3000; i++)
            UserData.tileClearList.Add(new UserData.MapSaveProgress { mapID = "MAP_" + i, clearProgress = i % 3 });
        AmazonCognitoServices.SavePlayerData(true);
        WaitWhile(() => WCFServerConnection.SaveInProgress);

        // The data is reset to a new player's values, so the 50 below proves the load is what
        // restores 1234.
        NewPlayer("saver@test");
        Assert.Equal(50, UserData.cores.curResourceCount);

        WCFServerConnection.LoadPlayerData();
        WaitWhile(() => WCFServerConnection.LoadInProgress);
        // LoadPlayerData only fetches the text; this call turns it back into UserData.
        UserData.load_save_file_JSON(WCFServerConnection.curUserSaveData);

        Assert.True(WCFServerConnection.curUserSaveData.Length > 64 * 1024);
        Assert.Equal(1234, UserData.cores.curResourceCount);
        Assert.Equal("Tester", UserData.userName);
        Assert.Equal("MAP_2999", UserData.tileClearList[2999].mapID);
        Assert.Contains("\"mileagePt\"", WCFServerConnection.curUserSaveData);
    }

    [Fact]
    public void ANewPlayerHasNoSaveOnTheServer()
    {
        NewPlayer("newcomer@test");

        WCFServerConnection.LoadPlayerData();
        WaitWhile(() => WCFServerConnection.LoadInProgress);

        // With no save stored, the fetched text is the empty string.
        Assert.Equal(string.Empty, WCFServerConnection.curUserSaveData);
    }

    [Fact]
    public void AFriendRequestFromAPlayerTheServerCannotNameFails()
    {
        NewPlayer("friendless@test");

        WCFServerConnection.SendFriendRequest("someone");
        // The result is -1 while the request is outstanding; the server answers 2 for a sender it
        // cannot name.
        WaitWhile(() => WCFServerConnection.requestResult == -1);

        Assert.Equal(2, WCFServerConnection.requestResult);
    }

    [Fact]
    public void MainNetworkManagerChannelsGetTheServersAnswer()
    {
        Engine.Reset();
        NewPlayer("channel@test");
        new GameObject("Network").AddComponent<MainNetworkManager>();
        // One frame runs so the new component can start before it is used.
        Engine.RunFrame();

        Assert.True(MainNetworkManager.networkManager.InitializeNetworkFeature("SAVE"));
        MainNetworkManager.networkManager.SendNetworkRequest(new ServerRequestData("SAVE", "LoadPlayerData"));
        ServerResponseData response = null;
        // The lambda stores each poll's answer in response, so the loop ends holding the first
        // non-null one.
        WaitWhile(() => (response = MainNetworkManager.networkManager.GetRequestReturnValue("SAVE")) == null);

        Assert.False(response.GetResponseResult());
        // The load fails because this player has no save, and the answer flags that with noSave.
        Assert.True(response.GetJSONData()["noSave"].AsBool);
    }

    static string ConnectionStatus(int port)
    {
        Engine.Reset();
        GameObject screen = new GameObject("ConnectScreen");
        ConnectToServer connect = screen.AddComponent<ConnectToServer>();
        connect.ipAddress = "127.0.0.1";
        connect.port = port;
        connect.connectionStatusDisplay = screen.AddComponent<Text>();

        // Each poll runs a frame so the connection attempt can progress, and it stops once the
        // status leaves "Attempting connection".
        Engine.RunFrame();
        WaitWhile(() =>
        {
            Engine.RunFrame();
            return connect.connectionStatusDisplay.text == "Attempting connection";
        });
        return connect.connectionStatusDisplay.text;
    }

    [Fact]
    public void ConnectToServerReportsTheConnection()
    {
        Assert.Equal("Connection Success", ConnectionStatus(new Uri(server.Url).Port));
        // A newly probed free port has nothing listening, so the attempt fails.
        Assert.StartsWith("Connection Failed! ", ConnectionStatus(FreePort()));
    }

    [Fact]
    public void TheServerKeepsSavesAcrossARestart()
    {
        NewPlayer("keeper@test");
        UserData.cores.curResourceCount = 77;
        WCFServerConnection.SavePlayerData();
        WaitWhile(() => WCFServerConnection.SaveInProgress);

        server.Stop();
        // The restarted server reads the same data folder on a new port, so the save must have
        // been written to disk.
        SoapServer restarted = Program.Start(FreePort(), dataFolder);
        try
        {
            Environment.SetEnvironmentVariable(WCFServerConnection.SERVER_URL_SETTING, restarted.Url);
            WCFServerConnection.InitializeServerEP();
            WCFServerConnection.LoadPlayerData();
            WaitWhile(() => WCFServerConnection.LoadInProgress);
            // The save stores the cores count under curSupplyCount, and it comes back as the text
            // 77.
            Assert.Equal("77", SimpleJSON.JSON.Parse(WCFServerConnection.curUserSaveData)["curSupplyCount"].Value);
        }
        finally
        {
            // The restarted server is stopped even when an assertion fails; Dispose stops only the
            // first server.
            restarted.Stop();
        }
    }
}

public class TimeTests
{
    [Fact]
    public void ParseISO8601TimeReadsTheServersUtcTime()
    {
        DateTime parsed = CustomTimeManager.ParseISO8601Time("2026-08-01T13:45:30");

        Assert.Equal(new DateTime(2026, 8, 1, 13, 45, 30, DateTimeKind.Utc), parsed);
        // The parsed value must be marked as UTC and not only hold the right fields.
        Assert.Equal(DateTimeKind.Utc, parsed.Kind);
    }

    [Fact]
    public void TimersEndByTheServerCorrectedClock()
    {
        try
        {
            DateTime deviceNow = DateTime.UtcNow;
            CustomTimer timer = new CustomTimer(deviceNow, deviceNow + TimeSpan.FromHours(1));
            CustomTimer.CustomTimeStruct started = CustomTimer.convert_to_my_structure(deviceNow);

            // The server clock is moved 30 minutes ahead of the device, and timers follow that
            // corrected time.
            CustomTimeManager.CurInstance.SetServerTime(deviceNow + TimeSpan.FromMinutes(30));
            Assert.False(timer.check_time_ended());
            Assert.InRange(timer.get_time_remaining(), TimeSpan.FromMinutes(29), TimeSpan.FromMinutes(30));
            // The counter since the start is allowed a minute either way, to cover the time the
            // test itself takes.
            Assert.InRange(CustomTimer.get_time_counter(started), TimeSpan.FromMinutes(29), TimeSpan.FromMinutes(31));

            CustomTimeManager.CurInstance.SetServerTime(deviceNow + TimeSpan.FromHours(2));
            Assert.True(timer.check_time_ended());
            // Once the end has passed, the remaining time stops at zero instead of going negative.
            Assert.Equal(TimeSpan.Zero, timer.get_time_remaining());
        }
        finally
        {
            // The clock is put back to real time even if an assertion fails.
            CustomTimeManager.CurInstance.SetServerTime(DateTime.UtcNow);
        }
    }

    [Fact]
    public void TimeStructsRoundTripAndAnUnsetOneThrows()
    {
        DateTime when = new DateTime(2026, 2, 28, 23, 59, 58, DateTimeKind.Utc);
        CustomTimer timer = new CustomTimer(CustomTimer.convert_to_my_structure(when), CustomTimer.convert_to_my_structure(when.AddSeconds(5)));

        Assert.Equal(when, CustomTimer.convert_to_system_struct(timer.TimeStart));
        // Five seconds past a month's last second rolls over into the next month's first day.
        Assert.Equal(new DateTime(2026, 3, 1, 0, 0, 3, DateTimeKind.Utc), timer.SystemTimeEnd);
        // Each part is padded to two digits.
        Assert.Equal("01:02:03", CustomTimer.get_string_representation(new TimeSpan(1, 2, 3)));
        // A default time struct cannot convert to a date, so the conversion throws.
        Assert.ThrowsAny<ArgumentException>(() => CustomTimer.convert_to_system_struct(new CustomTimer.CustomTimeStruct()));
    }
}
