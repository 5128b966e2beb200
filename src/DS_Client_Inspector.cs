/*
 * Draws a Unity inspector for DS_Client that shows its state in a colour, its server address, and
 * a connect or disconnect button chosen by that state.
 */
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;
namespace MultiplyChannel
{
	[CustomEditor(typeof(DS_Client))]
	public class DS_Client_Inspector : Editor
	{
		/// <summary>
		/// A state not listed here would make the lookup below throw KeyNotFoundException.
		/// </summary>
		private static readonly Dictionary<ClientState, Color> s_stateColorDic = new Dictionary<ClientState, Color>
		{
			{
				ClientState.Connected,
				Color.green
			},
			{
				ClientState.Error,
				Color.red
			},
			{
				ClientState.NotConnected,
				Color.gray
			},
			{
				ClientState.Trying_To_Connect,
				Color.yellow
			}
		};

		private DS_Client m_dsc;

		private void OnEnable()
		{
			m_dsc = (DS_Client)target;
		}

		public override void OnInspectorGUI()
		{
			EditorGUILayout.BeginVertical();
			EditorGUILayout.BeginHorizontal();
			GUILayout.Label("客户端状态：");
			// Saves GUI.color so only the state label is tinted; restoring it keeps later controls
			// uncoloured.
			Color color = GUI.color;
			GUI.color = s_stateColorDic[m_dsc.clientState];
			GUILayout.Label(m_dsc.clientState.ToString());
			GUI.color = color;
			EditorGUILayout.EndHorizontal();
			EditorGUILayout.LabelField($"服务器：{m_dsc.serverIp}:{m_dsc.serverPort}");
			// Only NotConnected and Connected get a button; other states show none.
			switch (m_dsc.clientState)
			{
			case ClientState.NotConnected:
				if (GUILayout.Button("连接至服务器"))
				{
					m_dsc.TryConnectToServer();
				}
				break;
			case ClientState.Connected:
				if (GUILayout.Button("断开服务器"))
				{
					m_dsc.DisconnectFromServer();
				}
				break;
			}
			EditorGUILayout.EndVertical();
		}
	}
}
