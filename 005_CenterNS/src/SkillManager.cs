/*
 * Keeps skills by id and forwards toggle, start, stop and per-frame Update calls to them, ignoring
 * ids it does not hold. AddSkill rejects an empty id, a null skill or an id already present, and
 * it rebuilds the key list after each add. Update walks that list by index.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillManager {

    private Dictionary<string, Skill> _skills = new Dictionary<string, Skill>();
    /// <summary>
    /// A copy of the dictionary keys, replaced on every add and emptied by Clear.
    /// </summary>
    private List<string> _skillKeys = new List<string>();

    public void Clear() {
        _skills.Clear();
        _skillKeys.Clear();
    }

    public void AddSkill(string skillId, Skill skill) {
        if (!string.IsNullOrEmpty(skillId) && skill != null && !_skills.ContainsKey(skillId)) {
            _skills[skillId] = skill;
            _skillKeys = new List<string>(_skills.Keys);
        }
    }

    public bool Contains(string skillId) {
        return _skills.ContainsKey(skillId);
    }

    public Skill GetSkill(string skillId) {
        return _skills.ContainsKey(skillId) ? _skills[skillId] : null;
    }

    public void ToggleSkill(string skillId, bool on) {
        if (_skills.ContainsKey(skillId) && _skills[skillId] != null)
            _skills[skillId].Toggle(on);
    }

    public void StartSkill(string skillId) {
        if (_skills.ContainsKey(skillId) && _skills[skillId] != null) {
            _skills[skillId].StartPlay();
            // Fills the cooldown right after StartPlay, so StartPlay's cooldown check refuses a
            // repeat call until the cooldown drains.
            _skills[skillId].CDDeltaTime = _skills[skillId].CDDuration;
        }
    }

    public void StopSkill(string skillId) {
        if (_skills.ContainsKey(skillId) && _skills[skillId] != null) {
            _skills[skillId].StopPlay();
        }
    }

    public void ReCreateFxNos() {
    }

    public void Update() {
        for (int i = 0; i < _skillKeys.Count; i++)
            if (_skills.ContainsKey(_skillKeys[i]) && _skills[_skillKeys[i]] != null)
                _skills[_skillKeys[i]].Update();
    }
}
