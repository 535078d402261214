// An int kept obfuscated in memory: the value XOR a random key. The default value reads as 0.
// It is saved through SPlayerPrefs.
public struct IntEnc
{
    /// <summary>
    /// Its key is drawn once, when the type is first used, so every copy of this zero carries that
    /// same key.
    /// </summary>
    public static readonly IntEnc IntEncZero = new IntEnc(0);

    private int encValue;
    private int key;

    private IntEnc(int value)
    {
        // Each conversion from int draws a new key, so equal values are stored as different field
        // pairs. That is why equality and hashing compare the decoded ints and never the raw
        // fields.
        key = System.Random.Shared.Next();
        encValue = value ^ key;
    }

    /// <summary>
    /// XOR undoes itself: 5 with key 3 is stored as 6, and 6 ^ 3 gives 5 back.
    /// </summary>
    public static implicit operator int(IntEnc v)
    {
        return v.encValue ^ v.key;
    }

    public static implicit operator IntEnc(int v)
    {
        return new IntEnc(v);
    }

    public static bool operator ==(IntEnc a, IntEnc b)
    {
        return (int)a == (int)b;
    }

    public static bool operator !=(IntEnc a, IntEnc b)
    {
        return (int)a != (int)b;
    }

    public static bool operator ==(IntEnc a, int b)
    {
        return (int)a == b;
    }

    public static bool operator !=(IntEnc a, int b)
    {
        return (int)a != b;
    }

    public static bool operator ==(int a, IntEnc b)
    {
        return a == (int)b;
    }

    public static bool operator !=(int a, IntEnc b)
    {
        return a != (int)b;
    }

    /// <summary>
    /// Only &lt;= and &gt;= against an int are declared. For &lt; and &gt;, the implicit conversion
    /// to int applies.
    /// </summary>
    public static bool operator <=(IntEnc a, int b)
    {
        return (int)a <= b;
    }

    public static bool operator >=(IntEnc a, int b)
    {
        return (int)a >= b;
    }

    public override bool Equals(object obj)
    {
        return obj is IntEnc && (int)(IntEnc)obj == (int)this;
    }

    public override int GetHashCode()
    {
        return ((int)this).GetHashCode();
    }

    public static IntEnc DeSerializeFromStr(string key, int defaultValue)
    {
        return SPlayerPrefs.GetInt(key, defaultValue);
    }

    public void SerializeStr(string key)
    {
        // key here is the parameter, the save key name, and shadows the XOR key field.
        SPlayerPrefs.SetInt(key, this);
    }
}
