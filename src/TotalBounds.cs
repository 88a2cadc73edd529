/*
 * Builds one world-space box around this object's renderer, or one found among its children, plus
 * every renderer in its descendants, and draws it in yellow when selected. Start and the size,
 * extents and center properties refresh the box; totalBounds returns the stored box without
 * refreshing.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class TotalBounds : MonoBehaviour 
{
    private Bounds _totalBounds;

    public Bounds totalBounds
    {
        get { return _totalBounds; }
    }
    
    /// <summary>
    /// Each read walks the whole hierarchy again, so cache the result when reading often.
    /// </summary>
    public Bounds totalBoundsUpdated
    {
        get
        {
            UpdateBounds();
            return _totalBounds;
        }
    }

    public Vector3 size
    {
        get { return totalBoundsUpdated.size; }
    }
    
    public Vector3 extents
    {
        get { return totalBoundsUpdated.extents; }
    }
    
    public Vector3 center
    {
        get { return totalBoundsUpdated.center; }
    }

    void Start () 
    {
        UpdateBounds();
    }

    void OnDrawGizmosSelected()
    {
        // Uses the stored box, so the gizmo shows the last computed bounds.
        Vector3 center = _totalBounds.center;
        Vector3 size = _totalBounds.size;
        
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireCube(center, size);
    }

    public void UpdateBounds()
    {
        if(renderer)
        {
            _totalBounds = renderer.bounds;
        }
        else
        {
            _totalBounds = GetComponentInChildren<Renderer>().bounds;
        }
        
        AddChildrenToBounds(transform);
    }

    private void AddChildrenToBounds(Transform parent)
    {
        foreach(Transform t in parent)
        {
            if (t.renderer)
            {
                // Adding both corners grows the box to hold the child's whole bounds.
                _totalBounds.Encapsulate(t.renderer.bounds.min);
                _totalBounds.Encapsulate(t.renderer.bounds.max);
            }
            
            AddChildrenToBounds(t);
        }
    }
}
