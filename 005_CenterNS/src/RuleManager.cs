/*
 * Keeps collision rules between pairs of started, non-AI4 cars, one rule per unordered pair, and
 * updates every rule on each Update call. Removals are queued by car GUID and handled one at a
 * time, each after a delay counted in Update calls. Init must run before Add, Remove or Update,
 * because it creates the lists; Update does nothing until then.
 */
using System.Collections.Generic;
using UnityEngine;

public class RuleManager
{
    public float PunishDuration = 0.5f;
    public float RearEndSpeedRadio = 0.45f;
    public float HeadOnSpeedRadio = 0.3f;
    public float LateralSpeedRadio = 0.7f;

    private static RuleManager _instance = null;
    public static RuleManager Instance
    {
        get
        {
            if (_instance == null) _instance = new RuleManager();
            return _instance;
        }
    }

    private bool _start = false;
    private List<CollisionRule> _colRules = null;
    private List<string> _waitForRemove = null;
    private string addInfo = "";
    private float delayTime = 0;
    public void Init()
    {
        _colRules = new List<CollisionRule>();
        _waitForRemove = new List<string>();
        _start = true;
    }

    public void Add(GameCar thisCar, GameCar otherCar)
    {
        if (thisCar != null && thisCar.IsStart && thisCar.CurCtrllerType != GameCar.ControllerType.AI4
            && otherCar != null && otherCar.IsStart && otherCar.CurCtrllerType != GameCar.ControllerType.AI4)
        {
            addInfo = "<==== RuleManager.Add thisCar : " + thisCar.GUID + " \t otherCar : " + otherCar.GUID + " ====>";
            int i;
            for (i = _colRules.Count - 1; i >= 0; --i)
            {
                addInfo += "_colRules[" + i + "].ThisCar : " + _colRules[i].ThisCar.GUID + " \t _colRules[" + i + "].OtherCar : " + _colRules[i].OtherCar.GUID + "\n";
                // Matching ignores order, so (A, B) and (B, A) are the same rule; a match returns
                // early without logging or adding.
                if (thisCar == _colRules[i].ThisCar && otherCar == _colRules[i].OtherCar
                    || thisCar == _colRules[i].OtherCar && otherCar == _colRules[i].ThisCar) return;
            }
            Debug.Log(addInfo);
            CollisionRule rule = new CollisionRule(thisCar, otherCar);
            _colRules.Add(rule);
            
        }
    }

    public void Remove(string thisCarGUID)
    {
        // A GUID already queued is not added again.
        if (!_waitForRemove.Contains(thisCarGUID))
            _waitForRemove.Add(thisCarGUID);
    }

    public void Update()
    {
        if (_start)
        {
            for (int i = 0; i < _colRules.Count; ++i)
            {
                _colRules[i].Update();
            }
            if (_waitForRemove.Count > 0)
            {
                // delayTime counts Update calls, not seconds: from 0, the sixth call makes it 6,
                // which passes the 5 check and handles the front GUID.
                delayTime++;
                if (delayTime > 5.0f)
                {

                    // Only the last rule whose ThisCar matches is removed, and rules holding the
                    // car as OtherCar stay; the GUID leaves the queue even when no rule matched.
                    for (int i = _colRules.Count - 1; i >= 0; --i)
                        if (_colRules[i].ThisCar.GUID == _waitForRemove[0])
                        {
                            _colRules.RemoveAt(i);
                            break;
                        }

                    delayTime = 0;
                    _waitForRemove.RemoveAt(0);
                }
            }
        }
    }
}
