// Stand-in for the engine's old networking (UnityEngine.Networking): no network; client/server flags are plain switches.
using System;
using System.IO;

namespace UnityEngine.Networking
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CommandAttribute : Attribute
    {
    }

    // Set by a test or the host: run the command path as client, as server, or neither (both false).
    public class NetworkServer
    {
        public static bool active { get; set; }
    }

    public class NetworkClient
    {
        public static bool active { get; set; }
    }

    public class NetworkCRC
    {
        public static void RegisterBehaviour(string name, int channel) { }
    }

    public struct NetworkInstanceId
    {
        readonly uint id;
        public NetworkInstanceId(uint value) { id = value; }
        public uint Value { get { return id; } }
    }

    public class NetworkIdentity : Behaviour
    {
        static uint nextId = 1;
        [NonSerialized] NetworkInstanceId id;

        /// <summary>
        /// Here the id comes from a shared counter the first time it is read, whereas in UNet the
        /// server assigns it when the object is spawned.
        /// </summary>
        public NetworkInstanceId netId
        {
            get
            {
                if (id.Value == 0) id = new NetworkInstanceId(nextId++);
                return id;
            }
        }
    }

    public class NetworkReader { }

    public class NetworkWriter
    {
        readonly MemoryStream stream = new MemoryStream();
        readonly BinaryWriter w;

        public NetworkWriter() { w = new BinaryWriter(stream); }

        public void Write(short value) { w.Write(value); }
        public void Write(NetworkInstanceId value) { WritePackedUInt32(value.Value); }
        public void WritePackedUInt32(uint value)
        {
            while (value >= 0x80) { w.Write((byte)(value | 0x80)); value >>= 7; }
            w.Write((byte)value);
        }
        public byte[] ToArray() { w.Flush(); return stream.ToArray(); }
    }

    [RequireComponent(typeof(NetworkIdentity))]
    public class NetworkBehaviour : MonoBehaviour
    {
        public delegate void CmdDelegate(NetworkBehaviour obj, NetworkReader reader);

        /// <summary>
        /// This reads only the global flag, whereas in UNet it also requires this object's identity
        /// to be on a server.
        /// </summary>
        public bool isServer { get { return NetworkServer.active; } }

        protected static void RegisterCommandDelegate(Type invokeClass, int cmdHash, CmdDelegate func) { }

        // No server to send to: the command is logged.
        protected void SendCommandInternal(NetworkWriter writer, int channelId, string cmdName)
        {
            Debug.Write("[Network] ", "command " + cmdName + " sent (" + writer.ToArray().Length + " bytes, channel " + channelId + ")");
        }

        public virtual bool OnSerialize(NetworkWriter writer, bool initialState) { return false; }
        public virtual void OnDeserialize(NetworkReader reader, bool initialState) { }
    }
}
