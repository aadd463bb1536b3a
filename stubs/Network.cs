// Stand-in for the game's network: object ids, network objects and their owners, byte packages
// and routed calls. Several peers can be played in one process: ZNet's id says which peer runs,
// and a routed call waits until the host delivers it to the peer it is meant for.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public readonly record struct ZDOID(long UserID, uint ID);

public sealed class ZDO
{
    public ZDOID m_uid;
    public long m_owner;
    public int m_prefab;

    public long GetOwner() => m_owner;
    public int GetPrefab() => m_prefab;
}

public sealed class ZDOMan
{
    public static ZDOMan instance;
    private readonly Dictionary<ZDOID, ZDO> m_objectsByID = new();
    private uint m_nextUid;

    public ZDOMan() => instance = this;

    public ZDO CreateNewZDO(long owner, int prefab)
    {
        var zdo = new ZDO { m_uid = new ZDOID(owner, ++m_nextUid), m_owner = owner, m_prefab = prefab };
        m_objectsByID[zdo.m_uid] = zdo;
        return zdo;
    }

    public ZDO GetZDO(ZDOID id) => m_objectsByID.GetValueOrDefault(id);
}

public static class ZNet
{
    /// <summary>The id of the peer that runs now.</summary>
    public static long m_uid;

    public static long GetUID() => m_uid;
}

public sealed class ZNetScene
{
    public static ZNetScene instance;
    public readonly List<GameObject> m_prefabs = new();

    public ZNetScene() => instance = this;

    public static int GetPrefabHash(GameObject prefab) => prefab.name.GetHashCode();
    public GameObject GetPrefab(int hash) => m_prefabs.Find(prefab => GetPrefabHash(prefab) == hash);
}

public sealed class ZPackage
{
    private readonly MemoryStream m_stream = new();
    private readonly BinaryWriter m_writer;
    private readonly BinaryReader m_reader;

    public ZPackage()
    {
        m_writer = new BinaryWriter(m_stream);
        m_reader = new BinaryReader(m_stream);
    }

    public ZPackage(byte[] data) : this()
    {
        m_stream.Write(data);
        m_stream.Position = 0;
    }

    public void Write(ZDOID id)
    {
        m_writer.Write(id.UserID);
        m_writer.Write(id.ID);
    }

    public void Write(bool value) => m_writer.Write(value);
    public void Write(byte value) => m_writer.Write(value);
    public ZDOID ReadZDOID() => new(m_reader.ReadInt64(), m_reader.ReadUInt32());
    public bool ReadBool() => m_reader.ReadBoolean();
    public byte ReadByte() => m_reader.ReadByte();
    public int Size() => (int)m_stream.Length;
    public int GetPos() => (int)m_stream.Position;
    public byte[] GetArray() => m_stream.ToArray();
}

public sealed class ZRoutedRpc
{
    public sealed record Message(long Sender, long Target, string Method, byte[] Data);

    public static ZRoutedRpc instance;
    private readonly Dictionary<string, Action<long, ZPackage>> m_functions = new();
    /// <summary>Calls sent to other peers that the host has not delivered yet.</summary>
    public readonly List<Message> m_pending = new();

    public ZRoutedRpc() => instance = this;

    public void Register<T>(string name, Action<long, T> handler) =>
        m_functions[name] = (Action<long, ZPackage>)(object)handler;

    public bool IsRegistered(string name) => m_functions.ContainsKey(name);

    public void InvokeRoutedRPC(long targetPeerID, string methodName, params object[] parameters) =>
        m_pending.Add(new Message(ZNet.GetUID(), targetPeerID, methodName,
            ((ZPackage)parameters[0]).GetArray()));

    /// <summary>The host hands each call meant for the running peer to its handler.</summary>
    public void Deliver()
    {
        foreach (var message in m_pending.FindAll(message => message.Target == ZNet.GetUID()))
        {
            m_pending.Remove(message);
            if (m_functions.TryGetValue(message.Method, out var handler))
                handler(message.Sender, new ZPackage(message.Data));
        }
    }
}
