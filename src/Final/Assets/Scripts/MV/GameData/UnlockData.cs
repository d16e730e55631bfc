/*
 * Holds unlock flags as two parallel lists: the name at each index pairs with the bool at that
 * same index, and add appends to both to keep them aligned.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class UnlockData{
	List<string> _names;
	List<bool> _values;
	
	/// <summary>
	/// The passed lists are stored as-is, not copied.
	/// </summary>
	public UnlockData(List<string> names, List<bool> values){
		_names = names;
		_values = values;

		Debug.Log("name length: " + names.Count);
		Debug.Log("val length: " + values.Count);
	}

	//check if we have a matching name
	public bool isUnlocked(string name){
		for(int i = 0; i < _names.Count; i++){
			if(_names[i] == name){
				// With duplicate names the first match wins here, while unlock sets every match.
				return _values[i];
			}
		}
		// Unknown names count as locked.
		return false;
	}
	//unlock an achievement
	public void unlock(string name){
		for(int i = 0; i < _names.Count; i++){
			if(_names[i] == name){
				_values[i] = true;	
			}
		}
	}

	//get the amount we have done
	public int checkCount(){

		int count = 0;

		foreach(bool lValue in _values){
			if(lValue){
				count++;
			}
		}

		return count;
	}

	//get total number of unlockables
	public int totalCount(){
		return _names.Count;
	}

	public void add(string name, bool value){
		_names.Add(name);
		_values.Add(value);
	}

	public bool doesItemExist(string name){
		foreach(string tname in _names){
			if(tname == name){
				return true;
			}
		}
		return false;
	}
}
