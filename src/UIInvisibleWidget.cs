/*
 * An NGUI widget that draws nothing visible. Its texture has zero size, and its own mesh is a
 * fixed quad whose four vertices lie on one line, so the quad has no area.
 */
using UnityEngine;

public class UIInvisibleWidget : UIWidget {

#region from UIBasicSprite

	Texture2D mTex = null;
	Material mMat;

    protected override void Awake()
    {
        base.Awake();
		mTex = new Texture2D(0,0);
       	mChanged = false;
		fillGeometry = false;

        geometry.verts.Add(new Vector3(1f, 0f, 0f));
        geometry.verts.Add(new Vector3(2f, 0f, 0f));
        geometry.verts.Add(new Vector3(3f, 0f, 0f));
        geometry.verts.Add(new Vector3(4f, 0f, 0f));
        geometry.ApplyTransform(Matrix4x4.identity);

        geometry.uvs.Add(Vector2.zero);
        geometry.uvs.Add(Vector2.up);
        geometry.uvs.Add(Vector2.one);
        geometry.uvs.Add(Vector2.right);
        geometry.cols.Add(Color.white);
        geometry.cols.Add(Color.white);
        geometry.cols.Add(Color.white);
        geometry.cols.Add(Color.white);
    }

    /// <summary>
    /// Both setters discard the value, so assigning a texture or material has no effect.
    /// </summary>
    public override Texture mainTexture { set{} get{return mTex;} }

	public override Material material { set{} get{return mMat;} }

#endregion //from UIBasicSprite
}
