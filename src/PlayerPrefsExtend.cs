using UnityEngine;

/// <summary>
/// Arrays in PlayerPrefs: each entry is saved under the key and its index ("TheRecordNumber0" …).
/// </summary>
public static class PlayerPrefsExtend
{
    public static int[] GetIntArray(string key, int defaultValue, int size)
    {
        int[] values = new int[size];
        for (int i = 0; i < size; i++)
        {
            values[i] = PlayerPrefs.GetInt(key + i, defaultValue);
        }
        return values;
    }
}
