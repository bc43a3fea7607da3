/*
 * Makes a deep copy by running a value through BinaryFormatter and reading it back from a memory
 * stream.
 */
using UnityEngine;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

public static class ObjectCopier
{
    public static T Clone<T>(T source)
    {
        // The check runs on the static type T before the null check, so a null source of a type
        // without serializable marking still throws.
        if (!typeof(T).IsSerializable)
        {
            throw new System.ArgumentException("The type must be serializable.", "source");
        }
        if (System.Object.ReferenceEquals(source, null))
        {
            return default(T);
        }
        System.Runtime.Serialization.IFormatter formatter = new BinaryFormatter();
        System.IO.Stream stream = new MemoryStream();
        using (stream)
        {
            formatter.Serialize(stream, source);
            // The stream is rewound so Deserialize reads from the start of what was just written.
            stream.Seek(0, System.IO.SeekOrigin.Begin);
            return (T)formatter.Deserialize(stream);
        }
    }
}
