/*
 * Draws series of 2D values as thick line strips inside a UI Graphic. OnPopulateMesh finds the
 * rect's corners relative to its pivot. It then draws each enabled series with at least two values
 * into shared vertex and index lists and hands both lists to the VertexHelper in a single call.
 * DrawSeries scales values to pixels and either uses them as they are or resamples each span as a
 * Catmull-Rom curve. DrawLine turns the resulting polyline into quads, with optional alpha fading
 * at both ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


public class UIGraph : Graphic {
    /// <summary>
    /// RangeX is MaxX minus MinX, 5 with these defaults. Values are scaled by width/RangeX without
    /// subtracting MinX, so with a 500-pixel width, x=1 lands 100 pixels right of the left edge.
    /// </summary>
    public int MinX = 1;
    public int MaxX = 6;
    public float MinY = 0;
    public float MaxY = 100;

    public float RangeX {
        get { 
        return MaxX - MinX;
        }
    }

    public float RangeY {
        get {
            return MaxY - MinY;
        }
    }

    /// <summary>
    /// Applied on both sides of the centre line, so the drawn thickness is twice this value;
    /// StepSize is the pixel step used to sample each curved span.
    /// </summary>
    public float LineWidth = 2;
    public float StepSize = 3;

    public bool UseLines = false;

    public bool EnableAlpha = false;
    /// <summary>
    /// AlphaPoints is how many segments fade at each end; AlphaTaper further scales alpha within
    /// those fading segments.
    /// </summary>
    public int AlphaPoints = 5;
    public float AlphaTaper = 0.5f;

    public List<SeriesValues> Series = new List<SeriesValues>();

    /// <summary>
    /// Counts vertex pairs written so far across all series, so the quad indices stay valid in the
    /// shared vertex list.
    /// </summary>
    private int index;

    [SerializeField]
    private Texture2D texture;

    public override Texture mainTexture {
        get { return texture; }
    }

    protected override void OnPopulateMesh(VertexHelper vh) {
        Vector2 corner1 = Vector2.zero;
        Vector2 corner2 = Vector2.zero;

        index = 0;

        // Example: with pivot (0.5,0.5) and a 200x100 rect, corner1 becomes (-100,-50) and corner2
        // (100,50), the local bottom-left and top-right corners.
        corner1.x = 0;
        corner1.y = 0;
        corner2.x = 1;
        corner2.y = 1;

        corner1.x -= rectTransform.pivot.x;
        corner1.y -= rectTransform.pivot.y;
        corner2.x -= rectTransform.pivot.x;
        corner2.y -= rectTransform.pivot.y;

        corner1.x *= rectTransform.rect.width;
        corner1.y *= rectTransform.rect.height;
        corner2.x *= rectTransform.rect.width;
        corner2.y *= rectTransform.rect.height;

        vh.Clear();
        List<UIVertex> verts = new List<UIVertex>();
        List<int> indices = new List<int>();
        for (var i = 0; i < Series.Count; i++) {
            // DrawLine reads points[Count-2], so a series needs at least two values.
            if (!Series[i].Enabled || Series[i].Values.Count < 2) {
                continue;
            }
            DrawSeries(verts, indices, corner1, corner2, Series[i]);
            // Accounts for the closing vertex pair that DrawLine appends after its segments.
            index++;
        }
        vh.AddUIVertexStream(verts, indices);
    }

    private void DrawSeries(List<UIVertex> verts, List<int> indices, Vector2 corner1, Vector2 corner2, SeriesValues series) {
        float width = rectTransform.rect.width;
        float height = rectTransform.rect.height;

        List<Vector2> rectPoints = new List<Vector2>();
        for (var i = 0; i < series.Values.Count; i++) {
            var val = series.Values[i];
            rectPoints.Add(new Vector2(val.x * (width / RangeX), val.y * (height / RangeY)));
        }

        var points = new List<Vector2>();
        if (UseLines) {
            for (var i = 0; i < rectPoints.Count; i++) {
                points.Add(corner1 + rectPoints[i]);
            }
        } else {
            for (var i = 0; i < rectPoints.Count - 1; i++) {
                // Neighbour indices clamp at the ends, so the first span uses p0=p1 and the last
                // span uses p3=p2.
                int previous = Mathf.Max(i - 1, 0);
                int next = Mathf.Min(i + 1, rectPoints.Count - 1);
                int nextnext = Mathf.Min(next + 1, rectPoints.Count - 1);
                
                var p0 = rectPoints[previous];
                var p1 = rectPoints[i];
                var p2 = rectPoints[next];
                var p3 = rectPoints[nextnext];

                // Clamped to at least 1 so the sampling loop always advances; this writes the
                // field itself.
                if (StepSize < 1) {
                    StepSize = 1;
                }

                Vector2 newPoint = new Vector2();
                // Each span is sampled from t=0 to 1 against the full width, so every span gets
                // the same number of samples regardless of its length. With width 300 and StepSize
                // 3 that is 101 samples, in steps of t=0.01.
                for (float length = 0; length <= width; length += StepSize) {
                    newPoint = SampleCatmulRom2D(p0, p1, p2, p3, length, width);

                    // Clamps curve overshoot vertically to the rect.
                    if (newPoint.y < 0) {
                        newPoint.y = 0;
                    }
                    if (newPoint.y > height) {
                        newPoint.y = height;
                    }

                    points.Add(corner1 + newPoint);
                }
                // The loop can stop short of t=1 when width is not a multiple of StepSize, so the
                // last span explicitly appends its end point.
                if (i == rectPoints.Count - 2) {
                    newPoint = SampleCatmulRom2D(p0, p1, p2, p3, width, width);
                    points.Add(corner1 + newPoint);
                }
            }
        }
        DrawLine(verts, indices, points, series.LineColor);
    }

    private void DrawLine(List<UIVertex> verts, List<int> indices, List<Vector2> points, Color lineColor) {
        UIVertex vertex = new UIVertex();
        Vector2 p1, p2, diff, normal;

        int count;
        if (UseLines) {
            count = points.Count - 1;
        } else {
            count = (points.Count - 1);
        }

        for (var i = 0; i < count; i++) {
            p1 = points[i];
            p2 = points[i + 1];

            diff = p2 - p1;
            // Perpendicular to the segment; the line is widened along this direction.
            normal = new Vector2(diff.y, -diff.x).normalized;

            Color segmentColor = lineColor;
            // With AlphaPoints 5 and AlphaTaper 0.5, the leading segments get alpha factors 0,
            // 0.1, 0.2 up to 0.5 at i=5. The trailing segments get 0.4, 0.3 down to 0 at the last
            // segment. For short lines the leading branch takes priority.
            if (i <= AlphaPoints) {
                if (EnableAlpha) {
                    segmentColor.a *= Mathf.Min(1, ((float)i / (float)AlphaPoints)) * AlphaTaper;
                }
            } else if (i >= (count - AlphaPoints)) {
                int step = (i - (count - AlphaPoints) + 1);
                if (EnableAlpha) {
                    segmentColor.a *= Mathf.Max(0, 1 - ((float)step / (float)AlphaPoints)) * AlphaTaper;
                }
            }

            // Each segment emits only its start pair. The two triangles join this pair to the
            // following one, which comes from the next segment or the closing pair.
            vertex.position = p1 - normal * LineWidth;
            vertex.color = segmentColor;
            vertex.uv0 = Vector2.zero;
            verts.Add(vertex);

            vertex.position = p1 + normal * LineWidth;
            vertex.color = segmentColor;
            vertex.uv0 = Vector2.up;
            verts.Add(vertex);

            indices.Add(index * 2 + 0);
            indices.Add(index * 2 + 1);
            indices.Add(index * 2 + 3);

            indices.Add(index * 2 + 0);
            indices.Add(index * 2 + 2);
            indices.Add(index * 2 + 3);
            index++;
        }

        p1 = points[points.Count - 2];
        p2 = points[points.Count - 1];

        diff = p2 - p1;
        // This normal is negated relative to the segment normals, so p2 plus it is the minus-side
        // vertex and the pair keeps the same ordering and UVs as earlier pairs.
        normal = new Vector2(-diff.y, diff.x).normalized;

        vertex.position = p2 + normal * LineWidth;
        if (EnableAlpha) {
            // When alpha is enabled, the line fades to fully transparent at its final point.
            vertex.color = lineColor * 0;
        } else {
            vertex.color = lineColor;
        }
        vertex.uv0 = Vector2.zero;
        verts.Add(vertex);

        vertex.position = p2 - normal * LineWidth;
        if (EnableAlpha) {
            vertex.color = lineColor * 0;
        } else {
            vertex.color = lineColor;
        }
        vertex.uv0 = Vector2.up;
        verts.Add(vertex);
    }

    /// <summary>
    /// A uniform Catmull-Rom sample with t = elapTime/dur: t=0 returns p1 and t=1 returns p2, with
    /// p0 and p3 shaping the tangents. A zero dur, as from a zero-width rect, makes t NaN or
    /// infinite.
    /// </summary>
    public static Vector2 SampleCatmulRom2D(Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3, float elapTime, float dur) {        
        float normalizedTime = elapTime / dur;

        Vector2 result;

        float time2 = normalizedTime * normalizedTime;
        float time3 = time2 * normalizedTime;
        result.x = 0.5f * ((2f * p1.x) +
            (-p0.x + p2.x) * normalizedTime +
            (2f * p0.x - 5f * p1.x + 4f * p2.x - p3.x) * time2 +
            (-p0.x + 3f * p1.x - 3f * p2.x + p3.x) * time3);

        result.y = 0.5f * ((2f * p1.y) +
            (-p0.y + p2.y) * normalizedTime +
            (2f * p0.y - 5f * p1.y + 4f * p2.y - p3.y) * time2 +
            (-p0.y + 3f * p1.y - 3f * p2.y + p3.y) * time3);

        return result;
    }

    /// <summary>
    /// Computes the same polynomial as SampleCatmulRom2D in vector form; the four vectors are its
    /// constant, linear, quadratic and cubic coefficients.
    /// </summary>
    private static Vector2 CatmullRom2(Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3, float elapTime, float dur) {
        float normalizedTime = elapTime / dur;

        Vector2 start = .5f * (2 * p1);
        Vector2 firstDeriv = .5f * (p2 - p0);
        Vector2 secondDeriv = .5f * (2 * p0 - 5 * p1 + 4 * p2 - p3);
        Vector2 thirdDeriv = .5f * (-p0 + 3 * p1 - 3 * p2 + p3);

        var result = start + (firstDeriv * normalizedTime) + (secondDeriv * normalizedTime * normalizedTime) + (thirdDeriv * normalizedTime * normalizedTime * normalizedTime);

        return result;
    }

    /// <summary>
    /// Computes the same curve again, written as a weight for each control point.
    /// </summary>
    private static Vector2 CatmullRom(Vector2 previous, Vector2 start, Vector2 end, Vector2 next, float elapsedTime, float duration) {
        // References:
        // - http://www.cs.cmu.edu/afs/cs/academic/class/15462-s13/www/lec_slides/Subdivision.pdf 
        // - https://en.wikipedia.org/wiki/Centripetal_Catmull%E2%80%93Rom_spline
        // - http://www.mvps.org/directx/articles/catmull/

        float normalizedTime = elapsedTime / duration;

        float timeSqr = normalizedTime * normalizedTime;
        float timeCubed = timeSqr * normalizedTime;

        return previous * (-0.5f * timeCubed +
                                      1.0f * timeSqr -
                                      0.5f * normalizedTime) +
                            start * (1.5f * timeCubed +
                                     -2.5f * timeSqr + 1.0f) +
                              end * (-1.5f * timeCubed +
                                      2.0f * timeSqr +
                                      0.5f * normalizedTime) +
                             next * (0.5f * timeCubed -
                                     0.5f * timeSqr);
    }

    /// <summary>
    /// One plotted series: its values in graph units, a per-series colour, and an Enabled flag that
    /// OnPopulateMesh checks before drawing.
    /// </summary>
    [System.Serializable]
    public class SeriesValues {
        public bool Enabled = true;
        public List<Vector2> Values = new List<Vector2>();
        public Color LineColor;
    }
}
