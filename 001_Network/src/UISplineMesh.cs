/*
 * Builds a flat ribbon mesh along the spline's local points and feeds it to a MeshFilter and
 * MeshRenderer that it adds when missing. Each node gets two vertices, one on each side of the
 * line at distance Width, and bends are joined with mitred corners. Create sets up the base
 * spline, registers a material descriptor with UIRender whose lambda reads the renderer, and then
 * calls UpdateMesh, which is what creates that renderer. ScaleToRect rewrites Nodes with a
 * border-keeping stretch and rebuilds the mesh. The descriptor is applied before each render and
 * released in OnDestroy.
 */
using UnityEngine;

public class UISplineMesh : UISpline 
{
    /// <summary>
    /// Instantiates the object from _FileName under _Parent and runs the instance Create, so the
    /// mesh and renderer exist as soon as this returns.
    /// </summary>
    public static UISplineMesh Create(UINode _Parent, string _ID, Rect _Rect, string _FileName)
    {
        UISplineMesh result = UITools.InstantiateObject<UISplineMesh>(_Parent, _ID, _FileName);
        result.Create(_Rect);
        
        return result;
    }
    
    private MeshFilter m_MeshFilter = null;
    private MeshRenderer m_MeshRenderer = null;
    private UIMaterial m_MaterialDescr = null;

    
    /// <summary>
    /// These properties read m_MeshRenderer, which only UpdateMesh assigns, so Create must have run
    /// first. Progress and Color go through Renderer.material, which in Unity gives this renderer
    /// its own material instance. SmoothPixelNum reads the shared material.
    /// </summary>
    public float SmoothPixelNum { get { return m_MeshRenderer.sharedMaterial.GetFloat("_SmoothPixelNum"); } }
    public float Progress { get { return m_MeshRenderer.material.GetFloat("_Progress"); } set { m_MeshRenderer.material.SetFloat("_Progress", value); } }
    public override Color Color { get { return m_MeshRenderer.material.GetColor("_ColorOverlay"); } set { m_MeshRenderer.material.SetColor("_ColorOverlay", value); } }


    public override void Create(Rect _rect)
    {
        base.Create(_rect);


        // m_MeshRenderer can still be null here. The lambda reads it only when invoked, and the
        // UpdateMesh call below is what assigns it.
        m_MaterialDescr = UIRender.AllocMaterial(new UISpecialMaterial(_Material => m_MeshRenderer.material, null, GetAttributes(), false));


        UpdateMesh();
    }

    public void ScaleToRect(Rect _Rect, RectOffset _Border)
    {
        // The RectOffset border is copied into the RectOffs type the scaling helpers take. The
        // result replaces Nodes, so a second call scales the nodes that were already scaled.
        Nodes = ScaleSplineNodesToRect(_Rect, new RectOffs(_Border.left, _Border.right, _Border.top, _Border.bottom));
        UpdateMesh();
    }
    
    /// <summary>
    /// Rebuilds the whole mesh from SplineLocal. Node k owns vertices 2k and 2k+1 on opposite sides
    /// of the line, and each segment between consecutive nodes becomes a quad of two triangles. The
    /// first and last nodes are handled outside the loop because their offset depends on Closed.
    /// </summary>
    public void UpdateMesh()
    {
        if (m_MeshFilter == null) { m_MeshFilter = gameObject.GetComponent<MeshFilter>(); }
        if (m_MeshFilter == null) { m_MeshFilter = gameObject.AddComponent<MeshFilter>(); }

        if (m_MeshRenderer == null) { m_MeshRenderer = gameObject.GetComponent<MeshRenderer>(); }
        if (m_MeshRenderer == null) { m_MeshRenderer = gameObject.AddComponent<MeshRenderer>(); }

        if (m_MeshFilter.sharedMesh == null) { m_MeshFilter.sharedMesh = new Mesh(); }
        // Clearing first drops the old triangle list, so assigning a shorter vertex array below
        // leaves no indices pointing past its end.
        m_MeshFilter.sharedMesh.Clear();

        UISplinePoint[] nodes = SplineLocal.ToArray();
        // With no points the mesh stays cleared. Otherwise the end-node code reads nodes[1] and
        // nodes[Length - 2], so at least two points are expected.
        if (nodes.Length == 0) { return; }

        // vl is the segment count: every node on a closed loop, where the last joins the first,
        // and one fewer on an open line. c1 is the vertex count and c2 the triangle count.
        // Example: 3 open nodes give vl 2, c1 6, c2 4 and 12 indices; 3 closed nodes give vl 3, c1
        // 6, c2 6 and 18 indices.
        int vl = nodes.Length + (Closed ? 0 : -1);
        int c1 = nodes.Length * 2;
        int c2 = vl * 2;

        // width holds the distance between a node's two vertices. Each uv stores minus or plus
        // half of it in x and the half in y, so the coordinates carry the local strip width.
        float width = 0.0f;

        Vector3[] vertices = new Vector3[c1];
        Vector3[] normals = new Vector3[c1];
        Vector2[] uv = new Vector2[c1];
        Color[] colors = new Color[c1];
        int[] triangles = new int[c2 * 3];

        if (Closed)
        {
            // On a closed loop the first node is a corner between the last and second nodes, so it
            // is offset along the bisector of the two edge directions at length Width. The
            // cross-product sign flips it so the vertex slots stay on matching sides for left and
            // right turns.
            Vector3 inVec = (nodes[nodes.Length - 1].Position - nodes[0].Position).normalized;
            Vector3 outVec = (nodes[1].Position - nodes[0].Position).normalized;

            Vector3 biNormal = (inVec + outVec).normalized * Width;
            if (Vector3.Cross(inVec, outVec).z < 0.0f) { biNormal *= -1; }
            Vector3 biNormalInv = biNormal * -1;

            vertices[0] = nodes[0].Position + biNormal;
            vertices[1] = nodes[0].Position + biNormalInv;
            width = (vertices[1] - vertices[0]).magnitude;
            uv[0] = new Vector2(-0.5f * width, 0.5f * width);
            uv[1] = new Vector2(+0.5f * width, 0.5f * width);
            normals[0] = Vector3.forward;
            normals[1] = Vector3.forward;
            colors[0] = nodes[0].Color;
            colors[1] = nodes[0].Color;
        }
        else
        {
            Vector3 outVec = (nodes[1].Position - nodes[0].Position).normalized;
            // On an open line the start is offset perpendicular to the first segment. Crossing
            // with the forward (+z) axis keeps the offset in the XY plane.
            Vector3 biNormal = Vector3.Cross(outVec, Vector3.forward).normalized * Width;
            Vector3 biNormalInv = biNormal * -1;

            vertices[0] = nodes[0].Position + biNormal;
            vertices[1] = nodes[0].Position + biNormalInv;
            width = (vertices[1] - vertices[0]).magnitude;
            uv[0] = new Vector2(-0.5f * width, 0.5f * width);
            uv[1] = new Vector2(+0.5f * width, 0.5f * width);
            normals[0] = Vector3.forward;
            normals[1] = Vector3.forward;
            colors[0] = nodes[0].Color;
            colors[1] = nodes[0].Color;
        }

        // Interior nodes get mitred vertices, so the strip keeps the full Width along both
        // neighbouring segments.
        for (int n = 1; n < nodes.Length-1; n++)
        {
            Vector3 inVec = (nodes[n - 1].Position - nodes[n].Position).normalized;
            Vector3 outVec = (nodes[n + 1].Position - nodes[n].Position).normalized;

            // tangent is the bisector of the two edge directions. It vanishes when the node lies
            // on a straight run (inVec = -outVec), and then the segment perpendicular is used
            // instead.
            Vector3 tangent = inVec + outVec;
            if (Mathf.Approximately(tangent.sqrMagnitude, 0.0f))
            {
                tangent = Vector3.Cross(outVec, Vector3.forward);
            }
            else if (Vector3.Cross(inVec, outVec).z < 0.0f)
            {
                tangent *= -1;
            }


            // These are the unit perpendiculars of the incoming and outgoing segments. The checks
            // below use the 2D dot product to turn each one to the side of tangent, so both
            // offsets point the same way.
            Vector3 biNormalIn = Vector3.Cross(inVec, Vector3.forward).normalized;
            Vector3 biNormalOut = Vector3.Cross(outVec, Vector3.forward).normalized;

            if (!Mathf.Approximately(0.0f, biNormalIn.magnitude) && biNormalIn.x * tangent.x + biNormalIn.y * tangent.y < 0.0f) { biNormalIn *= -1; }
            if (!Mathf.Approximately(0.0f, biNormalOut.magnitude) && biNormalOut.x * tangent.x + biNormalOut.y * tangent.y < 0.0f) { biNormalOut *= -1; }

            // p1-p2 and p3-p4 are the two segments shifted sideways by Width, and the point where
            // those lines meet is the mitre corner. Example: previous (-10,0), node (0,0), next
            // (0,10) and Width 1 give the lines y = -1 and x = 1. The corner is (1,-1), the
            // vertices are (1,-1) and (-1,1), and width is 2.83 instead of 2.
            Vector3 p1 = nodes[n - 1].Position + biNormalIn * Width;
            Vector3 p2 = nodes[n].Position + biNormalIn * Width;

            Vector3 p3 = nodes[n].Position + biNormalOut * Width;
            Vector3 p4 = nodes[n + 1].Position + biNormalOut * Width;

            // On a straight run the shifted lines coincide, the parallel case returns p2, and the
            // offset is plain Width. LineIntersectionPoint returns z 0, so z is restored from the
            // node.
            Vector3 pos = LineIntersectionPoint(p1, p2, p3, p4); 
            pos.z = nodes[n].Position.z;

            Vector3 biNormal = pos - nodes[n].Position;
            Vector3 biNormalInv = -biNormal;


            vertices[n * 2] = nodes[n].Position + biNormal;
            vertices[n * 2 + 1] = nodes[n].Position + biNormalInv;
            width = (vertices[n * 2 + 1] - vertices[n * 2]).magnitude;
            uv[n * 2] = new Vector2(-0.5f * width, 0.5f * width);
            uv[n * 2 + 1] = new Vector2(+0.5f * width, 0.5f * width);
            normals[n * 2] = Vector3.forward;
            normals[n * 2 + 1] = Vector3.forward;
            // Vertex pair n is now set, so the quad for segment n-1 to n is indexed next: vertices
            // 2n-2, 2n-1, 2n and 2n+1, split along 2n-1/2n, written into index slots (n-1)*6
            // onward.
            colors[n * 2] = nodes[n].Color;
            colors[n * 2 + 1] = nodes[n].Color;

            // triangle 1
            triangles[(n - 1) * 6] = n * 2 - 2;
            triangles[(n - 1) * 6 + 1] = n * 2 - 1;
            triangles[(n - 1) * 6 + 2] = n * 2;

            // triangle 2
            triangles[(n - 1) * 6 + 3] = n * 2 - 1;
            triangles[(n - 1) * 6 + 4] = n * 2;
            triangles[(n - 1) * 6 + 5] = n * 2 + 1;
        }

        if (Closed)
        {
            // On a closed loop the last node is mitred like the first, using the bisector of its
            // edges to the second-last node and to the first node.
            Vector3 inVec = (nodes[nodes.Length - 2].Position - nodes[nodes.Length - 1].Position).normalized;
            Vector3 outVec = (nodes[0].Position - nodes[nodes.Length - 1].Position).normalized;

            Vector3 biNormal = (inVec + outVec).normalized * Width;
            if (Vector3.Cross(inVec, outVec).z < 0.0f) { biNormal *= -1; }
            Vector3 biNormalInv = biNormal * -1;

            vertices[c1 - 2] = nodes[nodes.Length - 1].Position + biNormal;
            vertices[c1 - 1] = nodes[nodes.Length - 1].Position + biNormalInv;
            width = (vertices[c1 - 1] - vertices[c1 - 2]).magnitude;
            uv[c1 - 2] = new Vector2(-0.5f * width, 0.5f * width);
            uv[c1 - 1] = new Vector2(+0.5f * width, 0.5f * width);
            normals[c1 - 2] = Vector3.forward;
            normals[c1 - 1] = Vector3.forward;
            // The closed end fills the final four triangle slots. They hold the quad from the
            // second-last to the last node, then the quad from the last node back to vertices 0
            // and 1, which closes the loop. With 3 nodes these are (2,3,4), (3,4,5), (4,5,0) and
            // (5,0,1) at indices 6 to 17.
            colors[c1 - 2] = nodes[nodes.Length - 1].Color;
            colors[c1 - 1] = nodes[nodes.Length - 1].Color;

            // triangle 1
            triangles[(c2 - 4) * 3] = c1 - 4;
            triangles[(c2 - 4) * 3 + 1] = c1 - 3;
            triangles[(c2 - 4) * 3 + 2] = c1 - 2;

            // triangle 2
            triangles[(c2 - 3) * 3] = c1 - 3;
            triangles[(c2 - 3) * 3 + 1] = c1 - 2;
            triangles[(c2 - 3) * 3 + 2] = c1 - 1;

            // triangle 3
            triangles[(c2 - 2) * 3] = c1 - 2;
            triangles[(c2 - 2) * 3 + 1] = c1 - 1;
            triangles[(c2 - 2) * 3 + 2] = 0;

            // triangle 4
            triangles[(c2 - 1) * 3] = c1 - 1;
            triangles[(c2 - 1) * 3 + 1] = 0;
            triangles[(c2 - 1) * 3 + 2] = 1;
        }
        else
        {
            Vector3 inVec = (nodes[nodes.Length - 2].Position - nodes[nodes.Length - 1].Position).normalized;
            Vector3 biNormal = Vector3.Cross(inVec, Vector3.forward).normalized * Width;
            Vector3 biNormalInv = biNormal * -1;

            // inVec points backwards along the last segment, so its perpendicular lies opposite
            // the start's. Writing biNormalInv to the even slot keeps even vertices on the same
            // side as at the start.
            vertices[c1 - 2] = nodes[nodes.Length - 1].Position + biNormalInv;
            vertices[c1 - 1] = nodes[nodes.Length - 1].Position + biNormal;
            width = (vertices[c1 - 1] - vertices[c1 - 2]).magnitude;
            uv[c1 - 2] = new Vector2(-0.5f * width, 0.5f * width);
            uv[c1 - 1] = new Vector2(+0.5f * width, 0.5f * width);
            normals[c1 - 2] = Vector3.forward;
            normals[c1 - 1] = Vector3.forward;
            colors[c1 - 2] = nodes[nodes.Length - 1].Color;
            // The open end needs only the last segment's two triangles, in slots c2-2 and c2-1.
            // With 3 nodes these are (2,3,4) and (3,4,5).
            colors[c1 - 1] = nodes[nodes.Length - 1].Color;

            // triangle 1
            triangles[(c2 - 2) * 3] = c1 - 4;
            triangles[(c2 - 2) * 3 + 1] = c1 - 3;
            triangles[(c2 - 2) * 3 + 2] = c1 - 2;

            // triangle 2
            triangles[(c2 - 1) * 3] = c1 - 3;
            triangles[(c2 - 1) * 3 + 1] = c1 - 2;
            triangles[(c2 - 1) * 3 + 2] = c1 - 1;
        }

        // Vertices are assigned before triangles because Unity checks triangle indices against the
        // current vertex array when they are set.
        m_MeshFilter.sharedMesh.vertices = vertices;
        m_MeshFilter.sharedMesh.colors = colors;
        m_MeshFilter.sharedMesh.normals = normals;
        m_MeshFilter.sharedMesh.triangles = triangles;
        m_MeshFilter.sharedMesh.uv = uv;
    }

    /// <summary>
    /// Returns the axis-aligned box around the Nodes positions, meaning the control points rather
    /// than the curve between them. With no nodes it is a zero Rect.
    /// </summary>
    private Rect GetSplineRect()
    {
        if (Nodes.Length < 1) { return new Rect(); }

        float xMin = float.MaxValue;
        float yMin = float.MaxValue;
        float xMax = float.MinValue;
        float yMax = float.MinValue;

        for (int i = 0; i < Nodes.Length; i++)
        {
            xMin = Mathf.Min(xMin, Nodes[i].Position.x);
            yMin = Mathf.Min(yMin, Nodes[i].Position.y);
            xMax = Mathf.Max(xMax, Nodes[i].Position.x);
            yMax = Mathf.Max(yMax, Nodes[i].Position.y);
        }

        return new Rect(xMin, yMin, xMax - xMin, yMax - yMin);
    }

    /// <summary>
    /// Returns cloned nodes with positions mapped by GetX and GetY, which keep the border bands at
    /// their size and stretch only the middle. Tangents are instead scaled by the plain ratio of
    /// target size to source box size.
    /// </summary>
    private UISplineNode[] ScaleSplineNodesToRect(Rect _Rect, RectOffs _Border)
    {
        UISplineNode[] result = new UISplineNode[Nodes.Length];

        Rect splineRect = GetSplineRect();
        float scaleX = _Rect.width / splineRect.width;
        float scaleY = _Rect.height / splineRect.height;

        for (int i = 0; i < Nodes.Length; i++)
        {
            Vector3 position = Nodes[i].Position;
            position.x = GetX(position.x, splineRect, _Rect, _Border);
            position.y = GetY(position.y, splineRect, _Rect, _Border);

            result[i] = Nodes[i].Clone();
            result[i].Position = position;

            Vector3 forwTangent = result[i].Tangent;
            result[i].Tangent = new Vector3(forwTangent.x * scaleX, forwTangent.y * scaleY, forwTangent.z);
        }

        return result;
    }

    /// <summary>
    /// Maps x piecewise. Points left of the left border keep their x, points in the right band keep
    /// their distance to the right edge, and the rest are stretched to fill the new middle.
    /// Example: source width 100, borders 10 and 10, target width 200 at x 0: x 5 stays 5, x 95
    /// becomes 195, and x 50 becomes 10 + 40 × 2.25 = 100.
    /// </summary>
    private float GetX(float _SrcX, Rect _SrcRect, Rect _DstRect, RectOffs _Border)
    {
        if (_SrcX < _Border.left)
        {
            return _SrcX;
        }
        else if (_SrcX > _SrcRect.xMax - _Border.right)
        {
            return _DstRect.xMax - _Border.right + (_SrcX - _SrcRect.width + _Border.right);
        }
        else
        {
            float koefX = (_DstRect.width - _Border.horizontal) / (_SrcRect.width - _Border.horizontal);
            return _Border.left + (_SrcX - _Border.left) * koefX;
        }
    }

    /// <summary>
    /// Applies the same mapping along y, using the top and bottom borders.
    /// </summary>
    private float GetY(float _SrcY, Rect _SrcRect, Rect _DstRect, RectOffs _Border)
    {
        if (_SrcY < _Border.top)
        {
            return _SrcY;
        }
        else if (_SrcY > _SrcRect.yMax - _Border.bottom)
        {
            return _DstRect.yMax - _Border.bottom + (_SrcY - _SrcRect.height + _Border.bottom);
        }
        else
        {
            float koefY = (_DstRect.height - _Border.vertical) / (_SrcRect.height - _Border.vertical);
            return _Border.top + (_SrcY - _Border.top) * koefY;
        }
    }

    /// <summary>
    /// LineIntersectionPoint return the intersection of lines drawn thorugh the points
    /// </summary>
    private Vector3 LineIntersectionPoint(Vector3 ps1, Vector3 pe1, Vector3 ps2, Vector3 pe2)
    {
        // Get A,B,C of first line - points : ps1 to pe1
        float A1 = pe1.y - ps1.y;
        // Each line is written as A·x + B·y = C from its two points. Only x and y are used, and
        // the z of the inputs is ignored.
        float B1 = ps1.x - pe1.x;
        float C1 = A1 * ps1.x + B1 * ps1.y;

        // Get A,B,C of second line - points : ps2 to pe2
        float A2 = pe2.y - ps2.y;
        float B2 = ps2.x - pe2.x;
        float C2 = A2 * ps2.x + B2 * ps2.y;

        // Get delta and check if the lines are parallel
        float delta = A1 * B2 - A2 * B1;
        // Parallel lines have no single crossing, so the end of the first line is returned. In
        // UpdateMesh that end is the node shifted by Width.
        if (delta == 0)
        {
            return new Vector3(pe1.x, pe1.y, 0.0f);
        }

        // now return the Vector output
        return new Vector3((B2 * C1 - B1 * C2) / delta, (A1 * C2 - A2 * C1) / delta, 0.0f);
    }


    /// <summary>
    /// Unity calls this for each camera about to render the object, and the descriptor from Create
    /// is applied each time.
    /// </summary>
    protected void OnWillRenderObject()
    {
        if (m_MaterialDescr != null)
        {
            m_MaterialDescr.Apply();
        }
    }

    /// <summary>
    /// Releases the descriptor allocated in Create back to UIRender after the base cleanup.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (m_MaterialDescr != null)
        {
            UIRender.DeallocMaterial(m_MaterialDescr);
        }
    }
}
