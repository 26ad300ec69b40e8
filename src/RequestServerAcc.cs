/*
 * Tests whether a TCP server is reachable by connecting once on a background thread and reporting
 * through static volatile flags: connectionSuccess or exceptionMessage is written first, then
 * connectionAttempedComplete, so a poller should read the others only after that flag turns true.
 */
using System;
using System.Net.Sockets;
using System.Threading;

//Tests a TCP connection to the server on a worker thread; ConnectToServer polls the flags each frame.
public class RequestServerAcc {

    public static volatile bool connectionStarted = false;
    public static volatile bool connectionAttempedComplete = false;
    public static volatile bool connectionSuccess = false;
    public static volatile string exceptionMessage = string.Empty;

    public static void establish_connection(string ip, int port)
    {
        connectionAttempedComplete = false;
        connectionSuccess = false;
        exceptionMessage = string.Empty;

        Thread connectThread = new Thread(() =>
        {
            try
            {
                // The client is disposed straight after connecting; only reachability is tested.
                using (TcpClient client = new TcpClient())
                {
                    client.Connect(ip, port);
                    connectionSuccess = true;
                }
            }
            catch (Exception e)
            {
                exceptionMessage = e.Message;
            }

            connectionAttempedComplete = true;
        });
        // A background thread does not keep the process alive at exit.
        connectThread.IsBackground = true;

        connectionStarted = true;
        connectThread.Start();
    }
}
