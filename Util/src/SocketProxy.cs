/*
 * Provides a line-based TCP channel for a given endpoint, used either as a server for one client
 * or as a client. The static getInstance overloads all reduce their arguments to an IPEndPoint and
 * return one shared object per endpoint, created on first request; the RemoveInstance overloads
 * drop it from that map. ServerStart opens a listener and a background thread that accepts one
 * client. Lines written before that client arrives are kept in a memory buffer and replayed to it
 * in order, under memStreamLock, before the live writer takes over; ServerConnected fires after
 * the replay. ClientConnect is the client-side path, and Dispose stops, closes and unregisters the
 * instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

public class SocketProxy : IDisposable
{
    public event EventHandler ServerConnected;
    private StreamWriter writer;
    private StreamReader reader;
    private StreamWriter memWriter;
    private MemoryStream memStream;
    private IPEndPoint ipEndPoint;

    /// <summary>
    /// Keyed by IPEndPoint, which compares address and port, so two endpoints built separately with
    /// the same values share one entry; getInstance creates the map lazily.
    /// </summary>
    private static Dictionary<IPEndPoint, SocketProxy> instances = null;
    public static IPEndPoint CURRENT_HW_SCAN_ENDPOINT = null;

    public static SocketProxy getInstance()
    {
        // Port 0 on loopback: when the server starts, the OS assigns a free port, which
        // GetCurrentPort reads back, while the map key stays at port 0.
        return getInstance(0);
    }

    public static SocketProxy getInstance(int port)
    {
        return getInstance("127.0.0.1", port);
    }

    public static SocketProxy getInstance(string ip, int port)
    {
        return getInstance(IPAddress.Parse(ip), port);
    }

    public static SocketProxy getInstance(IPAddress ip, int port)
    {
        return getInstance(new IPEndPoint(ip, port));
    }

    public static SocketProxy getInstance(IPEndPoint key)
    {
        if (instances == null) instances = new Dictionary<IPEndPoint, SocketProxy>();
        if (!instances.ContainsKey(key)) instances.Add(key, new SocketProxy(key));
        return instances[key];
    }

    public static void RemoveInstance(SocketProxy instance)
    {
        RemoveInstance(instance.ipEndPoint);
    }

    public static void RemoveInstance(int port)
    {
        RemoveInstance("127.0.0.1", port);
    }

    public static void RemoveInstance(string ip, int port)
    {
        RemoveInstance(IPAddress.Parse(ip), port);
    }

    public static void RemoveInstance(IPAddress ip, int port)
    {
        RemoveInstance(new IPEndPoint(ip, port));
    }

    public static void RemoveInstance(IPEndPoint key)
    {
        if (instances.ContainsKey(key)) instances.Remove(key);
    }

    TcpListener server = null;
    TcpClient client = null;
    Thread serverThread = null;
    /// <summary>
    /// Guards the handoff from buffering in memWriter to writing to the live client writer, so that
    /// no line goes to a buffer being closed.
    /// </summary>
    object memStreamLock = new object();

    private SocketProxy(IPEndPoint key)
    {
        ipEndPoint = key;
    }

    public void ServerStart()
    {
        Logger.getInstance().info("Starting server");
        // Start throws if the endpoint is already bound by another listener.
        server = new TcpListener(ipEndPoint);
        server.Start();
        memStream = new MemoryStream();
        memWriter = new StreamWriter(memStream);
        serverThread = new Thread(new ThreadStart(() =>
        {
            Logger.getInstance().info("Serve waiting client connection");
            try
            {
                // Blocks until a client connects; only the first client is ever accepted.
                client = server.AcceptTcpClient();
            }
            catch (SocketException)
            {
                // ServerStop before any client connected ends the blocked wait.
                return;
            }
            catch (InvalidOperationException)
            {
                // ServerStop came even before the wait began.
                return;
            }
            Logger.getInstance().info("Client connected.");
            lock (memStreamLock)
            {
                reader = new StreamReader(client.GetStream());
                StreamWriter cliWriter = new StreamWriter(client.GetStream());
                StreamReader memReader = new StreamReader(memStream);
                // Earlier writes left the position at the end, so the replay must rewind to read
                // the buffered lines from the start.
                memStream.Position = 0;
                while (!memReader.EndOfStream)
                {
                    cliWriter.WriteLine(memReader.ReadLine());
                }
                // Sent now: no later line may come to flush the replay.
                cliWriter.Flush();
                // Publishing writer inside the lock makes later WriteLine calls go straight to the
                // client.
                writer = cliWriter;
                // Closing memWriter also closes memStream; nulling both stops any further
                // buffering.
                memWriter.Close();
                memReader.Close();
                memWriter = null;
                memStream = null;
            }

            // Raised on the accept thread, not on the thread that called ServerStart.
            if (ServerConnected != null) ServerConnected(this, new EventArgs());
        }));
        serverThread.Start();
    }

    public int GetCurrentPort()
    {
        // Only valid after ServerStart has created the listener.
        return (server.LocalEndpoint as IPEndPoint).Port;
    }

    public void ServerStop()
    {
        // Streams and client are closed first; stopping the listener also wakes an accept thread
        // still blocked waiting.
        ClientClose();
        if (server != null)
        {
            Logger.getInstance().info("Stopping socket server");
            server.Stop();
        }
    }

    public void ClientClose()
    {
        Logger.getInstance().info("Closing socket stream");
        if (reader != null)
        {
            reader.Close();
        }
        reader = null;
        if (writer != null)
        {
            writer.Close();
        }
        writer = null;
        if (client != null)
        {
            Logger.getInstance().info("Closing socket client");
            client.Close();
        }
    }

    public void ClientConnect()
    {
        Logger.getInstance().info("Start ClientConnect");

        client = new TcpClient();
        // Blocks until connected, and throws SocketException if nothing is listening at the
        // endpoint.
        client.Connect(ipEndPoint);

        writer = new StreamWriter(client.GetStream());
        reader = new StreamReader(client.GetStream());
        Logger.getInstance().info("End ClientConnect");
    }

    public void WaitClientConnection()
    {
        // Spins, yielding with Sleep(0), until the accept thread or ClientConnect has set client.
        while (client == null)
        {
            Thread.Sleep(0);
        }
    }

    public void WriteLine(string output)
    {
        // Flushing after every line lets the peer see each line at once.
        if (writer != null)
        {
            writer.WriteLine(output);
            writer.Flush();
        }
        else
        {
            // Before ServerStart, or before ClientConnect in client mode, memWriter is null and
            // the line is dropped. The accept thread publishes writer before it clears memWriter,
            // so a line racing the swap still finds one of them.
            if (memWriter != null || writer != null)
            {
                lock (memStreamLock)
                {
                    if (writer != null) // to avoid disposed object exception, becuase server has connecto to client during last lock time.   
                    {
                        writer.WriteLine(output);
                        writer.Flush();
                    }
                    else
                    {
                        Logger.getInstance().warn("Client not connected. Writing to memory buffer.");
                        memWriter.WriteLine(output);
                        memWriter.Flush();
                        Logger.getInstance().info("Data written to memory buffer: " + output);
                    }
                }
            }
        }
    }

    public string ReadLine()
    {
        // Blocks until a full line arrives and returns null once the peer closes; reader is set
        // only after a connection exists.
        return reader.ReadLine();
    }

    #region IDisposable Members

    public void Dispose()
    {
        // Stops before unregistering, so a later getInstance for this endpoint gets a fresh object
        // and not a closed one.
        ServerStop();
        RemoveInstance(this);
    }

    #endregion
}
