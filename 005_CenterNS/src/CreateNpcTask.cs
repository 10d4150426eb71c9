/*
 * Task that creates one car through GameCarManager with a given parent, position and direction. It
 * waits for the car's effects to be built, hands the car to a callback and then lets the task
 * system see the task as done. Each task gets its own GUID, which names the created car and
 * decides equality between tasks.
 */
using System;
using UnityEngine;

internal class CreateNPCTask : Task
{
    public string GUID;
    public Action<GameCar> CompletedHander = null;

    private Transform _root = null;
    private GameCarSetting _templateSetting;
    private GameCar.ControllerType _ctrllerType;
    private Vector3 _position;
    private Vector3 _direction;
    private bool _isCompleted = false;
    public CreateNPCTask(Transform root, GameCarSetting templateSetting, GameCar.ControllerType ctrllerType, Vector3 position, Vector3 direction, Action<GameCar> onCompleted)
    {
        _root = root;
        _templateSetting = new GameCarSetting(templateSetting);
        _ctrllerType = ctrllerType;
        _position = position;
        _direction = direction;

        CompletedHander = onCompleted;
        // A fresh GUID for each task is the car's key in GameCarManager. The creation callback
        // compares it with ar.Param so that it acts only on this task's car.
        GUID = Guid.NewGuid().ToString();
    }

    public override bool Equals(object obj)
    {
        CreateNPCTask task = obj as CreateNPCTask;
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
        GameCarManager.Instance.CreateCar(GUID, _templateSetting, _ctrllerType, true, _root, _position, _direction, (ar) =>
        {
            string guid = (string)ar.Param;
            if (guid == GUID)
            {
                GameCar car = GameCarManager.Instance.GetCar(GUID);
                car.CreateFXs(() =>
                {
                    if(CompletedHander != null)
                        CompletedHander(car);

                    _isCompleted = true;
                });
            }
        });
    }

    public override void Update()
    {
        base.Update();
        // Completion is polled: Update marks the request done on the first update after the
        // effects callback has set the flag.
        if (_isCompleted)
            Request.IsDone = true;
    }
}
