/*
 * Keeps an estimate of server Unix time that persists across scenes: one fetched server value plus
 * the real time elapsed since it arrived. Start fetches once if the network is reachable, and
 * resuming from a pause refetches when the value is stale. Both request callbacks clear the
 * in-flight flag and raise OnGetTimeComplete.
 */
using System;
using Ucss;
using UnityEngine;

public class GeneralService : SolvaraMonoSingleton<GeneralService> 
{
	#region Enum

	public delegate void OnCompleteHandler(bool success);

	#endregion

	#region Events

	public event OnCompleteHandler OnGetTimeComplete;

	#endregion

	#region Properties

	/// <summary>
	/// Adds the whole seconds elapsed since the pull, e.g. a value of 1000 pulled at client time
	/// 5.0 and read at 12.7 gives 1000 + 7 = 1007; it is -1 until a pull succeeds.
	/// </summary>
	public int ServerTimestamp
	{
		get
		{
			if(_serverTimeWhenPulled > 0)
			{
				return _serverTimeWhenPulled + Mathf.FloorToInt(Time.realtimeSinceStartup - _clientTimeWhenPulled);
			}
			return -1;
		}
	}

	/// <summary>
	/// Reports int.MaxValue when no value is loaded, so the staleness check on resume always
	/// passes.
	/// </summary>
	public int TimePastSinceLastPull
	{
		get
		{
			if(_serverTimeWhenPulled > 0)
			{
				return Mathf.FloorToInt(Time.realtimeSinceStartup - _clientTimeWhenPulled);
			}
			return int.MaxValue;
		}
	}

	/// <summary>
	/// Try to get server time, if not succeeded.. get client's own time.
	/// </summary>
	public int TryGetServerTime
	{
		get
		{
			if(ServerTimestamp > 0)
				return ServerTimestamp;
			return Utility.DateTimeToUnixTimestamp();
		}
	}

	public bool IsServerClockLoaded
	{
		get
		{
			return (_serverTimeWhenPulled > 0);
		}
	}

	#endregion

	#region Methods

	protected override void Awake()
	{
		base.Awake();

		// Persist between scenes
		DontDestroyOnLoad(this);
	}

	// Use this for initialization
	void Start () 
	{
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			return;
		}
		
		GetServerTimeStamp();
	}

	void OnApplicationPause(bool pause)
	{
		if(pause == false)
		{
			// Refetches only if no request is in flight, the pause lasted over 10 seconds and the
			// last pull is over 60 seconds old.
			if(_isGettingServerTime == false && Time.realtimeSinceStartup - _pauseTime > 10 && TimePastSinceLastPull > 60) // 60 Seconds
			{
				GetServerTimeStamp();
			}
		}
		else
		{
			_pauseTime = Time.realtimeSinceStartup;
		}
	}

	public void GetServerTimeStamp()
	{
		_isGettingServerTime = true;
		
		Ucss.UCSS.HTTP.GetString("http://spellwords-time.example/spellwords/getServerUnixTime.php", (text, transactionId) => 
		{
			
			int serverTimeInt = 0;
			bool parseSuccessful = int.TryParse(text, out serverTimeInt);
			if(parseSuccessful)
			{
				_serverTimeWhenPulled = serverTimeInt;
				_clientTimeWhenPulled = Time.realtimeSinceStartup;
			}
			else
			{
				// A failed parse unloads the clock, so ServerTimestamp returns -1 and
				// TryGetServerTime uses local time.
				_serverTimeWhenPulled = 0;
			}
		
			_isGettingServerTime = false;
			if(OnGetTimeComplete != null) OnGetTimeComplete(parseSuccessful);
			
		}, (error, transactionId) => { _isGettingServerTime = false; if(OnGetTimeComplete != null) OnGetTimeComplete(false); }, null, 0);
	}

	#endregion

	#region Variables

	//Cashed
	private int _serverTimeWhenPulled;
	private float _clientTimeWhenPulled;

	//State
	private float _pauseTime;
	private bool _isGettingServerTime;

	#endregion
}
