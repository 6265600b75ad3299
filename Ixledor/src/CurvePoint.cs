/*
 * Holds a point on a CurveBase and gives concrete point classes shared equality rules, while
 * arithmetic and encoding are left to subclasses. A point whose two coordinates are both null is
 * the point at infinity, and Equals and GetHashCode treat it apart from finite points.
 * PrecomputedTable stays null until EnsurePrecomputed fills it.
 */
using System;

internal abstract class CurvePoint {
    internal readonly CurveBase Curve;
    internal readonly bool Normalized;
    internal readonly FieldElement XCoord;
    internal readonly FieldElement YCoord;
    internal IProcessor PrecomputedTable;

    public abstract CurvePoint Add(CurvePoint other);
    public abstract byte[] GetEncoded();
    public abstract CurvePoint Multiply(BigNumber k);
    public abstract CurvePoint Negate();
    public abstract CurvePoint Twice();

    /// <summary>
    /// Only the curve must be non-null; passing null for both x and y makes the infinity point.
    /// </summary>
    protected internal CurvePoint(CurveBase curve, FieldElement x, FieldElement y, bool normalized) {
        if (curve == null) {
            throw new ArgumentNullException("curve");
        }
        Curve = curve;
        XCoord = x;
        YCoord = y;
        Normalized = normalized;
    }

    public CurveBase GetCurve() {
        return Curve;
    }

    public bool IsInfinity() {
        return XCoord == null && YCoord == null;
    }

    public FieldElement GetXCoord() {
        return XCoord;
    }

    public FieldElement GetYCoord() {
        return YCoord;
    }

    /// <summary>
    /// Double-checked lock: the second null test stops two threads that both saw null from each
    /// creating a NodeCombiner.
    /// </summary>
    internal virtual void EnsurePrecomputed() {
        if (PrecomputedTable == null) {
            lock (this) {
                if (PrecomputedTable == null) {
                    PrecomputedTable = new NodeCombiner();
                }
            }
        }
    }

    public override bool Equals(object obj) {
        if (obj == this) {
            return true;
        }
        CurvePoint other = obj as CurvePoint;
        if (other == null) {
            return false;
        }
        // Curve and Normalized take no part; infinity equals only infinity, and finite points
        // compare both coordinates.
        if (IsInfinity()) {
            return other.IsInfinity();
        }
        return XCoord.Equals(other.XCoord) && YCoord.Equals(other.YCoord);
    }

    public override int GetHashCode() {
        if (IsInfinity()) {
            return 0;
        }
        return XCoord.GetHashCode() ^ YCoord.GetHashCode();
    }
}
