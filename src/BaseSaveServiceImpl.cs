/*
 * Leaves raw key-value storage and Save to a subclass, and builds default-returning getters and
 * conditional writes on top of HasKey, the Get methods and SetValue. Every conditional write goes
 * through SetValueIfMatches, which writes when the key is missing or its test passes and reports
 * whether it wrote. None of these helpers call Save, so persisting their writes is up to the
 * caller.
 */
using System;
using Tordalor.Save;
using Tordalor.Services;

public abstract class BaseSaveServiceImpl : SaveService
{
    public abstract bool HasKey(string parKey);
    public abstract string GetString(string parKey);
    public abstract int GetInt(string parKey);
    public abstract float GetFloat(string parKey);
    public abstract void SetValue(string parKey, string parValue);
    public abstract void SetValue(string parKey, int parValue);
    public abstract void SetValue(string parKey, float parValue);
    public abstract void DeleteKey(string parKey);
    public abstract void Save();

    public string GetString(string parKey, string parDefaultValue)
    {
        if (HasKey(parKey))
        {
            return GetString(parKey);
        }
        return parDefaultValue;
    }

    public int GetInt(string parKey, int parDefaultValue)
    {
        if (HasKey(parKey))
        {
            return GetInt(parKey);
        }
        return parDefaultValue;
    }

    public float GetFloat(string parKey, float parDefaultValue)
    {
        if (HasKey(parKey))
        {
            return GetFloat(parKey);
        }
        return parDefaultValue;
    }

    /// <summary>
    /// Example: with 100 stored, a new value of 120 is written and true is returned, while 90
    /// leaves 100 in place and returns false.
    /// </summary>
    public bool SetValueIfGreater(string parKey, int parValue)
    {
        return SetValueIfMatches(parKey, parValue, this.SetValue, () => parValue > this.GetInt(parKey));
    }

    public bool SetValueIfGreater(string parKey, float parValue)
    {
        return SetValueIfMatches(parKey, parValue, this.SetValue, () => parValue > this.GetFloat(parKey));
    }

    public bool SetValueIfDifferent(string parKey, int parValue)
    {
        return SetValueIfMatches(parKey, parValue, this.SetValue, () => !parValue.Equals(this.GetInt(parKey)));
    }

    /// <summary>
    /// Values within 0.001 of the stored one count as equal, so with 1.0 stored a new 1.0005 writes
    /// nothing and returns false.
    /// </summary>
    public bool SetValueIfDifferent(string parKey, float parValue)
    {
        //note that there could be some rounding problems, as floats may not be precise
        return SetValueIfMatches(parKey, parValue, this.SetValue, () => Math.Abs(parValue - this.GetFloat(parKey)) > 0.001f);
    }


    public bool SetValueIfDifferent(string parKey, string parValue)
    {
        return SetValueIfMatches(parKey, parValue, this.SetValue, () => !parValue.Equals(this.GetString(parKey)));
    }

    /// <summary>
    /// HasKey is tested first and || short-circuits, so the condition and its getter never run on a
    /// missing key; each caller's this.SetValue binds to the overload matching TYPE.
    /// </summary>
    private bool SetValueIfMatches<TYPE>(string parKey, TYPE parValue, Action<string, TYPE> parSaveAction, Func<bool> parCondition)
    {
        bool toReturn = false;
        if (!HasKey(parKey) || parCondition())
        {
            parSaveAction(parKey, parValue);
            toReturn = true;
        }

        return toReturn;
    }

    /// <summary>
    /// Does nothing when the key is missing, so a counter has to be created with SetValue before it
    /// can be incremented.
    /// </summary>
    public void IncrementIntValue(string parKey)
    {
        if (HasKey(parKey))
        {
            int currentKeyValue = GetInt(parKey);
            SetValue(parKey, currentKeyValue + 1);
        }
    }
}
