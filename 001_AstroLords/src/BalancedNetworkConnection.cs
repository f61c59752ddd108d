/*
 * Keeps one game connection alive across a list of balancer addresses. It picks a random balancer
 * that has not failed recently and moves on to another when connecting or restoring fails. A
 * single NetworkConnection is built once and reused for every balancer, so data subscribers and
 * logging follow it across switches. Failure bookkeeping is a parallel list of fail times compared
 * against a clock cached by Update, so Update must be called every frame. Public callbacks and
 * events go through MonoBehaviourInstance.ExecuteInMainThread. Restore progress combines the count
 * of failed balancers with the inner connection's own retry progress.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class BalancedNetworkConnection
{
	bool _logging;

	int _port;
	int _policyPort;

	float _balancerOffTimeout;
	/// <summary>
	/// Copy of Time.realtimeSinceStartup taken in Update; every fail-time mark and check uses it,
	/// so it stays 0 until the first Update and stops advancing if Update is no longer called.
	/// </summary>
	float _realtimeSinceStartup;

	/// <summary>
	/// Created once in the constructor and never replaced; every balancer is reached by
	/// reconnecting this same object.
	/// </summary>
	NetworkConnection _currBalancerConnection; 
	/// <summary>
	/// True only while OnConnectionRestoringFailed is trying another balancer, until that attempt
	/// reports back on the main thread.
	/// </summary>
	bool _isRestoringConnection;

	/// <summary>
	/// Index i of _balancers and index i of _lastBalancerConnectionFailTime describe the same
	/// balancer; both lists are filled together in the constructor and never resized afterwards.
	/// </summary>
	List<string> _balancers; // paths to balancers 
	List<float> _lastBalancerConnectionFailTime; // Время в секундах, когда балансировщик отвалился. -infinity, когда еще не отваливался 
	/// <summary>
	/// Set for the whole of a public Connect call, including retries on other balancers, while the
	/// inner connection's own flag covers a single attempt.
	/// </summary>
	bool _isConnecting;

	// ============================================================================
	/// <param name="balancerOffTimeout">if balancer is disconected longer than this period, it's considerd broken</param>
	public BalancedNetworkConnection( IEnumerable<string> balancers, int port, int policyPort, float balancerOffTimeout, bool zip, bool logging )
	{
		_logging = logging;
		_port = port;
		_policyPort = policyPort;
		_balancerOffTimeout = balancerOffTimeout;

		_balancers = new List<string>();
		_lastBalancerConnectionFailTime = new List<float>();
		foreach( string balancer_ip in balancers )
		{
			_balancers.Add(balancer_ip);
			// The 0 only sizes the list; InitBalancersFailTimes right after replaces each entry
			// with negative infinity, so every balancer starts as working.
			_lastBalancerConnectionFailTime.Add(0f);
		}
		InitBalancersFailTimes();

		// One-second connect timeout and up to 30 restore tries per balancer;
		// RestoreConnectionProgress reads the try count back through RestoreConnectionTriesCount.
		_currBalancerConnection = new NetworkConnection(connectionTimeout:1.0f, restoreConnectionTriesCount:30, zip:zip, logging:logging);
		_currBalancerConnection.OnConnectionRestored += OnConnectionRestored;
		// When the inner connection gives up restoring, the current balancer is blamed and another
		// one is tried.
		_currBalancerConnection.OnRestoringFailed += OnCurrBalancerRestoringFailed;

		if( _logging )
			UnityEngine.Debug.Log("Balancers count = " + _balancers.Count);
	}

	// ============================================================================
	/// <summary>
	/// Произошло восстановление соединения (включая смену ноды (не балансировщика) и переход на новое соединение)
	/// </summary>
	public event Action OnConnectionRestoredAction;

	/// <summary>
	/// Соединение было установлено с первого раза
	/// </summary>
	public event Action OnConnected;

	/// <summary>
	/// Соединение было потеряно, а до этого было установлено (то есть соединение не восстановлено, данные утеряны)
	/// </summary>
	public event Action OnDisconnected;

	/// <summary>
	/// Все балансировщики отключились и соединение не восстанавливается, сообщать пользователю о разрыве необходимо. 
	/// </summary>
	public event Action OnAllBalancersFailed;

	/// <summary>
	/// Пришел пакет данных, нужно обработать данные и отрепортить о том, что данные обработаны возвращением true, если данные корректны и false, если они испорчены
	/// </summary>
	public event Action<byte[], int> OnDataReceived
	{
		// Subscribers attach to the inner connection directly; because that object is never
		// replaced, they keep receiving data after a balancer change.
		add { _currBalancerConnection.OnDataReceived += value; }
		remove { _currBalancerConnection.OnDataReceived -= value; }
	}

	public bool Logging
	{
		get { return _logging; }
		set
		{
			_logging = value;
			if( _currBalancerConnection != null )
				_currBalancerConnection.Logging = _logging;
		}
	}

	public string IP
	{
		get
		{
			if( _currBalancerConnection == null )
				return string.Empty;

			return _currBalancerConnection.IP;
		}
	}
	// ============================================================================
	/// <summary>
	/// При необходимости закрыть соединение (метод Disconect()), мы еще подержим соединение открытым на указанное количество секунд,
	/// в результате пакеты, отосланные сервером на несколько секунд раньше команды "Отключиться от сервера"
	/// все равно обработаются, и их не потеряются
	/// </summary>
	/// <param name="delay"></param>
	public void SetDisconnectionAdmittingTimeout( float delay )
	{
		_currBalancerConnection.SetDisconnectionAdmittingTimeout(delay);
	}

	// ============================================================================
	public void Update()
	{
		// Caching the time here is what lets failed balancers age back into the working set;
		// without regular Update calls they stay marked as failed.
		_realtimeSinceStartup = Time.realtimeSinceStartup;
		_currBalancerConnection.Update();
	}

	// ============================================================================
	public void Connect( Action<bool> onResponse )
	{
		if( _logging )
			Debug.Log("Start connecting to rand game balancer");

		_isConnecting = true;

		// ConnectPrivate's failure path calls Connect again, so this wrapper runs once per attempt
		// in a retry chain; the caller's callback is always sent through ExecuteInMainThread.
		ConnectPrivate( delegate(bool success)
		{
			_isConnecting = false;
			MonoBehaviourInstance.ExecuteInMainThread(delegate()
			{
				if( onResponse != null )
					onResponse(success);
			});
		});
	}

	// ============================================================================
	void ConnectPrivate( Action<bool> onResponse )
	{
		// Returns -1 once every balancer has been marked failed within the last
		// _balancerOffTimeout seconds.
		int rand_balancer_ind = GetRandWorkingBalancer();
		if( _logging )
			Debug.Log(rand_balancer_ind + "-th balancer selected");

		if( rand_balancer_ind == -1 ) // все балансировщики не работают
		{
			CallOnAllBalancersFailed();

			if( onResponse != null )
				onResponse(false);
			return;
		}

		// The balancer string from the list is passed as the host; MarkBalancerAsFailed later
		// finds the index again by matching the connection's IP against that list.
		_currBalancerConnection.Connect(_balancers[rand_balancer_ind], _port, _policyPort, delegate(bool success)
		{
			if( success )
			{
				// Балансировщик подключился
				if( _logging )
					Debug.Log("Balancer connect success");

				CallOnConnected();

				if( onResponse != null )
					onResponse(true);
			} else
			{
				// Балансировщик не подключился (пробуем подключиться к другим)
				if( _logging )
					Debug.Log("Balancer connect failed, trying next balancer.");

				// Marking before retrying removes this balancer from the random pick, so each
				// failed attempt shrinks the working set and the chain ends in success or in the
				// -1 branch above. Example: with three balancers where the first two picks fail,
				// the third pick has only one candidate left.
				MarkBalancerAsFailed();
				Connect(onResponse);
			}
		});
	}

	// ============================================================================
	public void ChangeBalancer( int balancerInd, Action<bool> onResponse = null )
	{
		// The comparison uses CurrBalancerInd, which matches the connection IP against the list;
		// asking for the current balancer reports success without reconnecting.
		if( balancerInd == CurrBalancerInd )
		{
			if( onResponse != null )
				onResponse(true);
			return;
		}

		if( _logging )
			Debug.Log("Changing balancer to " + balancerInd + "-th");

		// Cleared only when the direct or fallback connection finishes, in each branch below.
		IsChangingBalancers = true;

		ALNetwork.Disconnect();

		// Проверка, работал ли этот балансировщик
		if( IsBalancerWorking(balancerInd) )
		{
			// Only a balancer not marked failed within _balancerOffTimeout is tried directly;
			// otherwise the switch falls straight back to a random working balancer.
			_currBalancerConnection.Connect(_balancers[balancerInd], _port, _policyPort, delegate(bool success)
			{
				// Соединение установлено
				if( success )
				{
					if( _logging )
						Debug.Log("Balancer changed successfully");

					IsChangingBalancers = false;

					// The switch counts as both a fresh connection and a restored one, so
					// OnConnected and OnConnectionRestoredAction both fire.
					CallOnConnected();
					OnConnectionRestored();

					if( onResponse != null )
						onResponse(true);
				} else
				{
					if( _logging )
						Debug.Log("Balancer changing failed, blaming balancer and reconecting to any alive balancer.");

					// Возникло какое-то недоразумение, надо списать этот балансировщик и коннектиться к любому другому
					MarkBalancerAsFailed();
					// The caller gets false whatever the fallback achieves, because false here
					// means the requested balancer was not reached; IsChangingBalancers stays set
					// until the fallback finishes.
					Connect( delegate(bool reconnectAnywhereSuccess)
					{
						IsChangingBalancers = false;
						if( onResponse != null )
							onResponse(false);
					});
				}
			});

		} else
		{
			if( _logging )
				Debug.Log("Balancer changing failed, selected balancer is considered not working, reconecting to any alive balancer.");

			// Этот балансировщик не работал, надо попробовать законнектиться к другому
			Connect( delegate(bool reconnectAnywhereSuccess)
			{
				IsChangingBalancers = false;
				// Listeners hear about a restored connection only when the fallback actually
				// connected; the caller still gets false because the requested balancer was not
				// used.
				if( reconnectAnywhereSuccess )
					OnConnectionRestored();
				if( onResponse != null )
					onResponse(false);
			});
		}
	}

	// ============================================================================
	public bool Disconect()
	{
		// Returns false without doing anything when already disconnected, so the result tells
		// whether a disconnect was actually started.
		if( _currBalancerConnection == null || !_currBalancerConnection.IsConnected )
			return false;

		_currBalancerConnection.Disconnect();

		return true;
	}

	// ============================================================================
	void OnConnectionRestored()
	{
		// Мы получили все пакеты, доставленные до отключения соединения, можно сообщить об этом наружу и перевести соединение в нормальный режим

		if( OnConnectionRestoredAction != null )
			OnConnectionRestoredAction();
	}

	// ============================================================================
	public bool IsRestoringConnection
	{
		// True during the inner connection's own retries, and also during the switch to another
		// balancer after those retries run out.
		get { return _isRestoringConnection || (_currBalancerConnection != null && _currBalancerConnection.IsRestoringConnection); }
	}

	// ============================================================================
	void OnCurrBalancerRestoringFailed()
	{
		// Blames the balancer the connection was on, then looks for another.
		MarkBalancerAsFailed();
		OnConnectionRestoringFailed();
	}

	// ============================================================================
	void OnConnectionRestoringFailed()
	{
		// Counts balancers not marked failed within _balancerOffTimeout; the one just blamed is
		// already excluded.
		int workingBalancersCount = GetWorkingBalancersCount();
		if( workingBalancersCount == 0 )
		{
			CallOnAllBalancersFailed();
			// Восстановлени не удалось, других балансировщиков нет, сообщаем всему коду об этом и тихо закрываем соединение
		} else
		{
			if( _logging )
				Debug.Log("Trying to reconnecting to rand game balancer, left balancers = " + workingBalancersCount);

			_isRestoringConnection = true;
			// ConnectPrivate is used rather than Connect, so _isConnecting stays false during a
			// restore. A failed reconnect re-enters this method on the main thread, which either
			// tries again or raises the all-failed event.
			ConnectPrivate( delegate(bool success)
			{
				MonoBehaviourInstance.ExecuteInMainThread(delegate()
				{
					_isRestoringConnection = false;
					if( !success )
						OnConnectionRestoringFailed();
				});
			});
		}
	}

	// ============================================================================
	public float RestoreConnectionProgress
	{
		get
		{
			// Returns 0 whenever no restore is in progress.
			if( _currBalancerConnection == null || (!_isRestoringConnection && !_currBalancerConnection.IsRestoringConnection) )
				return 0;

			float curr_connection_progress;
			int curr_balancer_connection_count;
			if( _currBalancerConnection.IsRestoringConnection )
			{
				// The inner progress fraction is scaled to a count of tries so it can be added to
				// whole-balancer counts.
				curr_connection_progress = _currBalancerConnection.RestoreConnectionProgress * _currBalancerConnection.RestoreConnectionTriesCount;
				curr_balancer_connection_count = _currBalancerConnection.RestoreConnectionTriesCount;
			} else
			{
				curr_connection_progress = _currBalancerConnection.ConnectionProgress;
				curr_balancer_connection_count = 1;
			}

			int balancer_count = _balancers.Count;
			int balancer_left_count = GetWorkingBalancersCount();
			// Worked example: with 4 balancers, 1 marked failed and the inner connection restoring
			// at 0.5 of 30 tries, the result is (4 - 3 + 15) / (4 + 30) = 16 / 34, about 0.47.
			// During a switch with ConnectionProgress 0.5 it is (1 + 0.5) / (4 + 1) = 0.3.
			return (balancer_count - balancer_left_count + curr_connection_progress) / ((float)balancer_count + curr_balancer_connection_count);
		}
	}

	// ============================================================================
	public int CurrBalancerInd
	{
		// Returns -1 when the connection's IP matches no entry in _balancers; callers that index
		// the lists with it, such as MarkBalancerAsFailed, need a match.
		get { return _balancers.IndexOf(_currBalancerConnection.IP); }
	}

	// ============================================================================
	string CurrBalancerIP
	{
		get { return _currBalancerConnection.IP; }
	}

	// ============================================================================
	/// <summary>
	/// Проверить работал ли этот балансировщик в последнее время
	/// </summary>
	bool IsBalancerWorking(int ind)
	{
		// A balancer counts as working once its fail time plus the timeout lies in the past.
		// Example: failed at 100 s with a 30 s timeout, it is excluded until the cached clock
		// passes 130 s; negative infinity makes it working at any time.
		return _lastBalancerConnectionFailTime[ind] + _balancerOffTimeout < _realtimeSinceStartup;
	}

	// ============================================================================
	void MarkBalancerAsFailed()
	{
		// Uses the cached clock rather than the live time, so the mark carries the time of the
		// last Update.
		_lastBalancerConnectionFailTime[CurrBalancerInd] = _realtimeSinceStartup;
		if( _logging )
			UnityEngine.Debug.Log("balancer " + _balancers[CurrBalancerInd] + " set as failed");
	}
	
	// ============================================================================
	int GetWorkingBalancersCount()
	{
		int count = 0;
		for( int i = 0; i < _balancers.Count; i++ )
		{
			if( IsBalancerWorking(i) )
				count++;
		}
		return count;
	}

	// ============================================================================
	public bool AllBalancersFailed
	{
		get { return GetWorkingBalancersCount() == 0; }
	}

	// ============================================================================
	/// <summary>
	/// Выдать случайный работающий сейчас балансировщик. Если все балансировщики отвалились (не отвечают), то вернет -1
	/// </summary>
	int GetRandWorkingBalancer()
	{
		int workingCount = GetWorkingBalancersCount();
		if( workingCount == 0 )
			return -1;

		int rand_ind = -1;
		// Picks the n-th working balancer and skips failed ones. Example: working flags yes, no,
		// yes, yes give workingCount 3; rand_walk 2 walks past indices 0 and 2 and returns 3.
		// Next() is non-negative, so the modulo stays in range.
		int rand_walk = new System.Random().Next() % workingCount;
		int counter = 0;
		for( int i = 0; i < _balancers.Count; i++ )
		{
			if( !IsBalancerWorking(i) )
				continue;

			if( counter == rand_walk )
			{
				rand_ind = i;
				break;
			}
			counter++;
		}
		return rand_ind;
	}

	// ============================================================================
	public void AnticipateNetworkRestored()
	{
		// Clears every failure mark, so all balancers become eligible again regardless of
		// _balancerOffTimeout.
		InitBalancersFailTimes();
	}

	// ============================================================================
	void InitBalancersFailTimes()
	{
		for( int i = 0; i < _balancers.Count; i++ )
			_lastBalancerConnectionFailTime[i] = float.NegativeInfinity;
	}

	// ============================================================================
	public bool IsConnected
	{
		get { return _currBalancerConnection.IsConnected; }
	}

	// ============================================================================
	public bool IsConnecting
	{
		// Covers both a single attempt on the inner connection and the whole retry chain started
		// by Connect.
		get { return _isConnecting || _currBalancerConnection.IsConnecting; }
	}

	// ============================================================================
	public bool IsChangingBalancers { get; private set; }

	// ============================================================================
	void CallOnConnected()
	{
		// Raised on the main thread; the log line is written even when logging is off.
		MonoBehaviourInstance.ExecuteInMainThread(delegate()
		{
			UnityEngine.Debug.Log("Balancer connection established to " + CurrBalancerIP + "-th balancer");

			if( OnConnected != null )
				OnConnected();
		});
	}

	// ============================================================================
	void CallOnDisconnected()
	{
		MonoBehaviourInstance.ExecuteInMainThread(delegate()
		{
			UnityEngine.Debug.Log("Balancer connection broken from " + CurrBalancerIP + "-th balancer");

			if( OnDisconnected != null )
				OnDisconnected();
		});
	}

	// ============================================================================
	void CallOnAllBalancersFailed()
	{
		// Reached both from ConnectPrivate when no balancer is left and from
		// OnConnectionRestoringFailed.
		MonoBehaviourInstance.ExecuteInMainThread(delegate()
		{
			UnityEngine.Debug.Log("Balancer connection restoring failed");

			if( OnAllBalancersFailed != null )
				OnAllBalancersFailed();
		});
	}

	// ============================================================================
	public bool SendData( byte[] data )
	{
		// Refuses to send while disconnected instead of handing the data to the inner connection;
		// otherwise returns the inner send result.
		if( !IsConnected )
		{
			if( _logging )
				UnityEngine.Debug.Log("BalancedNetworkConnection.SendData failed, not connected");
			return false;
		}
		bool success = _currBalancerConnection.SendData(data);
		return success;
	}

	// ============================================================================
	public void Destroy()
	{
		_currBalancerConnection.OnConnectionRestored -= OnConnectionRestored;
	}
}
