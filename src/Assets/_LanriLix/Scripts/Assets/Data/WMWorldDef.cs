/*
 * Holds one world's index, unlock flag and selected level. The display name is looked up from
 * Database once, in the constructor, and is never refreshed. resetStats() keeps the index and name
 * while resetting the unlock state and setting the selection back to level 0.
 */
using System;
using UnityEngine;

[Serializable]
public class WorldDef
{
    private int                             _index;
    private string                          _name;
    private bool                            _unlocked;
    private int                             _selectedLevel;

    public WorldDef(int pIndex, bool pUnlocked)
    {
        _index                  = pIndex;
        _name                   = Database.instance.getWorldString(_index);
        _unlocked               = pUnlocked;
        _selectedLevel          = 0;
    }

    public int index            { get { return _index; } }
    public string name          { get { return _name; } }
    public bool unlocked        { get { return _unlocked; } set { _unlocked = value; } }
    public int selectedLevel    { get { return _selectedLevel; } set { _selectedLevel = value; } }

    public void resetStats(bool pUnlocked)
    {
        _unlocked       = pUnlocked;
        _selectedLevel  = 0;
    }
}
