/*
 * A line drawn with a LineRenderer, created hidden under the cache root and returned there by
 * Recall. Callers draw a segment between two points or a polyline through several, and can move it
 * under another parent.
 */
using UnityEngine;

public class SquareLine
{
    public GameObject line;

    private LineRenderer lineRenderer;

    public void Init()
    {
        line = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/SquareLine"));
        line.transform.parent = Game.GetInstance().cacheRoot.transform;
        line.transform.localScale = Vector3.one;

        lineRenderer = line.GetComponent<LineRenderer>();
        // Line width is set once here and applies to every later draw.
        lineRenderer.SetWidth(0.01f, 0.01f);

        line.SetActive(false);
    }

    public void Recall()
    {
        line.transform.parent = Game.GetInstance().cacheRoot.transform;
        line.transform.localScale = Vector3.one;

        // Clearing the vertices means a reused line shows nothing old until it is drawn again.
        lineRenderer.SetVertexCount(0);

        line.SetActive(false);
    }

    public void DrawLine(Vector3 _start, Vector3 _end)
    {
        line.SetActive(true);

        line.transform.localPosition = _start;
        lineRenderer.SetVertexCount(2);
        // Vertices are local to the line object placed at _start: vertex 0 is the origin, vertex 1
        // is _end - _start.
        lineRenderer.SetPosition(0, Vector3.zero);
        lineRenderer.SetPosition(1, _end - _start);
    }

    public void DrawLine(Vector3[] _points)
    {
        // Fewer than two points cannot make a line, so the call is ignored and the line keeps its
        // previous state.
        if (_points == null || _points.Length <= 1)
        {
            return;
        }

        line.SetActive(true);
        // The points are used as given, with the object at its parent's origin.
        line.transform.localPosition = Vector3.zero;
        lineRenderer.SetVertexCount(_points.Length);

        for (int i = 0; i < _points.Length; i++)
        {
            lineRenderer.SetPosition(i, _points[i]);
        }
    }

    public void ChangeParent(GameObject _parent)
    {
        line.transform.parent = _parent.transform;
        line.transform.localScale = Vector3.one;

        // Tells NGUI that the line's parent changed.
        NGUITools.MarkParentAsChanged(line);        
    }

    public void SetLineRenderQueue(int _queue)
    {
        // Changes the shared material, so every renderer using that material gets the new render
        // queue.
        lineRenderer.sharedMaterial.renderQueue = _queue;
    }
}
