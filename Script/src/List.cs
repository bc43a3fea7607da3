/*
 * Wrapper structs hold a bool, double, float, int or string in encoded form: a random salt is
 * mixed into the value's text, which is stored as Base64 of its UTF-8 bytes. A second copy, each
 * character mapped to 255 minus its code, is made by ACUtil.MakeSCS. Each getter checks that copy
 * with CompareSCS, logs an error on mismatch but still decodes, and each setter picks a fresh
 * salt. A default struct reads as false, 0 or empty.
 */
using System;
using System.Text;

public struct ACBool
{
    private string salt;
    private string scs;
    private string _value;

    public bool value
    {
        get
        {
            // salt is null only before the first assignment, so the default is returned before
            // Convert sees a null _value.
            if (salt.IsNullOrEmpty())
            {
                return false;
            }

            // SCS
            if (!ACUtil.CompareSCS(scs, _value))
            {
                UnityEngine.Debug.LogError("Detected Memory Hack!!!");
            }

            string v = Encoding.UTF8.GetString(Convert.FromBase64String(_value));
            return Convert.ToBoolean(v.Replace(salt, string.Empty));
        }
        set
        {
            // The salt has 4 to 8 characters, as Next excludes its upper bound; a new salt on
            // every set means equal values encode differently.
            salt = ACUtil.CharRandom(ACUtil.SystemRandom(4, 9));
            _value = Convert.ToBase64String(Encoding.UTF8.GetBytes(salt + value.ToString()));

            // SCS
            scs = ACUtil.MakeSCS(_value);
        }
    }
}

public struct ACDouble
{
    private string salt;
    private string scs;
    private string _value;

    public double value
    {
        get
        {
            if (salt.IsNullOrEmpty())
            {
                return 0;
            }

            // SCS
            if (!ACUtil.CompareSCS(scs, _value))
            {
                UnityEngine.Debug.LogError("Detected Memory Hack!!!");
            }

            string v = Encoding.UTF8.GetString(Convert.FromBase64String(_value));
            return Convert.ToDouble(v.Replace(salt, string.Empty));
        }
        set
        {
            salt = ACUtil.CharRandom(ACUtil.SystemRandom(4, 9));
            _value = Convert.ToBase64String(Encoding.UTF8.GetBytes(salt + value.ToString()));

            // SCS
            scs = ACUtil.MakeSCS(_value);
        }
    }
}

public struct ACFloat
{
    private float mv;
    private int salt;
    private string scs;
    private string _value;

    public float value
    {
        get
        {
            if (_value.IsNullOrEmpty())
            {
                return 0;
            }

            // SCS
            if (!ACUtil.CompareSCS(scs, _value))
            {
                UnityEngine.Debug.LogError("Detected Memory Hack!!!");
            }

            string v = Encoding.UTF8.GetString(Convert.FromBase64String(_value));
            // The numeric types add the salt instead of prefixing it, e.g. 2.5 with salt 1000
            // stores the text 1002.5, and reading subtracts 1000.
            return Convert.ToSingle(v) - salt;
        }
        set
        {
            salt = ACUtil.SystemRandom(135, 7573);
            float v = value + salt;
            _value = Convert.ToBase64String(Encoding.UTF8.GetBytes(v.ToString()));

            // SCS
            scs = ACUtil.MakeSCS(_value);
        }
    }
}

public struct ACInt
{
    private int salt;
    private string scs;
    private string _value;

    public int value
    {
        get
        {
            if (_value.IsNullOrEmpty())
            {
                return 0;
            }

            // SCS
            if (!ACUtil.CompareSCS(scs, _value))
            {
                UnityEngine.Debug.LogError("Detected Memory Hack!!!");
            }

            string v = Encoding.UTF8.GetString(Convert.FromBase64String(_value));
            return Convert.ToInt32(v) - salt;
        }
        set
        {
            salt = ACUtil.SystemRandom(395789, 9735173);
            // int addition is unchecked by default, so near int.MaxValue the sum wraps, and
            // subtracting the same salt on read wraps back to the original.
            _value = Convert.ToBase64String(Encoding.UTF8.GetBytes((value + salt).ToString()));

            // SCS
            scs = ACUtil.MakeSCS(_value);
        }
    }
}

public struct ACString
{
    private string salt;
    private string scs;
    private string _value;

    public string value
    {
        get
        {
            if (salt.IsNullOrEmpty())
            {
                return string.Empty;
            }

            // SCS
            if (!ACUtil.CompareSCS(scs, _value))
            {
                UnityEngine.Debug.LogError("Detected Memory Hack!!!");
            }

            string v = Encoding.UTF8.GetString(Convert.FromBase64String(_value));
            return Convert.ToString(v.Replace(salt, string.Empty));
        }
        set
        {
            salt = ACUtil.CharRandom(ACUtil.SystemRandom(4, 9));
            _value = Convert.ToBase64String(Encoding.UTF8.GetBytes(salt + value.ToString()));

            // SCS
            scs = ACUtil.MakeSCS(_value);
        }
    }
}

public class ACUtil
{
    private static int u = 0;

    /// <summary>
    /// Maps each char code c to 255 − c, e.g. 'A' (65) becomes 190.
    /// </summary>
    public static string MakeSCS(string v)
    {
        char[] values = new char[v.Length];
        for (int i = 0; i < v.Length; i++)
        {
            int value = (int)v[i];
            values[i] = (char)(255 - value);
        }
        return new string(values);
    }

    /// <summary>
    /// The same mapping reverses itself, since 255 − (255 − c) = c, so a match means scs still
    /// corresponds to value.
    /// </summary>
    public static bool CompareSCS(string scs, string value)
    {
        char[] scsV = new char[scs.Length];
        for (int i = 0; i < scs.Length; i++)
        {
            int code = (int)scs[i];
            scsV[i] = (char)(255 - code);
        }

        string v = new string(scsV);
        if (v == value)
        {
            return true;
        }
        return false;
    }

    public static int RandomSeed()
    {
        u += 1;
        if (u > int.MaxValue)
        {
            u = 0;
        }
        // The counter makes two calls in the same tick give different seeds.
        return (int)DateTime.Now.Ticks + u;
    }

    /// <summary>
    /// Returns a value from start to end − 1.
    /// </summary>
    public static int SystemRandom(int start, int end)
    {
        System.Random random = new System.Random(RandomSeed());
        return random.Next(start, end);
    }

    public static string CharRandom(int num)
    {
        System.Random random = new System.Random(RandomSeed());
        char[] chars = new char[num];
        for (int i = 0; i < num; i++)
        {
            // Codes 65 to 125, that is 'A' through '}'.
            chars[i] = (char)random.Next(65, 126);
        }

        return new string(chars);
    }
}
