/*
 * Combines two point multiplications in one loop: each step doubles a running point, then adds p,
 * q or their precomputed sum according to k.cei(i) and l.cei(i).
 */
using System;

internal sealed class SimultaneousMultiplier {

    private static CurvePoint MultiplyBoth(CurvePoint p, BigNumber k, CurvePoint q, BigNumber l) {
        int bits = Math.Max(k.aif(), l.aif());
        CurvePoint sum = p.Add(q);
        CurvePoint result = p.GetCurve().GetInfinity();

        for (int i = bits - 1; i >= 0; i--) {
            result = result.Twice();

            if (k.cei(i)) {
                if (l.cei(i)) {
                    result = result.Add(sum);
                } else {
                    result = result.Add(p);
                }
            } else if (l.cei(i)) {
                result = result.Add(q);
            }
        }

        return result;
    }

    /// <summary>
    /// Curves are compared with CurveBase.Equals, so points on curves with equal coefficients pass;
    /// otherwise ArgumentException is thrown.
    /// </summary>
    public static CurvePoint SimultaneousMultiply(CurvePoint p, BigNumber k, CurvePoint q, BigNumber l) {
        if (!p.GetCurve().Equals(q.GetCurve())) {
            throw new ArgumentException("Both points must lie on the same curve");
        }
        return MultiplyBoth(p, k, q, l);
    }
}
