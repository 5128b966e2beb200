/*
 * Keeps a UDP connection to the data-sync server and tracks it in clientState. TryConnectToServer
 * opens a connected socket and sends ClientConnect, and DisconnectFromServer sends
 * ClientDisconnect and closes. Update runs each frame and drains every datagram already waiting
 * without blocking, moving to Connected on DistributeId and to NotConnected on ServerDisconnect. A
 * socket error closes the socket and sets the state to Error.
 */
using System;
using System.Net;
using System.Net.Sockets;
using DataSync;
using UnityEngine;

namespace MultiplyChannel
{
    /// <summary>
    /// Data-sync client: joins the data-sync server over UDP. Every datagram starts with its
    /// KcpProtocol value as an int32. The engine calls Update each frame to take the server's answers.
    /// </summary>
    public class DS_Client : MonoBehaviour
    {
        public string serverIp = "127.0.0.1";
        public int serverPort;
        public ClientState clientState = ClientState.NotConnected;

        private Socket m_socket;
        private byte[] m_recvBuf = new byte[1024];

        public void TryConnectToServer()
        {
            try
            {
                m_socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                // Connect on a datagram socket sends nothing and only fixes the peer address, so
                // an absent server is found out later, through Update.
                m_socket.Connect(IPAddress.Parse(serverIp), serverPort);
                send(KcpProtocol.ClientConnect);
                // The state is set only after the send succeeds; if the send throws, the catch
                // leaves Error instead.
                clientState = ClientState.Trying_To_Connect;
            }
            catch (SocketException)
            {
                close(ClientState.Error);
            }
        }

        public void DisconnectFromServer()
        {
            try
            {
                // A send error is swallowed so that the socket is still closed and the state still
                // becomes NotConnected; with no socket open, send does nothing.
                send(KcpProtocol.ClientDisconnect);
            }
            catch (SocketException)
            {
            }
            close(ClientState.NotConnected);
        }

        public void Update()
        {
            try
            {
                // A pending socket error (nothing listening on the port) is thrown by Receive.
                while (m_socket != null && (m_socket.Poll(0, SelectMode.SelectRead) || m_socket.Poll(0, SelectMode.SelectError)))
                {
                    int size = m_socket.Receive(m_recvBuf);
                    // A datagram shorter than an int32 carries no protocol value and is dropped.
                    if (size < sizeof(int))
                    {
                        continue;
                    }
                    // Only the leading int32 is read: the id that follows DistributeId is not
                    // kept, and other protocol values are ignored.
                    switch ((KcpProtocol)BitConverter.ToInt32(m_recvBuf, 0))
                    {
                        case KcpProtocol.DistributeId:
                            clientState = ClientState.Connected;
                            break;
                        case KcpProtocol.ServerDisconnect:
                            // close clears m_socket, so the loop condition stops the drain after
                            // this datagram.
                            close(ClientState.NotConnected);
                            break;
                    }
                }
            }
            catch (SocketException)
            {
                close(ClientState.Error);
            }
        }

        private void send(KcpProtocol _protocol)
        {
            m_socket?.Send(BitConverter.GetBytes((int)_protocol));
        }

        /// <summary>
        /// Every exit path comes here: it closes any socket and clears it, so later Update and send
        /// calls do nothing, then records the new state.
        /// </summary>
        private void close(ClientState _state)
        {
            m_socket?.Close();
            m_socket = null;
            clientState = _state;
        }
    }
}
