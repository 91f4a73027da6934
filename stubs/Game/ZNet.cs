// Stand-in for the game's network (ZNet, ZNetPeer, ZRpc, ZPackage): a connection is two ZRpc ends
// in one process, and a call on one end runs the handler registered on the other.
using System;
using System.Collections.Generic;
using UnityEngine;

public class ZNet : MonoBehaviour
{
	public static ZNet instance;

	public bool m_isServer;
	private readonly List<ZNetPeer> m_peers = new List<ZNetPeer>();

	private void Awake()
	{
		instance = this;
	}

	public bool IsServer()
	{
		return m_isServer;
	}

	public List<ZNetPeer> GetPeers()
	{
		return m_peers;
	}

	public void OnNewConnection(ZNetPeer peer)
	{
		m_peers.Add(peer);
	}
}

public class ZNetPeer
{
	public ZRpc m_rpc;

	public ZNetPeer(ZRpc rpc)
	{
		m_rpc = rpc;
	}
}

public class ZRpc
{
	private readonly Dictionary<string, Action<ZRpc, object[]>> m_functions = new Dictionary<string, Action<ZRpc, object[]>>();
	private ZRpc m_other;

	/// <summary>
	/// Makes the other end of the connection whose one end is other, or a first end.
	/// </summary>
	public ZRpc(ZRpc other = null)
	{
		if (other != null)
		{
			m_other = other;
			other.m_other = this;
		}
	}

	public void Register<T>(string name, Action<ZRpc, T> f)
	{
		m_functions[name] = (rpc, args) => f(rpc, (T)args[0]);
	}

	/// <summary>
	/// Runs the handler that the other end registered under name; a name it lacks is dropped.
	/// </summary>
	public void Invoke(string method, params object[] parameters)
	{
		if (m_other != null && m_other.m_functions.TryGetValue(method, out Action<ZRpc, object[]> f))
		{
			f(m_other, parameters);
		}
	}
}

public class ZPackage
{
	private readonly Queue<string> m_strings = new Queue<string>();

	public void Write(string data)
	{
		m_strings.Enqueue(data);
	}

	public string ReadString()
	{
		return m_strings.Dequeue();
	}
}
