/*
 * Blends the seam between two neighbouring baked meshes so vertices that meet at the border share
 * one color and an averaged normal. StitchObjects picks the facing sides from the dominant
 * horizontal axis between the object positions. It then collects the vertices near each side with
 * GetVertsOnSide and compares every pair across the two lists in world x and z. Side positions are
 * fixed at -5 and 5 in local x or z, not taken from the mesh bounds.
 */
using System.Collections.Generic;
using UnityEngine;

public class EdgeStitcher
{
    

    public static float SelectTolerence = 0.2f;
    public static float StichTolerence = 0.2f;


    public enum Sides { Top, Bottom, Left, Right }

    /// <summary>
    /// Takes two gameobject with mesh components (baked) and stitches them together.
    /// </summary>
    public static void StitchObjects( GameObject go0, GameObject go1 )
    {
        MeshFilter filter0 = go0.GetComponent<MeshFilter>();
        MeshFilter filter1 = go1.GetComponent<MeshFilter>();

        Debug.Log( "Stich: " + go0 + " and " + go1 );

        if(filter0 == null )
        {
            Debug.LogError("No Mesh filter on " + go0 );
            return;
        }
        if (filter1 == null)
        {
            Debug.LogError("No Mesh filter on " + go1);
            return;
        }

        // MeshFilter.mesh gives each object its own mesh instance, so the edits below leave the
        // shared asset untouched.
        Mesh mesh0 = filter0.mesh;
        Mesh mesh1 = filter1.mesh;

        Vector3[] verts0 = mesh0.vertices;
        Vector3[] verts1 = mesh1.vertices;


        Color[] color0 = mesh0.colors;
        Color[] color1 = mesh1.colors;

        Vector3[] normal0 = mesh0.normals;
        Vector3[] normal1 = mesh1.normals;

        // Example: go1 at (10, 0, 2) relative to go0 gives Right for go0 and Left for go1.
        Vector3 positionDif = go1.transform.position - go0.transform.position;
        Sides sides0 = GetSidesFromDiff( positionDif );
        Sides sides1 = GetOppositeSide( sides0 );

        List<int> verts0Touching = GetVertsOnSide( mesh0, sides0, SelectTolerence );
        List<int> verts1Touching = GetVertsOnSide( mesh1, sides1, SelectTolerence );

        //Stitch color and normal
        for (int i = 0; i < verts0Touching.Count; i++)
        {
        
            // Only the object position is added, so rotation and scale of either object are not
            // taken into account.
            Vector3 pos0 = go0.transform.position + verts0[verts0Touching[i]];

            for (int j = 0; j < verts1Touching.Count; j++)
            {
                Vector3 pos1 = go1.transform.position + verts1[verts1Touching[j]];
                Vector3 dif = pos1 - pos0;

                // Height is ignored; one vertex may match several on the other side, and later
                // matches blend from the values already written.
                if ( Mathf.Abs(dif.x) < StichTolerence && Mathf.Abs(dif.z) < StichTolerence )
                {
                    Color dominateColor = Color.Lerp( color0[verts0Touching[i]], color1[verts1Touching[j]], 0.5f);
                    color0[verts0Touching[i]] = dominateColor;
                    color1[verts1Touching[j]] = dominateColor;

                    Vector3 averageNormal = ( normal0[verts0Touching[i]] + normal1[verts1Touching[j]] ) * 0.5f;
                    normal0[verts0Touching[i]] = averageNormal;
                    normal1[verts1Touching[j]] = averageNormal;
                }
            }
        }

        // Push them back onto the mesh
        mesh0.colors = color0;
        // Mesh array getters return copies, so without these assignments the edits above would not
        // reach the meshes.
        mesh1.colors = color1;

        mesh0.normals = normal0;
        mesh1.normals = normal1;

        mesh0.vertices = verts0;
        mesh1.vertices = verts1;
    }

    static Color GetSideColor(Sides side)
    {
        switch (side)
        {
            case Sides.Top:
                return Color.green;
            case Sides.Bottom:
                return Color.cyan;
            case Sides.Left:
                return Color.red;
            case Sides.Right:
                return Color.blue;
            default:
                return Color.magenta;

        }
    }


    /// <summary>
    /// Keeps vertices whose local x (Left, Right) or z (Top, Bottom) is within tol of the side; a
    /// vertex at z 4.9 is 0.1 from Top's 5 and is kept with tol 0.2.
    /// </summary>
    static List<int> GetVertsOnSide( Mesh mesh, Sides side, float tol )
    {
        Bounds bounds = mesh.bounds;
        float boundsSideLocation = GetBoundsSide( bounds, side );
        List<int> vertsFound = new List<int>();
        for ( int i = 0; i < mesh.vertexCount; i++ )
        {
            Vector3 vert = mesh.vertices[i];
            float location = 0;
            switch ( side )
            {
                case Sides.Left:
                case Sides.Right:
                    location = vert.x;
                    break;
                case Sides.Top:
                case Sides.Bottom:
                    location = vert.z;
                    break;
            }
            float dif = Mathf.Abs(location-boundsSideLocation);
            if ( dif < tol )
            {
                vertsFound.Add( i );
            }
        }
        return vertsFound;
    }


    static float GetBoundsSide( Bounds bounds, Sides side )
    {
        switch (side)
        {
            case Sides.Bottom:
                return -5;
            case Sides.Top:
                return 5;
            case Sides.Left:
                return -5;
            case Sides.Right:
                return 5;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Ties go to the z axis and zero counts as positive, so identical positions give Top.
    /// </summary>
    static Sides GetSidesFromDiff( Vector3 dif )
    {
        float x = Mathf.Abs(dif.x);
        float z = Mathf.Abs(dif.z);
       
        if ( x > z )
        {
            return dif.x >= 0 ? Sides.Right : Sides.Left;
        }
        else
        {
            return dif.z >= 0 ? Sides.Top : Sides.Bottom;
        }
    }

    static Sides GetOppositeSide( Sides side )
    {
        switch (side)
        {
            case Sides.Bottom:
                return Sides.Top;
            case Sides.Left:
                return Sides.Right;
            case Sides.Top:
                return Sides.Bottom;
            case Sides.Right:
                return Sides.Left;
            default:
                return Sides.Top;
        }
    }
}
