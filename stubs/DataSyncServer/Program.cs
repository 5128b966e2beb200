// Stand-in for the data-sync server (a game's server, not rebuilt here). Bound to 127.0.0.1 on the
// port it is given, it answers ClientConnect with DistributeId and a new id, forgets a client on
// ClientDisconnect, and sends ServerDisconnect to the clients it still knows when its standard
// input ends. Every datagram starts with its KcpProtocol value as an int32.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DataSync;

namespace DataSyncServer
{
    internal static class Program
    {
        private static readonly Dictionary<EndPoint, int> s_clients = new Dictionary<EndPoint, int>();
        private static Socket s_socket;
        private static int s_nextId = 1;

        private static int Main(string[] _args)
        {
            s_socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            s_socket.Bind(new IPEndPoint(IPAddress.Loopback, int.Parse(_args[0])));
            new Thread(receive) { IsBackground = true }.Start();
            Console.WriteLine($"listening on {s_socket.LocalEndPoint}");
            while (Console.ReadLine() != null)
            {
            }
            lock (s_clients)
            {
                foreach (EndPoint client in s_clients.Keys)
                {
                    send(client, KcpProtocol.ServerDisconnect);
                    Console.WriteLine($"{client}: ServerDisconnect");
                }
            }
            return 0;
        }

        private static void receive()
        {
            byte[] buffer = new byte[1024];
            while (true)
            {
                EndPoint client = new IPEndPoint(IPAddress.Any, 0);
                int size = s_socket.ReceiveFrom(buffer, ref client);
                if (size < sizeof(int))
                {
                    continue;
                }
                KcpProtocol protocol = (KcpProtocol)BitConverter.ToInt32(buffer, 0);
                lock (s_clients)
                {
                    if (protocol == KcpProtocol.ClientConnect)
                    {
                        s_clients[client] = s_nextId++;
                        send(client, KcpProtocol.DistributeId, s_clients[client]);
                        Console.WriteLine($"{client}: ClientConnect, DistributeId {s_clients[client]}");
                    }
                    else if (protocol == KcpProtocol.ClientDisconnect && s_clients.Remove(client))
                    {
                        Console.WriteLine($"{client}: ClientDisconnect");
                    }
                }
            }
        }

        private static void send(EndPoint _client, KcpProtocol _protocol, params int[] _values)
        {
            byte[] datagram = new byte[sizeof(int) * (1 + _values.Length)];
            BitConverter.GetBytes((int)_protocol).CopyTo(datagram, 0);
            for (int i = 0; i < _values.Length; i++)
            {
                BitConverter.GetBytes(_values[i]).CopyTo(datagram, sizeof(int) * (i + 1));
            }
            s_socket.SendTo(datagram, _client);
        }
    }
}
