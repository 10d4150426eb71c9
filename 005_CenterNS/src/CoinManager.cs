/*
 * Spawns pooled coin effects ahead of the player car along the raceway, and runs a list of compete
 * objects each frame. CoinManager's Init sets up a root object and the coin pool. Start captures
 * the player car and its raceway position. Each Update then measures the distance to the last
 * spawn point and queues a CreateCoinTask with a randomly chosen lane. That task places a pooled
 * coin on the raceway and records it in _createdCoins, and ReturnPool undoes both.
 * CSCompeteManager's lists exist only after Init, and it applies removals at the end of its
 * Update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CoinManager
{
    private static CoinManager _instance = null;
    public static CoinManager Instance
    {
        get
        {
            if (_instance == null)
                _instance = new CoinManager();
            return _instance;
        }
    }

    public CoinSpawnSetting _spawnSetting = new CoinSpawnSetting();
    public float SpawnDistance = 200.0f;

    public bool IsInit = false;
    public Transform RootObj = null;
    public string DataName = "Effect/FX_Coin";
    public int PoolAmount = 25;

    private GameCar _playerCar = null;
    private RacewayObject _lastRacewayObj = null;
    private float _lastRacewayMileage = 0.0f;
    private float _interval = 100.0f;
    private float _intervalRandomOffset = 10.0f;

    public List<GameObject> _createdCoins = new List<GameObject>();

    private float _destroyDistance = 15.0f;

    private TaskManager _taskMgr = new TaskManager();

    public CoinManager()
    { }
    public void Init(Action onCompleted)
    {
        var coinRoot = GameObject.Find("GameApp/DP_Static");
        if (coinRoot == null)
            RootObj = Utility.Instance.CreateGameObject(GameObject.Find("GameApp").transform, "DP_Static").transform;
        else
            RootObj = coinRoot.transform;
        PoolManager.CreatePool(DataName, PoolAmount, () => 
        {
            if (onCompleted != null)
                onCompleted();
        });
        IsInit = true;
    }
    /// <summary>
    /// Tracked coins are forgotten without being returned to the pool, and Update stays idle until
    /// Start sets the player car again.
    /// </summary>
    public void Reset()
    {
        _createdCoins.Clear();
        _playerCar = null;
        IsInit = false;
    }
    public void Start()
    {
        // Assumes the player car already exists, since its status is read on the next line.
        _playerCar = GameCarManager.Instance.GetCar(GameCarManager.PlayerCarGUID);
        _lastRacewayObj = _playerCar.Info.Status.CurRacewayObj;
        _lastRacewayMileage = _playerCar.Info.Status.CurRacewayMileage;
        _taskMgr.Start();
    }
    public void UpdateSetting(PickUpSpawnSetting setting)
    {
        _spawnSetting.Clone(setting);
        // Spacing is the mileage shared evenly by the coin count: a PassMileage of 1000 with a
        // Count of 10 gives 100 between coins.
        _interval = _spawnSetting.PassMileage / _spawnSetting.Count;
    }
    public void Update()
    {
        if (_playerCar == null)
            return;
        _taskMgr.Update();

        // Distance from the car to the last spawn point, which starts at the car's own position
        // after Start.
        var dist1 = _playerCar.RequestDistance(_lastRacewayObj, _lastRacewayMileage);
        // The integer Range gives an offset from -30 to 29, drawn again every frame.
        _intervalRandomOffset = UnityEngine.Random.Range(-30, 30);
        float nextDist = dist1 + _interval + _intervalRandomOffset;
        // With dist1 = 50, an interval of 100 and an offset of -10, nextDist is 140, which is
        // below 200, so a coin is queued. At most one coin is queued per frame.
        if (nextDist < SpawnDistance)
        {
            // Moves the spawn reference forward to the new point, so the next frame measures from
            // this coin.
            _playerCar.RequestRaceway(nextDist, out _lastRacewayObj, out _lastRacewayMileage);
            int lane = 0;
            // The lane comes from cumulative probabilities. With each of the first three set to
            // 0.25, a roll of 30 gives lane 1 and a roll of 80 falls through to lane 3.
            int prob = UnityEngine.Random.Range(0, 100);
            if (prob < _spawnSetting.Lane0Prob * 100f)
                lane = 0;
            else if (prob < (_spawnSetting.Lane0Prob + _spawnSetting.Lane1Prob) * 100f)
                lane = 1;
            else if (prob < (_spawnSetting.Lane0Prob + _spawnSetting.Lane1Prob + _spawnSetting.Lane2Prob) * 100f)
                lane = 2;
            else
                lane = 3;
            _taskMgr.AddTask(new CreateCoinTask(_lastRacewayObj, _lastRacewayMileage, lane, null));
        }
    }
    public void ReturnPool(GameObject obj)
    {
        _createdCoins.Remove(obj);
        PoolManager.ReturnObjectToPool(DataName, obj);
    }
}

class CreateCoinTask : Task
{
    public string GUID;
    public Action<GameCar> _completedHander = null;

    private RacewayObject _curRacewayObj = null;
    private float _curRacewayMileage = 0.0f;
    private int _laneIndex = 0;
    private bool _isCompleted = false;
    public CreateCoinTask(RacewayObject curRacewayObj, float curRacewayMileage, int laneIndex, Action<GameCar> onCompleted)
    {
        _curRacewayObj = curRacewayObj;
        _curRacewayMileage = curRacewayMileage;
        _laneIndex = laneIndex;
        _completedHander = onCompleted;
        GUID = Guid.NewGuid().ToString();
    }
    public override bool Equals(object obj)
    {
        // Tasks are equal only when their GUIDs match, so each task is distinct.
        var task = obj as CreateCoinTask;
        return task != null && task.GUID == GUID;
    }
    public override int GetHashCode()
    {
        return base.GetHashCode();
    }
    public override void Start()
    {
        base.Start();
        _isCompleted = false;

        SamplePoint point = _curRacewayObj.GetPoint(_laneIndex, _curRacewayMileage);
        GameObject coin = point == null ? null : PoolManager.GetObjectFromPool(CoinManager.Instance.DataName);
        // The coin is set on its lane point under the raceway, so it moves with the track; a point
        // past the raceway's end or an empty pool skips this coin and the queue goes on.
        if (coin != null)
        {
            coin.transform.parent = _curRacewayObj.transform;
            coin.transform.position = point.Position;
            coin.transform.rotation = point.Rotation;
            CoinManager.Instance._createdCoins.Add(coin);
        }
        _isCompleted = true;
    }
    public override void Update()
    {
        base.Update();

        if (_isCompleted)
        {
            // Finishes the request on the first Update after Start, whether a coin was placed or
            // skipped.
            Request.IsDone = true;
            return;
        }
    }
}

public class CSCompeteManager
{
	public enum CSCompeteType
	{
		AI1 = 0,
		AI2 = 1,
		AI3 = 2,
		PVP = 3,
		PVP2 = 4,
		MAX = 5,
	}
	
	public Action<int, CSCompeteType> CSCompeteAddHander;
	public Action<int, bool> CSCompeteResultHander;

	private bool _start = false;
	private List<CSCompete> _competes = null;
	private List<int> _waitForRemove = null;

	private static CSCompeteManager _instance = null;
	public static CSCompeteManager Instance
	{
		get
		{
			if (_instance == null)
				_instance = new CSCompeteManager();
			return _instance;
		}
	}

	public void Init()
	{
		_competes = new List<CSCompete>();
		_waitForRemove = new List<int>();
		_start = true;
	}
	public void Add(CSCompete compete)
	{
		if (compete != null)
			_competes.Add(compete);
	}
	public CSCompete Get(int id)
	{
		// Scans from the end, so the most recently added compete with a matching ID wins; returns
		// null when none matches.
		var count = _competes.Count;
		for (int i = count - 1; i >= 0; i--)
		{
			if (id == _competes[i].ID)
				return _competes[i];
		}
		return null;
	}
	public void Remove(int id)
	{
		// Only queues the ID; the compete stays live until the end of the next Update, and a
		// repeated ID is queued once.
		if (!_waitForRemove.Contains(id))
			_waitForRemove.Add(id);
	}
	public void Update()
	{
		if (_start)
		{
			var count = _competes.Count;
			// Updating from the last entry down lets a compete queue its own removal during its
			// update without disturbing this loop.
			for (int i = count - 1; i >= 0; i--)
			{
				_competes[i].Update();
			}
			var count1 = _waitForRemove.Count;
			for (int i = count1 - 1; i >= 0; i--)
			{
				var count2 = _competes.Count;
				// Removes every compete that carries the queued ID, not just the first.
				for (int j = count2 - 1; j >= 0; j--)
				{
					if (_competes[j].ID == _waitForRemove[i])
						_competes.RemoveAt(j);
				}
			}
			_waitForRemove.Clear();
		}
	}
}
