/*
 * Samples points along the spline spaced roughly Distance apart in straight-line terms and draws
 * them as blue gizmo spheres. Divisions yields the points in world space, starting with the first
 * node.
 */
using UnityEngine;
using System.Collections.Generic;

public class UISplineTopograph : UISpline 
{
    public static UISplineTopograph Create(UINode _Parent, string _ID, Rect _Rect, string _FileName)
    {
        UISplineTopograph result = UITools.InstantiateObject<UISplineTopograph>(_Parent, _ID, _FileName);
        result.Create(_Rect);
        
        return result;
    }

    public float Distance = 2.0f;

    protected override void OnDrawGizmos()
    {
        base.OnDrawGizmos();

        foreach(var point in Divisions())
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawSphere(point, 1);
        }
    }

    public IEnumerable<Vector3> Divisions()
    {
        if (Nodes == null || Nodes.Length == 0) yield break;

        Vector3 last = Nodes[0].Position;
        yield return transform.TransformPoint(last);

        for (int i = 0; i < Nodes.Length - 1; ++i)
        {
            float tMin = 0;
            // For each segment, points keep being placed until the next node is within Distance of
            // the last point. Each point is found by bisection on t between tMin and 1 over seven
            // passes. The step starts at a quarter of the span and halves each pass, moving
            // forward while the candidate is closer than Distance.
            while ((Nodes[i + 1].Position - last).magnitude > Distance)
            {
                Vector3 candidate = Vector3.zero;
                float p = 2;
                System.Func<float> delta = () => (1 - tMin) / p; 
                float t = tMin + delta();
                float candidateDistance = 0;
                do
                {
                    candidate = Division(Nodes[i], Nodes[i + 1], t);
                    candidateDistance = (candidate - last).magnitude;
                    p *= 2;
                    t += (candidateDistance < Distance) ? delta() : -delta();
                }
                while (p < 256);

                tMin = t;
                last = candidate;
                yield return transform.TransformPoint(last);
            }
        }
    }
}
