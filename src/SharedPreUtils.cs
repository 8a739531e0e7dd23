/*
 * Lazily created singleton wrapping PlayerPrefs, so callers read and write strings, ints, floats
 * and bools by key with per-type defaults.
 */
using System;
using System.Text;
using UnityEngine;

public class SharedPreUtils
{
    public static SharedPreUtils instance;

    public static SharedPreUtils GetInstance()
    {
        if (instance == null)
        {
            instance = new SharedPreUtils();
        }
        return instance;
    }

    public string getstring(String key)
    {
        // A missing key yields "0", never null or empty, so a stored "0" and an absent key read
        // the same.
        return PlayerPrefs.GetString(key,"0");
    }

    public void putstring(String key, String value)
    {
        PlayerPrefs.SetString(key, value);
    }

    public void putFloat(String key, float value)
    {
        PlayerPrefs.SetFloat(key, value);
    }

    public void putInt(String key,int value){
            PlayerPrefs.SetInt(key, value);
    }

    public bool getBool(String key,bool value){
        // Bools are kept as ints; any nonzero value, such as one written by putInt(key, 1) or 2,
        // reads as true, and value is the default for a missing key.
        return Convert.ToBoolean( PlayerPrefs.GetInt(key, value ? 1 : 0));
    }

    public void remove(string key)
    {
        PlayerPrefs.DeleteKey(key);
    }

    public float getFloat(String key, int def)
    {
      return  PlayerPrefs.GetFloat(key, def);
    }

    public int getInt(String key, int def = 0)
    {
       return PlayerPrefs.GetInt(key, def);
    }

}
