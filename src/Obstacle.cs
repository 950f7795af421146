using FluffyUnderware.Curvy;
using UnityEngine;

/// <summary>
/// A piece that CreateLevel lays on the road: an obstacle, a speed door (modelType -2) or a crystal (-1).
/// </summary>
public class Obstacle : MonoBehaviour
{
    /// <summary>
    /// Set on the prefab: negative for the door and the crystal, else the index of its material list.
    /// </summary>
    public int modelType;
    [HideInInspector]
    public int poolID;
    private Quaternion ownTurn;
    private bool isTurnKept;

    public void InitObstacle(CurvySpline spline, Material material, float point, int poolID, Transform parent, float angle)
    {
        MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>();
        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].material = material;
        }
        InitDoorOrCollect(spline, point, poolID, parent, angle);
    }

    /// <summary>
    /// Stands at the relative point of the spline, facing along it, turned angle degrees round the
    /// road's axis; angle -1 keeps the prefab's own turn.
    /// </summary>
    public void InitDoorOrCollect(CurvySpline spline, float point, int poolID, Transform parent, float angle)
    {
        if (!isTurnKept)
        {
            ownTurn = transform.localRotation;
            isTurnKept = true;
        }
        this.poolID = poolID;
        transform.SetParent(parent, false);
        Quaternion turn = angle == -1 ? ownTurn : Quaternion.AngleAxis(angle, Vector3.forward);
        transform.position = spline.Interpolate(point);
        transform.rotation = spline.GetOrientation(point) * turn;
    }
}
