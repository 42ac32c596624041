/*
 * Gives a Shadow subclass a hook to edit the triangle vertex list of a UI mesh, borrowing the list
 * from a static pool per element type.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

internal static class ListPool<T>
{
    // Object pool to avoid allocations.
    private static readonly ObjectPool<List<T>> s_ListPool = new ObjectPool<List<T>>(null, l => l.Clear());

    public static List<T> Get()
    {
        return s_ListPool.Get();
    }

    public static void Release(List<T> toRelease)
    {
        s_ListPool.Release(toRelease);
    }
}

public class ModifiedShadow : Shadow
{
    /// <summary>
    /// Replaces Shadow's own mesh change, so no shadow copy is added. With the empty
    /// ModifyVertices, the mesh is rebuilt unchanged until a subclass overrides it.
    /// </summary>
    public override void ModifyMesh(VertexHelper vh)
    {
        if (!IsActive())
            return;

        var verts = ListPool<UIVertex>.Get();
        vh.GetUIVertexStream(verts);

        ModifyVertices(verts);

        vh.Clear();
        vh.AddUIVertexTriangleStream(verts);
        // Released only after the vertices have been added to vh, since the pooled list is handed
        // out again.
        ListPool<UIVertex>.Release(verts);
    } 
    
    public virtual void ModifyVertices(List<UIVertex> verts)
    {

    }
}
