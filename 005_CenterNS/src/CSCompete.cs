/*
 * Runs a contest between the player car and one match car. The constructor looks up the player
 * car, stores the match car and thresholds, and hooks both cars' raycast events. A raycast hit on
 * a collider whose name ends in "checkpoint" sets that car's arrival flag and then calls a virtual
 * hook, so subclasses decide the outcome from the flags. Update is also virtual and holds each
 * subclass's per-frame logic, while _start and _shutDown let subclasses ignore events before the
 * contest begins and after it ends.
 */
using System;
using UnityEngine;

public class CSCompete
{
    public int ID = 0;
    public CSCompeteManager.CSCompeteType CType = CSCompeteManager.CSCompeteType.MAX;
    public GameCar PlayerCar = null;
    public GameCar MatchCar = null;
    public int StartPassPoint = 0;
    /// <summary>
    /// Subclasses read these thresholds in their own units: AI1 compares distances against both,
    /// and AI3 uses FailCondition as seconds of capture.
    /// </summary>
    public int SuccessCondition = 0;
    public int FailCondition = 0;

    /// <summary>
    /// Within these files, only AI3's capture timer uses this value.
    /// </summary>
    public float CaptureTime = 0f;
    protected bool _playerArriveCP = false;
    protected bool _matchArriveCP = false;
    protected bool _shutDown = false;
    protected bool _start = false;

    public CSCompete(int id, CSCompeteManager.CSCompeteType type, GameCar matchCar, int startPassPoint, int successCondition, int failCondition)
    {
        ID = id;
        CType = type;
        // Assumes the player car exists, since its event listener is used right below.
        PlayerCar = GameCarManager.Instance.GetCar(GameCarManager.PlayerCarGUID);
        MatchCar = matchCar;
        // AI1 (distance) contests subscribe to no raycast events, and Clearup unsubscribes under the
        // same test so both stay paired.
        if (CType != CSCompeteManager.CSCompeteType.AI1)
        {
            PlayerCar.EventListener.RaycastHitHander += OnPlayerRaycastHit;
            if (MatchCar != null)
            {
                MatchCar.EventListener.RaycastHitHander += OnMatchRaycastHit;
            }
        }

        StartPassPoint = startPassPoint;
        SuccessCondition = successCondition;
        FailCondition = failCondition;

        _playerArriveCP = false;
        _matchArriveCP = false;
        _shutDown = false;
        _start = false;
    }

    public virtual void RemoveMatchCar()
    {
        if (MatchCar == null)
        {
            return;
        }

        // The base removes the car from the game, while the PVP contests override this to keep the
        // car as traffic.
        GameCarManager.Instance.DestoryCar(MatchCar.GUID);
    }

    /// <summary>
    /// Unsubscribes both raycast handlers; a missing match car was never subscribed.
    /// </summary>
    protected void Clearup()
    {
        if (CType != CSCompeteManager.CSCompeteType.AI1)
        {
            PlayerCar.EventListener.RaycastHitHander -= OnPlayerRaycastHit;
            if (MatchCar != null)
                MatchCar.EventListener.RaycastHitHander -= OnMatchRaycastHit;
        }
    }

    public virtual void Update()
    {

    }

    protected virtual void OnPlayerArriveCP()
    {

    }

    protected virtual void OnMatchArriveCP()
    {

    }

    private void OnPlayerRaycastHit(RaycastHit hit)
    {
        Debug.Log("OnPlayerRaycastHit   :  " + hit.transform.name);
        var hitObject = hit.collider;

        // A hit counts as a checkpoint by collider name alone. The flag is set before the hook and
        // stays set.
        if (hitObject.name.EndsWith("checkpoint"))
        {
            _playerArriveCP = true;
            OnPlayerArriveCP();
        }
    }

    private void OnMatchRaycastHit(RaycastHit hit)
    {
        var hitObject = hit.collider;

        if (hitObject.name.EndsWith("checkpoint"))
        {
            _matchArriveCP = true;
            OnMatchArriveCP();
        }
    }
}
