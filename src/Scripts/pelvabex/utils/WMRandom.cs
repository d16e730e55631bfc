using System.Collections.Generic;

public class WMRandom
{
	// Each name draws from its own generator; the empty name is the common one
	private Dictionary<string, System.Random> _generators;
	private Dictionary<string, List<KeyValuePair<object, int>>> _weights;

	public WMRandom()
	{
		_generators = new Dictionary<string, System.Random>();
		_weights = new Dictionary<string, List<KeyValuePair<object, int>>>();
	}

	private System.Random _generator(string pName)
	{
		string name = pName ?? string.Empty;
		System.Random generator;
		if (!_generators.TryGetValue(name, out generator))
		{
			generator = new System.Random();
			_generators.Add(name, generator);
		}
		return generator;
	}

	// A value from pMin to pMax
	public float getRandomFloat(float pMin, float pMax, string pName = "")
	{
		return pMin + (pMax - pMin) * (float)_generator(pName).NextDouble();
	}

	// A whole number from pMin to pMax, both included
	public int getRandomInt(int pMin, int pMax, string pName = "")
	{
		if (pMax < pMin)
		{
			int swap = pMin;
			pMin = pMax;
			pMax = swap;
		}
		return _generator(pName).Next(pMin, pMax + 1);
	}

	// Weighted pick: startWeight clears the named table, addWeight puts a choice with its weight, getWeight picks one
	public void startWeight(string pName)
	{
		_weights[pName] = new List<KeyValuePair<object, int>>();
	}

	public void addWeight(object pValue, int pWeight, string pName)
	{
		if (!_weights.ContainsKey(pName))
		{
			startWeight(pName);
		}
		_weights[pName].Add(new KeyValuePair<object, int>(pValue, pWeight));
	}

	public T getWeight<T>(string pName)
	{
		List<KeyValuePair<object, int>> table;
		if (!_weights.TryGetValue(pName, out table))
		{
			return default(T);
		}

		int total = 0;
		foreach (KeyValuePair<object, int> entry in table)
		{
			total += System.Math.Max(entry.Value, 0);
		}
		if (total <= 0)
		{
			return default(T);
		}

		int pick = _generator(pName).Next(total);
		foreach (KeyValuePair<object, int> entry in table)
		{
			pick -= System.Math.Max(entry.Value, 0);
			if (pick < 0)
			{
				return (T)entry.Key;
			}
		}
		return default(T);
	}
}
