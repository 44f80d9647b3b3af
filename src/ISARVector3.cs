/*
 * Replaces each component that is exactly zero with 0.01, so (0, 2, 0) becomes (0.01, 2, 0.01).
 */
using UnityEngine;

public class ISARVector3
{
   public static Vector3 nonzero (Vector3 v)
    {
        return new Vector3(v.x == 0 ? 0.01f : v.x, v.y == 0 ? 0.01f : v.y, v.z == 0 ? 0.01f : v.z );
    }

}
