/*
 * Consecutive message codes starting at 56391, so ClientDisconnect is 56392 and HeartBeat is
 * 56397.
 */
using System.Net.Sockets;
using UnityEngine;

namespace DataSync
{
    public enum KcpProtocol
    {
        ClientConnect = 56391,
        ClientDisconnect,
        DistributeId,
        ServerDisconnect,
        KcpDataPackage,
        ACK,
        HeartBeat
    }
}
