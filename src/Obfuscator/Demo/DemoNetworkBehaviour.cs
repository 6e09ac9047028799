/*
 * Shows the wiring for a UNet command: the static constructor registers InvokeCmdNetworkMethod
 * under a fixed hash, CallCmd_NetworkMethod runs Cmd_NetworkMethod directly on a host or writes a
 * message and sends it to the server, and the server-side invoker casts the behaviour back and
 * calls the command. Awake calls the command path and then a local method. OnSerialize reports no
 * state to sync.
 */
namespace Obfuscator.Demo
{
	using UnityEngine;
	using UnityEngine.Networking;

	public class DemoNetworkBehaviour : NetworkBehaviour
	{
		private static int _cmdNetworkMethodHash;

		static DemoNetworkBehaviour()
		{
			DemoNetworkBehaviour._cmdNetworkMethodHash = -1247910750;
			NetworkBehaviour.RegisterCommandDelegate(typeof(DemoNetworkBehaviour), DemoNetworkBehaviour._cmdNetworkMethodHash, new NetworkBehaviour.CmdDelegate(DemoNetworkBehaviour.InvokeCmdNetworkMethod));
			NetworkCRC.RegisterBehaviour("DemoNetworkBehaviour", 0);
		}

		private void Awake()
		{
			this.CallCmd_NetworkMethod();
			this.LocalMethod();
		}

		[Command]
		private void Cmd_NetworkMethod()
		{
		}

		private void LocalMethod()
		{
		}

		private void UnusedMethod()
		{
		}

		protected static void InvokeCmdNetworkMethod(NetworkBehaviour behaviour, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError("Command Cmd_NetworkMethod called on client.");
			}
			else
			{
				((DemoNetworkBehaviour)behaviour).Cmd_NetworkMethod();
			}
		}

		public void CallCmd_NetworkMethod()
		{
			if (!NetworkClient.active)
			{
				Debug.LogError("Command function Cmd_NetworkMethod called on server.");
			}
			else if (base.isServer)
			{
				this.Cmd_NetworkMethod();
			}
			else
			{
				NetworkWriter networkWriter = new NetworkWriter();
				networkWriter.Write((short)0);
				networkWriter.Write((short)5);
				// This hash must match the one registered in the static constructor, or the server
				// finds no invoker for the message.
				networkWriter.WritePackedUInt32((uint)DemoNetworkBehaviour._cmdNetworkMethodHash);
				networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
				base.SendCommandInternal(networkWriter, 0, "Cmd_NetworkMethod");
			}
		}

		public override bool OnSerialize(NetworkWriter writer, bool forceAll)
		{
			return false;
		}

		public override void OnDeserialize(NetworkReader reader, bool initialState)
		{
		}
	}
}
