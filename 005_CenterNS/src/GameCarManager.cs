/*
 * Keeps one lazily created registry of GameCar objects keyed by guid, along with an ID list that
 * is rebuilt whenever the set changes. CreateCar and DestoryCar add and remove entries, GetCar
 * looks one up, and Update ticks every registered car except the one keyed PlayerCarGUID.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
public class GameCarManager
{

    public  static string PlayerCarGUID = "PlayerCar";
    public  static float OverTakeDistMin = 15.0f;

    private static GameCarManager _instance = null;
    public static GameCarManager Instance
    {
        get
        {   
            if(_instance == null)
                _instance = new GameCarManager();
            return _instance;
        }
    }

    //车辆的ID列表
    private List<string> _createdCarIDs = null;
    //车辆集合委办
    private Dictionary<string, GameCar> _createdCars = new Dictionary<string,GameCar>();


    public void CreateCar(string guid, GameCarSetting setting, GameCar.ControllerType ctrllerType, bool dataAsCarRootObj,Transform root,Vector3 position,Vector3 direction,Action<AsyncResult> onCompleted)
    {
        GameCar car = new GameCar(guid, setting, ctrllerType,dataAsCarRootObj, root, position,direction, onCompleted);

        // A repeated guid replaces the earlier car in the dictionary.
        _createdCars[guid] = car;
        // A new list is built rather than edited, so a list already handed out by GetCarList stays
        // unchanged; DestoryAll relies on this while iterating.
        _createdCarIDs = new List<string>(_createdCars.Keys);
    }

    public void DestoryCar(string guid)
    {
        if (string.IsNullOrEmpty(guid))
            return;
        if (_createdCars.ContainsKey(guid))
        {
            if (_createdCars[guid] != null)
            {
                _createdCars[guid].Stop();
                _createdCars[guid].Destory();
            }
            _createdCars.Remove(guid);
            _createdCarIDs = new List<string>(_createdCars.Keys);
            // Runs once per removed car, so DestoryAll triggers it once for each car.
            Resources.UnloadUnusedAssets();
        }
    }

    public List<string> GetCarList()
    {
        // Null until the first CreateCar call.
        return _createdCarIDs;
    }

    public GameCar GetCar(string guid)
    {
        return _createdCars.ContainsKey(guid) ? _createdCars[guid] : null;
    }

    public void  DestoryAll()
    {
        var guids = GetCarList();
        if (guids == null)
            return;
        for (int i = 0; i < guids.Count; i++)
        {
            DestoryCar(guids[i]);
        }
    }
    public void Update()
    {
        if (_createdCarIDs == null)
            return;
        for (int i = 0; i < _createdCarIDs.Count; i++)
        {
            // The player car is skipped here and gets no OnObjectUpdate call from this loop.
            if (_createdCarIDs[i] != PlayerCarGUID)
            {
                _createdCars[_createdCarIDs[i]].OnObjectUpdate();
            }
        }
    }
}
