using UnityEngine;
using UnityEngine.UI;

// Sourced from here: https://forum.unity3d.com/threads/ugui-non-drawing-visual-components.347188/
public class NonDrawingGraphic : Graphic
{
    public override void SetMaterialDirty() { return; }
    public override void SetVerticesDirty() { return; }
    
    /// Probably not necessary since the chain of calls `Rebuild()`->`UpdateGeometry()`->`DoMeshGeneration()`->`OnPopulateMesh()` won't happen; so here really just as a fail-safe.
    protected override void OnPopulateMesh(VertexHelper vh) { vh.Clear(); return; } 
}
