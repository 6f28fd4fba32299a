/*
 * Each time this object's renderer is about to draw, copies the render queue of the target
 * widget's draw call onto its material so both sort together; renderQueue_ReadOnly mirrors the
 * copied value.
 */
using UnityEngine;

public class BindRenderQueueToWidget : MonoBehaviour {

	public UIWidget bindTarget;

	public int renderQueue_ReadOnly;
	private Renderer _renderer;
	// Use this for initialization
	void Start () {
		_renderer = gameObject.GetComponent<Renderer>();
	}

	void OnWillRenderObject()
	{
		if(bindTarget == null || bindTarget.drawCall == null || _renderer == null || _renderer.material == null)
		{
			return;
		}
		renderQueue_ReadOnly = bindTarget.drawCall.renderQueue;
		_renderer.material.renderQueue = renderQueue_ReadOnly;
	}
}
