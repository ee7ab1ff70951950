/*
 * Splits a simple polygon, given as a vertex array, into triangles by ear clipping and returns a
 * flat index array, three indices per triangle. Area picks the vertex order and Snip tests each
 * candidate ear. InsideTriangle rejects an ear that would swallow another vertex.
 */
using System.Collections.Generic;
using UnityEngine;

class Triangulator {
    private List<Vector2> mPoints = new List<Vector2>();

    public Triangulator( Vector2[] points ) {
        mPoints = new List<Vector2>( points );
    }

    public int[] Triangulate() {
        List<int> indices = new List<int>();

        int n = mPoints.Count;
        if( n < 3 )
            return indices.ToArray();

        int[] V = new int[n];
        // A positive signed area means the points run counterclockwise, so V keeps their order;
        // otherwise V is reversed. Snip's convexity test only holds for counterclockwise input.
        if( Area() > 0 ) {
            for( int v = 0; v < n; v++ )
                V[v] = v;
        }
        else {
            for( int v = 0; v < n; v++ )
                V[v] = ( n - 1 ) - v;
        }

        int nv = n;
        // count limits how many corners may be tried without clipping an ear before the loop gives
        // up and returns the triangles found so far. It stops a polygon with no valid ear, such as
        // a self-intersecting one, from looping forever.
        int count = 2 * nv;
        int check = 0;
        int m = nv - 1;
        while(nv > 2) {
            if( count-- <= 0 )
                return indices.ToArray();

            // u, m and w are three consecutive positions in V, wrapping to 0 past the end. For nv
            // = 4 and m = 3, this gives u = 3, m = 0, w = 1.
            int u = m;
            if( nv <= u )
                u = 0;
            m = u + 1;
            if( nv <= m )
                m = 0;
            int w = m + 1;
            if( nv <= w )
                w = 0;

            if( Snip( u, m, w, nv, V ) ) {
                int a, b, c, s, t;
                a = V[u];
                b = V[m];
                c = V[w];
                indices.Add( a );
                indices.Add( b );
                indices.Add( c );
                check++;
                // Removing the ear tip V[m] shifts the remaining indices down, so the polygon
                // shrinks by one vertex. count is then reset for the smaller polygon.
                for( s = m, t = m + 1; t < nv; s++, t++ )
                    V[s] = V[t];
                nv--;
                count = 2 * nv;
            }
        }

        // Reversing the whole list also flips the order within each triangle, so ears found
        // counterclockwise come out with clockwise winding.
        indices.Reverse();
        return indices.ToArray();
    }

    private float Area() {
        int n = mPoints.Count;
        float A = 0.0f;

        // Shoelace formula. For (0,0), (1,0), (1,1), (0,1) the terms sum to 2, giving an area of
        // 1, which is positive for counterclockwise order.
        for( int p = n - 1, q = 0; q < n; p = q++ ) {
            Vector2 pVal = mPoints[p];
            Vector2 qVal = mPoints[q];
            A += pVal.x * qVal.y - qVal.x * pVal.y;
        }
        return ( A * 0.5f );
    }

    private bool Snip( int u, int v, int w, int n, int[] V ) {
        int p;
        Vector2 A = mPoints[V[u]];
        Vector2 B = mPoints[V[v]];
        Vector2 C = mPoints[V[w]];
        // The cross product of AB and AC is positive only when the corner at B turns left. Reflex
        // or collinear corners are rejected as ears.
        if( Mathf.Epsilon > ( ( ( B.x - A.x ) * ( C.y - A.y ) ) - ( ( B.y - A.y ) * ( C.x - A.x ) ) ) )
            return false;
        for( p = 0; p < n; p++ ) {
            if( ( p == u ) || ( p == v ) || ( p == w ) )
                continue;
            Vector2 P = mPoints[V[p]];
            if( InsideTriangle( A, B, C, P ) )
                return false;
        }
        return true;
    }

    private bool InsideTriangle( Vector2 A, Vector2 B, Vector2 C, Vector2 P ) {
        float ax, ay, bx, by, cx, cy, apx, apy, bpx, bpy, cpx, cpy;
        float cCROSSap, bCROSScp, aCROSSbp;

        ax = C.x - B.x; ay = C.y - B.y;
        bx = A.x - C.x; by = A.y - C.y;
        cx = B.x - A.x; cy = B.y - A.y;
        apx = P.x - A.x; apy = P.y - A.y;
        bpx = P.x - B.x; bpy = P.y - B.y;
        cpx = P.x - C.x; cpy = P.y - C.y;

        aCROSSbp = ax * bpy - ay * bpx;
        cCROSSap = cx * apy - cy * apx;
        bCROSScp = bx * cpy - by * cpx;

        // P counts as inside when it lies on the left of, or on, all three edges. Points on an
        // edge therefore also block the ear.
        return ( ( aCROSSbp >= 0.0f ) && ( bCROSScp >= 0.0f ) && ( cCROSSap >= 0.0f ) );
    }
}
