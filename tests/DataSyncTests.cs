/*
 * Tests DS_Client against real UDP sockets. Two tests run the data-sync server program as a
 * separate dotnet process on a free loopback port and stop it by closing its standard input; the
 * third connects where nothing listens. waitFor plays the engine's frame loop, calling Update
 * every 10 ms for at most 500 frames, about five seconds, and then asserts the state. The
 * inspector test draws DS_Client_Inspector through the UnityEngine classes of this build and
 * searches the text they write.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using MultiplyChannel;
using UnityEngine;
using Xunit;

namespace MultiplyChannel.Tests
{
    public class DataSyncTests
    {
        private static int freePort()
        {
            // Binding to port 0 lets the system choose a free port; the socket closes on return,
            // so the port is only likely, not certain, to stay free.
            using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                socket.Bind(new IPEndPoint(IPAddress.Loopback, 0));
                return ((IPEndPoint)socket.LocalEndPoint).Port;
            }
        }

        /// <summary>Starts the server stand-in on a free loopback port; closing its input stops it.</summary>
        private static Process startServer(out int _port)
        {
            _port = freePort();
            ProcessStartInfo info = new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "DataSyncServer.dll")}\" {_port}")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            Process server = Process.Start(info);
            // Reading the first output line waits until the server has bound its socket, so the
            // client's first datagram cannot arrive before the server listens.
            Assert.StartsWith("listening", server.StandardOutput.ReadLine());
            return server;
        }

        /// <summary>Calls DS_Client.Update each frame, as the engine does, until the state is reached.</summary>
        private static void waitFor(DS_Client _client, ClientState _state)
        {
            for (int frame = 0; frame < 500 && _client.clientState != _state; frame++)
            {
                Thread.Sleep(10);
                _client.Update();
            }
            Assert.Equal(_state, _client.clientState);
        }

        private static string draw(DS_Client_Inspector _inspector, bool _press)
        {
            // Standard output is swapped for a StringWriter during the draw so the GUI lines can
            // be searched, and it is put back afterwards.
            TextWriter console = Console.Out;
            StringWriter drawn = new StringWriter();
            Console.SetOut(drawn);
            GUILayout.press = _press;
            _inspector.OnInspectorGUI();
            Console.SetOut(console);
            return drawn.ToString();
        }

        [Fact]
        public void ConnectingToAPortWhereNothingListensEndsInError()
        {
            DS_Client client = new DS_Client { serverPort = freePort() };
            client.TryConnectToServer();
            // Nothing listens on the port, so the pending error from ClientConnect reaches Update
            // as a SocketException and the client closes in Error.
            waitFor(client, ClientState.Error);
        }

        [Fact]
        public void InspectorButtonsConnectAndDisconnect()
        {
            using (Process server = startServer(out int port))
            {
                DS_Client client = new DS_Client { serverPort = port };
                DS_Client_Inspector inspector = new DS_Client_Inspector { target = client };
                typeof(DS_Client_Inspector).GetMethod("OnEnable", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(inspector, null);

                string drawn = draw(inspector, true);
                Assert.Contains(": NotConnected", drawn);
                Assert.Contains($"服务器：127.0.0.1:{port}", drawn);
                Assert.Contains("[连接至服务器] pressed", drawn);
                Assert.Equal(ClientState.Trying_To_Connect, client.clientState);
                // While the client waits for its answer, the inspector draws no button at all.
                Assert.DoesNotContain("button", draw(inspector, false));
                waitFor(client, ClientState.Connected);

                drawn = draw(inspector, true);
                Assert.Contains(": Connected", drawn);
                Assert.Contains("[断开服务器] pressed", drawn);
                Assert.Equal(ClientState.NotConnected, client.clientState);
                server.StandardInput.Close();
                server.WaitForExit();
            }
        }

        [Fact]
        public void ServerStoppingDisconnectsTheClient()
        {
            using (Process server = startServer(out int port))
            {
                DS_Client client = new DS_Client { serverPort = port };
                client.TryConnectToServer();
                waitFor(client, ClientState.Connected);
                server.StandardInput.Close();
                waitFor(client, ClientState.NotConnected);
                server.WaitForExit();
            }
        }
    }
}
