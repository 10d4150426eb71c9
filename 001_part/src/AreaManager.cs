/*
 * Builds a track from scene blocks listed as "scene/block" rows and streams it as the player
 * drives. Init copies the rows and queues scene loads on a TaskManager that Update pumps. Once the
 * pass-point pools exist, ReStart lays the first UsingBlockCountMax blocks end to end under
 * AreaRoot. Each time the player car leaves a raceway, OnOutOfRaceway appends a block, recycles
 * the oldest one, and unloads or loads scenes so that a window of rows ahead stays resident. While
 * a pass runs, AddPassPoint measures the gaps in the pass-point list against each appended block
 * and drops pooled marker effects into it.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Reached through Instance. The event handlers and the task callbacks all share the fields below,
/// so Init must run before any track method.
/// </summary>
public class AreaManager
{
	/// <summary>
	/// 重新获取目前使用的BlockObject
	/// </summary>
	public System.Action<BlockObject> BlockChangedHander = null;
    /// <summary>
    /// 车子离开赛道发出的事件
    /// </summary>
    public System.Action<string, RacewayObject> OutOfRacewayHander;
	/// <summary>
	/// 更新SceneSetting事件（场景名, SceneSetting）
	/// </summary>
	public System.Action<string, SceneSetting> SceneSettingUpdateHander = null;
	/// <summary>
	/// 预加载sceneBlock节数
	/// </summary>
	public int PreLoadSceneBlockCount = 5;
    /// <summary>
    /// 保持使用的最大block数
    /// </summary>
	public int UsingBlockCountMax = 3;
	/// <summary>
	/// 赛道总长度
	/// </summary>
	public float TotalMileage = 0;
	/// <summary>
	/// Parent of every block in use. Moving this root moves all of those blocks together, while
	/// parked blocks stay under their own scenes.
	/// </summary>
	public Transform AreaRoot = null;
    /// <summary>
    /// Distance covered along the appended blocks since the last placed pass marker, measured to
    /// the end of the last block. AddPassPoint compares it with the next gap.
    /// </summary>
    private float _currentMileage = 0;

    /// <summary>
    /// Resource paths that also serve as pool keys. RemoveBlock sends markers back to these pools
    /// by matching object names against the text after "Effect/".
    /// </summary>
    private string PassPoint_Null_DataName = "Effect/FX_PassPoint_Null";
    private string PassPoint_Check_DataName = "Effect/FX_PassPoint_Check";
    private string PassPoint_Terminal_DataName = "Effect/FX_PassPoint_Terminal";
    public bool IsInit = false;
    /// <summary>
    /// Row format: the text before the first '_' is the area key, the text before the first '/' is
    /// the scene key, and the text after it is the block key. For example, "A_B/Block_1" gives area
    /// "A", scene "A_B" and block "Block_1".
    /// </summary>
    private List<string> _sceneBlockCfg = null;
    /// <summary>
    /// Kept equal to the row count after trimming. It is the modulus that wraps block and scene row
    /// indices.
    /// </summary>
    private int _sceneBlockCfgRowCount = 0;
    /// <summary>
    /// Number of raceways the player has left since ReStart. It only grows; AddBlock and the
    /// scene-load row wrap it by the row count.
    /// </summary>
    private int _curSceneBlockIndex = 0;
	/// <summary>
	/// Blocks laid end to end, oldest first. Index 0 is the block RemoveBlock recycles, and the
	/// last entry is the one the next block attaches to.
	/// </summary>
	public List<BlockObject> UsingBlocks = new List<BlockObject>();
	private List<PassPointInfo> _passPointInfoList = new List<PassPointInfo>();
	/// <summary>
	/// Index of the gap entry in _passPointInfoList that the next marker uses. It rises by one for
	/// each marker pair placed.
	/// </summary>
	private int _curPassIndex = 0;
	private TaskManager _taskMgr = new TaskManager();
	/// <summary>
	/// Maps an area key to its loaded scenes and their Block_ children. OnSceneCreated fills it and
	/// AddBlock reads it.
	/// </summary>
	private Dictionary<string, AreaData> _areas = new Dictionary<string, AreaData>();
	private System.Action _onCompleted = null;
	/// <summary>
	/// Far-off spot where unused blocks are parked. RemoveBlock and new-area loads raise it by
	/// _hidePosOffset so parked blocks do not share one position.
	/// </summary>
	private Vector3 _hidePos = new Vector3(1000, 1000, 1000);
	private Vector3 _hidePosOffset = new Vector3(0, 100, 0);
    /// <summary>
    /// Scene names registered by OnSceneCreated. OnOutOfRaceway scans this list to decide which
    /// scenes to unload.
    /// </summary>
    private List<string> _loadedScenes = new List<string>();
    /// <summary>
    /// Area of the last block added from a named row. An empty row draws its random block from this
    /// area.
    /// </summary>
    private string _curAreaName = "";
    /// <summary>
    /// Set by StartPass. While it is true, each appended block also gets pass markers.
    /// </summary>
    private bool _start = false;
    private float _delay = 0.5f;
	private Quaternion _desiredRotation = Quaternion.identity;

    /// <summary>
    /// Number of raceway exits that pass before blocks start being appended. With 1, leaving the
    /// first block adds nothing, and leaving the second appends row 3.
    /// </summary>
    private int initAddBlockIndex = 1;

    /// <summary>
    /// Only events that carry this id drive block streaming in OnOutOfRaceway.
    /// </summary>
    public static string PlayerCarGUID = "PlayerCar";

    private static AreaManager _instance = null;
    /// <summary>
    /// Created on first access. Init resets it, so the same instance serves each new track.
    /// </summary>
    public static AreaManager Instance
    {
        get
        {
            if (_instance == null)
                _instance = new AreaManager();
            return _instance;
        }
    }

    /// <summary>
    /// The order matters. Reset clears the previous track, the copied rows feed PreLoadScenes, and
    /// the callback task is added after the scene-load tasks so OnInitCompleted is queued behind
    /// them. IsInit is set last, which lets Update start pumping the task manager.
    /// </summary>
    public void Init(Transform root, List<string> sceneBlockCfg, List<PassPointInfo> passPointInfoList, System.Action onCompleted)
    {
        Reset();
        AreaRoot = root;
        // A copy, so the trimming below and the next Reset leave the caller's list as it is.
        _sceneBlockCfg = new List<string>(sceneBlockCfg);
        _sceneBlockCfgRowCount = _sceneBlockCfg.Count;
        // Only trailing empty rows are dropped. Empty rows in the middle stay and make AddBlock
        // pick a random unused block from the current area.
        for (int i = _sceneBlockCfg.Count - 1; i >= 0; i--)
        {
            if (string.IsNullOrEmpty(_sceneBlockCfg[i]))
            {
                _sceneBlockCfg.RemoveAt(i);
                _sceneBlockCfgRowCount--;
            }
            else
                break;
        }
        // The pass list is kept by reference, unlike the rows. StartPass and AddPassPoint read it
        // later.
        _passPointInfoList = passPointInfoList;
		_onCompleted = onCompleted;
        PreLoadScenes();
        CallbackTask task = new CallbackTask();
        task.CallbackHander += OnInitCompleted;
        _taskMgr.AddTask(task);
        _taskMgr.Start();
        IsInit = true;
    }

    /// <summary>
    /// Parks every in-use block at _hidePos under its own scene, stops pending tasks, clears the
    /// area records and destroys the three marker pools.
    /// </summary>
    public void Reset()
    {
        if (_sceneBlockCfg != null)
            _sceneBlockCfg.Clear();
        // Walks backwards so RemoveAt does not shift entries still to be visited. Null entries are
        // simply dropped.
        for (int i = UsingBlocks.Count - 1; i >= 0; i--)
        {
            if (UsingBlocks[i] != null)
            {
                UsingBlocks[i].ThisTransform.position = _hidePos;
                UsingBlocks[i].ThisTransform.parent = UsingBlocks[i].ParentSceneSetting.transform;
            }
            UsingBlocks.RemoveAt(i);
        }
        _curSceneBlockIndex = 0;
        _curPassIndex = 0;
        IsInit = false;
        _taskMgr.Stop();
        _areas.Clear();
		TotalMileage = 0;
        _currentMileage = 0;
		_onCompleted = null;
        PoolManager.DestoryPool(PassPoint_Null_DataName);
        PoolManager.DestoryPool(PassPoint_Check_DataName);
        PoolManager.DestoryPool(PassPoint_Terminal_DataName);
        IsInit = false;
        _start = false;
    }

    public void Start(SamplePoint lanePoint)
    {
        AreaRoot.position = lanePoint.Position;
    }

    /// <summary>
    /// Both counters start at -mileage, so the first gap is measured from mileage metres into the
    /// block that holds racewayObj. For example, mileage 20 and a first gap of 100 place the first
    /// marker 120 m into that block, if the block is longer than 120 m. Blocks before racewayObj
    /// get no markers; if racewayObj is not in use, every block from index 0 is marked.
    /// </summary>
    public void StartPass(RacewayObject racewayObj, float mileage)
    {
		_start = true;
        _currentMileage = -mileage;
        TotalMileage = -mileage;
        int index = 0;
        for (int i = 0; i < UsingBlocks.Count; i++)
        {
            if (UsingBlocks[i].RacewayObj == racewayObj)
            {
                index = i;
                break;
            }
        }
        for (int i = index; i < UsingBlocks.Count; i++)
            AddPassPoint(UsingBlocks[i]);
    }

    /// <summary>
    /// Rebuilds the track from row 0. Every block is recycled, rows 0 to UsingBlockCountMax - 1 are
    /// laid again, and the first block's scene settings are applied. No markers are placed, because
    /// _start is cleared first.
    /// </summary>
    public void ReStart()
    {
        _start = false;
        _curSceneBlockIndex = 0;
        _curPassIndex = 0;
        TotalMileage = 0;
        _currentMileage = 0;

        while(UsingBlocks.Count > 0)
            RemoveBlock();
        for (int i = 0; i < UsingBlockCountMax; i++)
            AddBlock(i);
        UpdateSceneSetting(null, UsingBlocks[0]);
    }

    /// <summary>
    /// RemoveBlock calls these three methods to hand each marker back to the pool it came from.
    /// </summary>
    public void ReturnPassPointNullToPool(GameObject obj)
    {
        PoolManager.ReturnObjectToPool(PassPoint_Null_DataName, obj);
    }

    public void ReturnPassPointCheckToPool(GameObject obj)
    {
        PoolManager.ReturnObjectToPool(PassPoint_Check_DataName, obj);
    }

    public void ReturnPassPointTerminalToPool(GameObject obj)
    {
        PoolManager.ReturnObjectToPool(PassPoint_Terminal_DataName, obj);
    }

	/// <summary>
	/// Shifts AreaRoot, and every block in use with it, back by the point's position. Parked blocks
	/// hang under their scenes and do not move.
	/// </summary>
	public void OnPlayerSamplePointUpdate(SamplePoint lanePoint)
	{
		AreaRoot.position -= lanePoint.Position;
	}


    /// <summary>
    /// Does nothing until Init sets IsInit. Reset clears the flag, which stops the task manager
    /// from being updated.
    /// </summary>
    public void Update()
    {
        if (IsInit == false)
            return;

        _taskMgr.Update();
    }

    /// <summary>
    /// Returns null when index is at or beyond the number of blocks in use.
    /// </summary>
    public BlockObject GetBlock(int index)
    {
        BlockObject bo = null;
        if (index < UsingBlocks.Count)
            bo = UsingBlocks[index];
        return bo;
    }

	/// <summary>
	/// Hands the scene look over from lastBo's scene to nextBo's. The old scene's lights go off,
	/// nextBo's render settings load, and on iOS only its lights come on, matching OnSceneCreated
	/// switching them off at load. Either argument may be null, and subscribers hear only about
	/// nextBo's scene.
	/// </summary>
	public void UpdateSceneSetting(BlockObject lastBo, BlockObject nextBo)
	{
		if (lastBo != null && lastBo.ParentSceneSetting != null)
		{
			if (lastBo.ParentSceneSetting.LightsObj != null)
				lastBo.ParentSceneSetting.LightsObj.gameObject.SetActive(false);
		}

		if (nextBo != null && nextBo.ParentSceneSetting != null)
		{
			nextBo.ParentSceneSetting.LoadRenderSettings();
			if(GameApp.Instance.CurPlatform == GameApp.Platform.iOS && nextBo.ParentSceneSetting.LightsObj != null)
				nextBo.ParentSceneSetting.LightsObj.gameObject.SetActive(true);
			if(SceneSettingUpdateHander != null)
				SceneSettingUpdateHander(nextBo.ParentSceneSetting.gameObject.name, nextBo.ParentSceneSetting);
		}
	}

    /// <summary>
    /// 接管车子离开Raceway事件
    /// </summary>
    /// <param name="carGUID"></param>
    /// <param name="racewayObj"></param>
    public void OnOutOfRaceway(string carGUID, RacewayObject racewayObj)
    {
		// For other cars the event is only passed on to OutOfRacewayHander.
		if (carGUID == PlayerCarGUID)
		{
			_curSceneBlockIndex++;
			// With initAddBlockIndex 1, ReStart lays rows 0 to 2. Leaving block 0 sets the index
			// to 1 and nothing is added. Leaving block 1 sets it to 2, appends row 3 and recycles
			// block 0, so one block always stays behind the player.
			if (_curSceneBlockIndex > initAddBlockIndex)
			{
				AddBlock(_curSceneBlockIndex + 1);
                // End of the keep window, PreLoadSceneBlockCount rows past the row just left. With
                // the defaults and an index of 2, this is 6.
                int index = PreLoadSceneBlockCount + _curSceneBlockIndex - initAddBlockIndex;
                // Blocks in use hang under AreaRoot, so their scenes are named by ParentSceneSetting.
                string removeRacewayObj = racewayObj.ParentBlock.ParentSceneSetting.name;
                string preserveSceneName = racewayObj.NextRacewayObject != null ? racewayObj.NextRacewayObject.ParentBlock.ParentSceneSetting.name : "";
                string addedSceneName = UsingBlocks[UsingBlocks.Count - 1].ParentSceneSetting.name;

                // A loaded scene is kept when a row from _curSceneBlockIndex - 1 up to index
                // (exclusive) names it; when min > 0, the rest of that window wraps to the start
                // of the list. A scene is also kept when it holds the block just left, the next
                // block or the block just added, which an empty row may take from any scene.
                List<string> removeSceneList = new List<string>();
                for (int i = 0; i < _loadedScenes.Count; i++)
                {
                    string scene = _loadedScenes[i];
                    bool flag = false;
                    // With 10 rows and _curSceneBlockIndex 2, index 6 gives min -4, so rows 1 to 5
                    // are checked. With _curSceneBlockIndex 7, index 11 gives min 1, so rows 6 to
                    // 9 are checked and then row 0.
                    int min = index - _sceneBlockCfg.Count;

                    int max = min >= 0 ? _sceneBlockCfg.Count : index;
                    for (int j = _curSceneBlockIndex - 1; j < max; j++)
                    {
                        string sceneBlock = _sceneBlockCfg[j];
                        if (string.IsNullOrEmpty(sceneBlock) == false)
                        {
                            // The scene key is the trimmed text before the first '/'. A non-empty
                            // row without a '/' throws here.
                            string n = sceneBlock.Substring(0, sceneBlock.IndexOf('/'));
                            n = n.Trim();
                            if (n == scene)
                            {
                                flag = true;
                                break;
                            }
                        }
                    }
                    if (min > 0)
                    {
                        max = min > _sceneBlockCfg.Count ? _sceneBlockCfg.Count : min;
                        for (int j = 0; j < max; j++)
                        {
                            string sceneBlock = _sceneBlockCfg[j];
                            if (string.IsNullOrEmpty(sceneBlock) == false)
                            {
                                string n = sceneBlock.Substring(0, sceneBlock.IndexOf('/'));
                                n = n.Trim();
                                if (n == scene)
                                {
                                    flag = true;
                                    break;
                                }
                            }
                        }
                    }
                    if (flag == false && scene != removeRacewayObj && scene != preserveSceneName && scene != addedSceneName)
                        removeSceneList.Add(scene);
                }

                // Names are collected first and removed afterwards, so _loadedScenes does not
                // change while it is being scanned.
                for (int i = 0; i < removeSceneList.Count; i++)
                {
                    UnloadScene(removeSceneList[i]);
                    _loadedScenes.Remove(removeSceneList[i]);
                }

                // The row wraps as in AddBlock, so a looping track loads its scenes again.
                index %= _sceneBlockCfgRowCount;
                if (index < _sceneBlockCfg.Count)
                {
                    string scene = _sceneBlockCfg[index];
                    if (string.IsNullOrEmpty(scene) == false)
                        scene = scene.Substring(0, scene.LastIndexOf('/'));
                    // LoadScene skips a scene that is already registered, so a row whose scene is
                    // resident costs nothing.
                    LoadScene(scene);
                }
            }
		}

        // Raised for every car, after any block changes made for the player.
        if (OutOfRacewayHander != null)
            OutOfRacewayHander(carGUID, racewayObj);
    }

    /// <summary>
    /// 预加载第一批场景
    /// </summary>
    private void PreLoadScenes()
    {
        List<string> scenes = new List<string>();
        // Reads rows 0 through min(PreLoadSceneBlockCount, row count - 1); with the default of 5
        // and 20 rows, that is rows 0 to 5. With no rows the limit is -1 and nothing loads. Each
        // scene name is queued once.
        int max = PreLoadSceneBlockCount < _sceneBlockCfgRowCount - 1 ? PreLoadSceneBlockCount : _sceneBlockCfgRowCount - 1;
        for (int i = 0; i <= max; i++)
        {
            if (string.IsNullOrEmpty(_sceneBlockCfg[i]) == false)
            {
                string tmp = _sceneBlockCfg[i].Substring(0, _sceneBlockCfg[i].LastIndexOf('/'));
                if (!scenes.Contains(tmp))
                    scenes.Add(tmp);
            }
        }
        for (int i = 0; i < scenes.Count; i++)
        {
            LoadScene(scenes[i]);
        }
    }

    private void LoadScene(string sceneName)
    {
        if (string.IsNullOrEmpty(sceneName))
            return;
        // The area key is the text before the first '_', so every scene name needs one, or
        // Substring throws. A scene already registered with data is skipped.
        string areaName = sceneName.Substring(0, sceneName.IndexOf('_'));
        if (_areas.ContainsKey(areaName) && _areas[areaName].Scenes.ContainsKey(sceneName) && _areas[areaName].Scenes[sceneName] != null)
            return;

        CreateSceneTask task = new CreateSceneTask(sceneName);
        task.SceneCreatedHander += OnSceneCreated;
        _taskMgr.AddTask(task);
    }

    /// <summary>
    /// Queues destruction of the scene object and drops its block records at once. Removing the
    /// name from _loadedScenes is left to the caller, as OnOutOfRaceway does. Unregistered names
    /// are ignored.
    /// </summary>
    public void UnloadScene(string sceneName)
    {
        if (string.IsNullOrEmpty(sceneName))
            return;
        string areaName = sceneName.Substring(0, sceneName.IndexOf('_'));
        if (_areas.ContainsKey(areaName) && _areas[areaName].Scenes.ContainsKey(sceneName) && _areas[areaName].Scenes[sceneName] != null)
        {
            DestroySceneTask task = new DestroySceneTask(_areas[areaName].Scenes[sceneName].SceneObj);
            _taskMgr.AddTask(task);
            _areas[areaName].Scenes.Remove(sceneName);
        }
    }

    /// <summary>
    /// Recycles the oldest block first when more than two are in use. The row index then wraps, so
    /// with 8 rows index 9 maps to row 1.
    /// </summary>
    private void AddBlock(int sceneBlockIndex)
    {
		//发车移除block
		if (UsingBlocks.Count > 2)
			RemoveBlock();

        sceneBlockIndex %= _sceneBlockCfgRowCount;
        string sceneBlock = _sceneBlockCfg[sceneBlockIndex];
        if (string.IsNullOrEmpty(sceneBlock))
        {
            // For an empty row, picks uniformly among the Block_ children of the current area's
            // loaded scenes that are not in use. If none is free, no block is added.
            AreaData area = _areas[_curAreaName];
            List<Transform> unusingBlocks = new List<Transform>();
            foreach(var scene in area.Scenes)
            {
                foreach(var b in scene.Value.Blocks)
                {
                    BlockObject bo = b.Value.GetComponent<BlockObject>();
                    if (UsingBlocks.Contains(bo) == false)
                        unusingBlocks.Add(b.Value);
                }
            }
            if (unusingBlocks.Count == 0)
                return;
            int index = UnityEngine.Random.Range(0, unusingBlocks.Count);
            Transform block = unusingBlocks[index];
            AddBlockImpl(block);
        }
        else
        {
            string n = sceneBlock.Substring(0, sceneBlock.IndexOf('_'));
            n = n.Trim();
            string sceneKey = sceneBlock.Substring(0, sceneBlock.IndexOf('/'));
            sceneKey = sceneKey.Trim();
            string blockKey = sceneBlock.Substring(sceneBlock.IndexOf('/') + 1);
            blockKey = blockKey.Trim();
            // If the area, scene or block is missing, only a warning is logged and no block is
            // added, so _curAreaName keeps its last value.
            if (!_areas.ContainsKey(n)
                || !_areas[n].Scenes.ContainsKey(sceneKey)
                || !_areas[n].Scenes[sceneKey].Blocks.ContainsKey(blockKey))
            {
                Debug.LogWarning("[AreaManager.AddBlock]There is no block : " + sceneBlock);
            }
            else
            {
                Transform block = _areas[n].Scenes[sceneKey].Blocks[blockKey];
                AddBlockImpl(block);
                _curAreaName = n;
            }
        }
    }

    /// <summary>
    /// Detaches the oldest block. Its links are cut in both directions, and it is parked at a fresh
    /// _hidePos under its scene. Each marker under its PassPoint child whose name matches a pool
    /// goes back to that pool, and then the container is destroyed along with any children still
    /// under it.
    /// </summary>
    private void RemoveBlock()
    {
        if (UsingBlocks.Count > 0)
        {
            BlockObject bo = UsingBlocks[0];
			bo.RacewayObj.LastRacewayObject = null;
			bo.RacewayObj.NextRacewayObject = null;
            _hidePos += _hidePosOffset;      //避免闪烁
            bo.ThisTransform.position = _hidePos;
			bo.ThisTransform.parent = bo.ParentSceneSetting.transform;
            if (UsingBlocks.Count > 1)
                UsingBlocks[1].RacewayObj.LastRacewayObject = null;
			UsingBlocks.RemoveAt(0);

			Transform passPoint = bo.transform.Find("PassPoint");
			if (passPoint != null)
			{
				for (int m = passPoint.childCount - 1; m >= 0; m--)
				{
					GameObject pointObj = passPoint.GetChild(m).gameObject;
					string name = pointObj.name.Trim();
					if (name == "FX_PassPoint_Null")
						ReturnPassPointNullToPool(pointObj);
					else if (name == "FX_PassPoint_Check")
						ReturnPassPointCheckToPool(pointObj);
					else if (name == "FX_PassPoint_Terminal")
						ReturnPassPointTerminalToPool(pointObj);
				}
				MonoBehaviour.DestroyImmediate(passPoint.gameObject);
			}
        }
    }

    /// <summary>
    /// Registers a newly loaded scene's Block_ children under its area and scene, parking each one
    /// at _hidePos. On iOS the scene's lights start off, and UpdateSceneSetting turns on only the
    /// current scene's. For a scene whose name ends in "_Tunnel", the first child becomes the
    /// area's ExitBlockObj, once per area.
    /// </summary>
    private void OnSceneCreated(string sceneName, Transform sceneObj)
    {
        string areaName = sceneName.Substring(0, sceneName.IndexOf('_'));
		if (GameApp.Instance.CurPlatform == GameApp.Platform.iOS)
		{
			var scene = sceneObj.GetComponent<SceneSetting>();
			if (scene != null && scene.LightsObj != null)
				scene.LightsObj.gameObject.SetActive(false);
		}
        if (_areas.ContainsKey(areaName))
        {
            if (sceneName.EndsWith("_Tunnel") && _areas[areaName].ExitBlockObj == null)
                _areas[areaName].ExitBlockObj = sceneObj.GetChild(0);
            if (_areas[areaName].Scenes.ContainsKey(sceneName))
            {
                // When the scene is already known, only Block_ children not yet listed are added,
                // and a name ending in " (UnityEngine.Transform)" is stored without that suffix.
                for (int i = 0; i < sceneObj.childCount; i++)
                {
                    Transform tmp = sceneObj.GetChild(i);
                    //如果sceneObject的名字以block开头且block没有加载。
                    if (tmp.name.StartsWith("Block_") && !_areas[areaName].Scenes[sceneName].Blocks.ContainsKey(tmp.name))
                    {
                        if (tmp.name.EndsWith(" (UnityEngine.Transform)"))
                            tmp.name = tmp.name.Replace(" (UnityEngine.Transform)", "");
                        _areas[areaName].Scenes[sceneName].Blocks[tmp.name] = tmp;
                        tmp.position = _hidePos;
                    }
                }
            }
            else
            {
                SceneData data = new SceneData();
                data.Name = sceneName;
                data.SceneObj = sceneObj;
                for (int i = 0; i < sceneObj.childCount; i++)
                {
                    Transform tmp = sceneObj.GetChild(i);
					if (tmp.name.StartsWith("Block_"))
					{
						data.Blocks[tmp.name] = tmp;
						tmp.position = _hidePos;
					}
                }
                _areas[areaName].Scenes[data.Name] = data;
                _loadedScenes.Add(data.Name);
            }
        }
        else
        {
            AreaData area = new AreaData();
            area.Name = areaName;
            if (sceneName.EndsWith("_Tunnel"))
                area.ExitBlockObj = sceneObj.GetChild(0);
            SceneData data = new SceneData();
            data.Name = sceneName;
            data.SceneObj = sceneObj;
            for (int i = 0; i < sceneObj.childCount; i++)
            {
                Transform tmp = sceneObj.GetChild(i);
				if (tmp.name.StartsWith("Block_"))
				{
					data.Blocks[tmp.name] = tmp;
					tmp.position = _hidePos;
				}
				// Unlike the branches above, a new area's load raises _hidePos after each child,
				// so its blocks park 100 units apart along Y.
				_hidePos += _hidePosOffset;
            }
            area.Scenes[data.Name] = data;
            _loadedScenes.Add(data.Name);
            _areas[area.Name] = area;
        }
    }

    /// <summary>
    /// Creates the three marker pools one after another, each in the previous pool's callback, with
    /// 4, 6 and 4 objects. Only after the last pool is ready does ReStart lay the track and the
    /// caller's callback run.
    /// </summary>
    private void OnInitCompleted()
    {
        PoolManager.CreatePool(PassPoint_Null_DataName, 4, delegate()
        {
            PoolManager.CreatePool(PassPoint_Check_DataName, 6, delegate()
            {
                PoolManager.CreatePool(PassPoint_Terminal_DataName, 4, delegate()
                {
                    ReStart();
                    if (_onCompleted != null)
                        _onCompleted();
                });
            });
        });
    }

	/// <summary>
	/// The first block goes to the world origin with zero rotation. Each later block takes the
	/// previous block's EndPoint position and orientation, so the blocks join end to end. The pose
	/// is set before reparenting to AreaRoot, and the raceway links are set after
	/// BlockChangedHander runs.
	/// </summary>
	private void AddBlockImpl(Transform newBlock)
	{
		if (UsingBlocks.Count == 0)
		{
			newBlock.position = Vector3.zero;
			newBlock.localEulerAngles = Vector3.zero;
		}
		else
		{
			newBlock.position = UsingBlocks[UsingBlocks.Count - 1].EndPoint.position;
			newBlock.rotation = Quaternion.LookRotation(UsingBlocks[UsingBlocks.Count - 1].EndPoint.forward,UsingBlocks[UsingBlocks.Count - 1].EndPoint.up);
		}

		BlockObject bo = newBlock.GetComponent<BlockObject>();
		if (bo == null)
			bo = newBlock.gameObject.AddComponent<BlockObject>();
		bo.Init();
		bo.ThisTransform.parent = AreaRoot;
        UsingBlocks.Add(bo);
        if (BlockChangedHander != null)
            BlockChangedHander(bo);

        //更新NextRacewayObject和LastRacewayObject
        BlockObject lastBlockObj = UsingBlocks.Count > 1 ? UsingBlocks[UsingBlocks.Count - 2] : null;
        if (lastBlockObj != null)
        {
            lastBlockObj.RacewayObj.NextRacewayObject = bo.RacewayObj;
            bo.RacewayObj.LastRacewayObject = lastBlockObj.RacewayObj;
        }

        bo.ToggleSceneHide(false);

		// Runs only after StartPass. Blocks laid earlier by ReStart get their markers when
		// StartPass walks over them.
		if (_start)
		{
			AddPassPoint(bo);
		}
	}

	/// <summary>
	/// Weighs the block's length against the next gap. If the gap ends inside this block, a marker
	/// pair is placed there; otherwise the whole length is added to _currentMileage. For example,
	/// with a gap of 100, _currentMileage 30 and an 80 m block, 110 &gt; 100, so the markers go 70
	/// m in and _currentMileage becomes 10. A further 80 m block gives 90 ≤ 100, so it gets no
	/// marker and the value becomes 90.
	/// </summary>
	private void AddPassPoint(BlockObject bo)
	{
		// Once past the end of the list, the last entry's gap repeats. An empty list throws. A
		// target at the block's very end, where GetPoint finds no lane point, is left to the start
		// of the next block, the same spot.
		int index = _curPassIndex < _passPointInfoList.Count ? _curPassIndex : _passPointInfoList.Count - 1;
		if (bo.RacewayObj.TotalMileage + _currentMileage > _passPointInfoList[index].Mileage)
		{
			float mileage = _passPointInfoList[index].Mileage - _currentMileage;
			// At most one marker is placed per block. A target already passed in the block before
			// (mileage < 0) gets its marker at this block's start, and the next gap counts from there.
			if (mileage < 0)
				mileage = 0;
			if (mileage <= bo.RacewayObj.TotalMileage)
			{
				// The marker type comes from the entry after the one whose gap was used, wrapping
				// to entry 0 at the end of the list.
				int passIndex = (_curPassIndex + 1) % _passPointInfoList.Count;
				PassPointInfo passInfo = _passPointInfoList[passIndex];
				// The two marker spots are midway between lanes 0 and 1 and midway between lanes 2
				// and 3, both at the same mileage.
				SamplePoint leftSamPoint = bo.RacewayObj.GetPoint(0, mileage);
				SamplePoint rightSamPoint = bo.RacewayObj.GetPoint(1, mileage);
				Vector3 pos1 = Vector3.Lerp(leftSamPoint.Position, rightSamPoint.Position, 0.5f);

				SamplePoint leftSamPoint2 = bo.RacewayObj.GetPoint(2, mileage);
				SamplePoint rightSamPoint2 = bo.RacewayObj.GetPoint(3, mileage);
				Vector3 pos2 = Vector3.Lerp(leftSamPoint2.Position, rightSamPoint2.Position, 0.5f);

                // Markers go under a PassPoint child created on demand; RemoveBlock looks up this
                // same name.
                Transform parent = bo.transform.Find("PassPoint");
                if (parent == null)
                    parent = Utility.Instance.CreateGameObject(bo.transform, "PassPoint").transform;
				switch (passInfo.Type)
				{
				case PassPointInfo.PointType.Null:
                    GameObject effect = PoolManager.GetObjectFromPool(PassPoint_Null_DataName);
                    effect.transform.parent = parent;
                    effect.transform.position = pos1;
                    // Each marker takes its lane's rotation, lane 1 for the first and lane 2 for
                    // the second, and is then turned 180° about its own Y axis.
                    effect.transform.rotation = rightSamPoint.Rotation;
                    effect.transform.Rotate(0, 180, 0, Space.Self);
                    GameObject effect2 = PoolManager.GetObjectFromPool(PassPoint_Null_DataName);
                    effect2.transform.parent = parent;
                    effect2.transform.position = pos2;
                    effect2.transform.rotation = leftSamPoint2.Rotation;
                    effect2.transform.Rotate(0, 180, 0, Space.Self);
					break;
				case PassPointInfo.PointType.CheckPoint:
                    GameObject effect3 = PoolManager.GetObjectFromPool(PassPoint_Check_DataName);
                    effect3.transform.parent = parent;
                    effect3.transform.position = pos1;
                    effect3.transform.rotation = rightSamPoint.Rotation;
                    effect3.transform.Rotate(0, 180, 0, Space.Self);
                    GameObject effect4 = PoolManager.GetObjectFromPool(PassPoint_Check_DataName);
                    effect4.transform.parent = parent;
                    effect4.transform.position = pos2;
                    effect4.transform.rotation = leftSamPoint2.Rotation;
                    effect4.transform.Rotate(0, 180, 0, Space.Self);
					break;
				case PassPointInfo.PointType.TerminalPoint:
                    GameObject effect5 = PoolManager.GetObjectFromPool(PassPoint_Terminal_DataName);
                    effect5.transform.parent = parent;
                    effect5.transform.position = pos1;
                    effect5.transform.rotation = rightSamPoint.Rotation;
                    effect5.transform.Rotate(0, 180, 0, Space.Self);
                    GameObject effect6 = PoolManager.GetObjectFromPool(PassPoint_Terminal_DataName);
                    effect6.transform.parent = parent;
                    effect6.transform.position = pos2;
                    effect6.transform.rotation = leftSamPoint2.Rotation;
                    effect6.transform.Rotate(0, 180, 0, Space.Self);
					break;
				}
				_curPassIndex++;
			}
			// The distance from the marker to the block's end becomes the start of the next gap.
			// TotalMileage grows by the whole block length in both branches.
			_currentMileage = bo.RacewayObj.TotalMileage - mileage;
			TotalMileage += bo.RacewayObj.TotalMileage;
		}
		else
		{
			_currentMileage += bo.RacewayObj.TotalMileage;
			TotalMileage += bo.RacewayObj.TotalMileage;
		}
	}
}

/// <summary>
/// Loads the scene at "Level/Area/" plus its name through the asset manager. On a later Update
/// after loading, it reports the GameObject named like the scene, or null, to SceneCreatedHander
/// once.
/// </summary>
class CreateSceneTask : Task
{
	public System.Action<string, Transform> SceneCreatedHander = null;
	private string SceneName = "";
    private bool _loadCompleted = false;

	public CreateSceneTask(string sceneName)
    {
        SceneName = sceneName;
        _loadCompleted = false;
    }

	/// <summary>
	/// Two load tasks are equal when they name the same scene.
	/// </summary>
	public override bool Equals(object obj)
	{
		return (obj as CreateSceneTask).SceneName == SceneName;
	}

	public override int GetHashCode()
	{
		return base.GetHashCode();
	}

	public override void Start ()
	{
		base.Start ();
        string path = "";
        path = "Level/Area/";
        string fullPath = path + SceneName;
        // The task passes itself as the async state, and the callback only sets a flag; the
        // handler runs later, from Update.
        Root.Instance.AssetMgr.LoadSceneAsync(fullPath, true, (LoadSceneResult lsr) => {
            CreateSceneTask task = (CreateSceneTask)lsr.AsyncState;
            if (task != null)
            {
                task._loadCompleted = true;
            }
        }, this);
	}

	public override void Update ()
	{
        // Setting Request.IsDone keeps this block from running again, and clearing the handler
        // drops its subscriber.
        if (_loadCompleted && Request.IsDone == false)
        {
            if (SceneCreatedHander != null)
            {
                GameObject tmp = GameObject.Find(SceneName);
                if (tmp != null)
                    SceneCreatedHander(SceneName, tmp.transform);
                else
                    SceneCreatedHander(SceneName, null);
                SceneCreatedHander = null;
            }
            Request.IsDone = true;
        }
	}
}
