/*
 * Moves a mesh's UVs into one cell of a 4×4 texture atlas, picked by xIndex and yIndex, and can
 * restore the UVs that were saved. GetUV saves the current UVs as originalUV. RepositionUV
 * rebuilds newUV from those saved UVs, and SetUV writes newUV to the mesh. Because of
 * ExecuteInEditMode, OnEnable reapplies a stored newUV both in the editor and at runtime.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AtlasUV : MonoBehaviour
{
    public MeshFilter meshFilter;
    public SkinnedMeshRenderer skinnedMesh;

    public int xIndex, yIndex;
    public Vector2[] originalUV;
    public Vector2[] newUV;
    public bool useInstantiateMesh;

    /// <summary>
    /// A MeshFilter takes priority over a SkinnedMeshRenderer; with useInstantiateMesh it uses the
    /// filter's per-object mesh rather than the shared asset. Returns null when neither is
    /// assigned.
    /// </summary>
    private Mesh M
    {
        get
        {
            if (meshFilter != null)
            {
                if (useInstantiateMesh)
                    return meshFilter.mesh;
                else
                    return meshFilter.sharedMesh;
            }
            else if (skinnedMesh != null)
            {
                return skinnedMesh.sharedMesh;
            }

            return null;
        }
    }

    void OnEnable()
    {
        if (newUV.Length > 0) SetUV();
    }

    public void SetMeshFilter()
    {
        meshFilter = GetComponent<MeshFilter>();
        skinnedMesh = GetComponent<SkinnedMeshRenderer>();
    }

    public void ResetUV()
    {
        M.uv = originalUV;
    }

    public void GetUV()
    {
        if (meshFilter == null && skinnedMesh == null) SetMeshFilter();

        Debug.Log(M.uv.Length);
        originalUV = M.uv;
    }

    /// <summary>
    /// Resets the mesh to originalUV first, so repeated calls do not compound the scaling. Each UV
    /// is scaled into a quarter-size cell and offset by the indices: (0.5, 1) with xIndex 2 and
    /// yIndex 1 becomes (0.625, 0.5).
    /// </summary>
    public void RepositionUV()
    {
        ResetUV();
        newUV = M.uv;

        for (int i = 0; i < newUV.Length; i++)
        {
            float x = newUV[i].x * 0.25f + xIndex * 0.25f;
            float y = newUV[i].y * 0.25f + yIndex * 0.25f;
            newUV[i] = new Vector2(x, y);
        }
    }

    public void SetUV()
    {
        if (meshFilter == null && skinnedMesh == null) SetMeshFilter();
        M.uv = newUV;
    }
}
