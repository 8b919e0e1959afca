using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Component picks and swaps for Vector3, named after the components kept from this vector.
/// </summary>
public static class VectorExtensions {
    /// <summary>
    /// This x and z with the other's y.
    /// </summary>
    public static Vector3 XZ(this Vector3 v, Vector3 other) {
        return new Vector3(v.x, other.y, v.z);
    }

    /// <summary>
    /// This y with the other's x and z.
    /// </summary>
    public static Vector3 Y(this Vector3 v, Vector3 other) {
        return new Vector3(other.x, v.y, other.z);
    }

    public static Vector3 Y(this Vector3 v) {
        return v.Y(Vector3.zero);
    }

    public static Vector3 YZ(this Vector3 v) {
        return new Vector3(0, v.y, v.z);
    }

    /// <summary>
    /// Moves x and z each by a random amount from -range to range.
    /// </summary>
    public static Vector3 RandomizeXZ(this Vector3 v, float range) {
        return new Vector3(v.x + Random.Range(-range, range), v.y, v.z + Random.Range(-range, range));
    }
}

public static class CollectionExtensions {
    /// <summary>
    /// A random element of an array or list, or the default (null for objects) when it is empty.
    /// </summary>
    public static T RandomItem<T>(this IList<T> items) {
        if (items.Count == 0) {
            return default(T);
        }
        return items[Random.Range(0, items.Count)];
    }
}

public static class QuaternionExtensions {
    public static Quaternion RandomYRotation() {
        return Quaternion.Euler(0, Random.Range(0f, 360f), 0);
    }
}
